using System;
using System.IO;
using System.Collections.Generic;

namespace DorsaVia
{
    /// <summary>
    /// Manages translations from one language to another.
    /// The referenceID is the ID of the reference-language, the one with ',' in sentences have to stand as reference if a different language contains
    /// additional ','. If more than two languages have to be translated to another, use this reference mode in any case to be sure nothing is mixed up.
    /// </summary>
    public class LanguageManager
    {
        #region attributes
        /// <summary>
        /// Every Translation holds its sentences in the same line order. A sentence is found by its
        /// index in the reference language and taken from the same index in the target.
        /// </summary>
        List<Translation> translations = new List<Translation>();
        private string referenceID = "EN";
        private string targetID = "EN";
        #endregion

        #region constructors
        public LanguageManager() { }
        public LanguageManager(string referenceID, string targetID)
        {
            // IDs are stored in upper case because Translation.ID always returns upper case.
            this.referenceID = referenceID.ToUpper();
            this.targetID = targetID.ToUpper();
        }
        #endregion

        #region add translation
        public void AddTranslation(Translation tl)
        {
            translations.Add(tl);
        }
        public void AddTranslation(string ID, Stream loader)
        {
            Translation tl = new Translation(ID);
            // A stream that fails to load is not added.
            if (tl.Load(loader))
                translations.Add(tl);
        }
        #endregion

        #region set ids
        /// <summary>
        /// Wichtiger Reference-ID festlegen, wenn sich die Originalsätze in der Zielsprache unterscheiden (z.B. weil sie mehr Satzzeichen enthalten)!!
        /// </summary>
        /// <param name="refID"></param>
        public void SetReferenceID(string refID)
        {
            referenceID = refID.ToUpper();
        }
        public void SetTargetID(string newID)
        {
            targetID = newID.ToUpper();
        }
        #endregion

        #region translate
        public string Translate(string textToTranslate)
        {
            return Translate(textToTranslate, targetID);
        }
        public string Translate(string textToTranslate, string toID)
        {
            // Only the first translation with the reference ID is searched, and only an exact,
            // case-sensitive match counts.
            int sentenceindex = -1;
            for (int a = 0; a < translations.Count; a++)
            {
                if (translations[a].ID.Equals(referenceID))
                {
                    for (int b = 0; b < translations[a].Count; b++)
                    {
                        if (translations[a].Get(b).Equals(textToTranslate))
                        {
                            sentenceindex = b;
                            break;
                        }
                    }
                    break;
                }
            }
            if (sentenceindex >= 0)
                for (int a = 0; a < translations.Count; a++)
                {
                    // toID is compared as given, so it must be upper case to match a Translation
                    // ID.
                    if (translations[a].ID.Equals(toID))
                    {
                        if (sentenceindex >= 0 && sentenceindex < translations[a].Count)
                            return translations[a].Get(sentenceindex).Replace("<WEBSITE>", GetWebsite(toID));
                    }
                }

            // With no match, or with a target that has fewer lines than the index, the input is
            // returned. The <WEBSITE> tag is replaced either way.
            return textToTranslate.Replace("<WEBSITE>", GetWebsite(toID));
        }

        public string GetWebsite()
        {
            return GetWebsite(targetID);
        }

        public string GetWebsite(string toID)
        {
            // Only "DE" in upper case selects the German address; every other ID gets the default
            // one.
            if (toID.CompareTo("DE") == 0)
            {
                return "http://de.softwarehouse.example";
            }
            return "http://www.softwarehouse.example";
        }
        #endregion
    }
}
