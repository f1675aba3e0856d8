/*
 * Holds the lines of one language, read from a UTF-16 stream with one sentence per line. Sentences
 * are addressed by zero-based line index, and matching sentences across languages relies on that
 * index, so every language file must keep the same line order. ID is always compared in upper
 * case.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace DorsaVia
{
    /// <summary>
    /// One language file with ISO ID
    /// </summary>
    public class Translation
    {
        #region attributes
        string IDstring = "";
        /// <summary>
        /// Stays null until Load runs; until then Count is 0 and Get returns null.
        /// </summary>
        List<string> sentences = null;
        #endregion

        #region constructor
        public Translation(string langID)
        {
            IDstring = langID.ToUpper();
        }
        public Translation(string langID, Stream loader)
        {
            // The ID is not upper-cased here, but the ID property upper-cases on every read, so
            // both constructors compare the same way.
            IDstring = langID;
            Load(loader);
        }
        #endregion

        #region properties
        public string ID
        {
            get
            {
                return IDstring.ToUpper();
            }
        }
        public int Count
        {
            get
            {
                if (sentences != null)
                    return sentences.Count;
                return 0;
            }
        }
        #endregion

        #region load/get
        /// <summary>
        /// Load the sentences (source stream)
        /// </summary>
        /// <param name="dataStream"></param>
        /// <returns></returns>
        public bool Load(Stream dataStream)
        {
            // The previous sentences are discarded before reading; if reading fails, the lines
            // read so far remain and false is returned.
            sentences = new List<string>();
            try
            {
                StreamReader sr = new StreamReader(dataStream, Encoding.Unicode);
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    sentences.Add(line);
                }
                // Closing the reader also closes the stream passed in, so the caller cannot reuse
                // it.
                sr.Close();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Get a sentence by ID (based on source list)
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string Get(int ID)
        {
            // An index outside 0 to Count-1 returns null rather than throwing.
            if (sentences != null)
                if (ID >= 0 && ID < sentences.Count)
                {
                    return sentences[ID];
                }
            return null;
        }
        #endregion
    }
}
