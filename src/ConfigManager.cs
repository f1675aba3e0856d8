/*
 * Keeps a list of named configuration entries, each holding its value as encoded text, and stores
 * it in one file with one entry per line, optionally through TripleDES encryption. ConfigManager
 * extends List<ConfigItem> and keeps names unique through its own Add, which replaces an entry of
 * the same name. The Get overloads return an existing entry or create and append one holding the
 * given default. Save writes each item's ToStringDB line; Load reads lines back through
 * parseStringDB and Add, so loaded entries replace same-named ones already in memory. ConfigItem
 * keeps its value only in the form produced by Core.PrepareForSave and decodes it on every read
 * through the matching Core load method.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace DorsaVia
{
    /// <summary>
    /// Manages storing and loading of a group of ConfigItems in a file.
    /// </summary>
    public class ConfigManager : List<ConfigItem>
    {
        #region attributes
        /// <summary>
        /// Its ASCII bytes become the TripleDES IV for both Save and Load, so the two must agree;
        /// TripleDES needs an 8-byte IV, and setting one of another length throws, which Save and
        /// Load then report as false.
        /// </summary>
        private const string sIV = "CHANGEME";
        /// <summary>
        /// Written as the first bytes of every encrypted file and compared by Load to reject a file
        /// that does not decrypt to these bytes; each character is stored as a single byte, so only
        /// characters below 256 survive.
        /// </summary>
        private const string ID = "2209";

        /// <summary>
        /// Fixed at construction; Save and Load both use this path.
        /// </summary>
        private string filename = "";
        #endregion

        #region constructor
        /// <summary>
        /// Only stores the path; no file is touched until Save or Load is called.
        /// </summary>
        public ConfigManager(string filename)
        {
            this.filename = filename;
        }
        #endregion

        #region properties
        public string Filename
        {
            get { return filename; }
        }
        #endregion

        #region add/etc
        /// <summary>
        /// Wird verwendet um ein ConfigItem hinzuzufügen. Existiert das ConfigItem bereits, wird das alte ConfigItem gelöscht, das neue in die Liste hinzugefügt (Jede Config kann nur einmal existieren)
        /// </summary>
        /// <param name="ci"></param>
        public void Add(ConfigItem ci)
        {
            // Linear search by ordinal, case-sensitive string comparison. Because every insert
            // through this method removes a same-named entry first, at most one match exists. This
            // method hides List.Add rather than overriding it, so a call made through a
            // List<ConfigItem> reference uses the base method and skips this check.
            int index = -1;
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(ci.Name))
                {
                    index = a;
                    break;
                }
            // The replacement is appended at the end rather than put back at the old index, so
            // replacing an item changes the order that Save writes.
            if (index != -1)
                RemoveAt(index);

            base.Add(ci);
        }
        #endregion

        #region get functions
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Nur Namensabfrage notwendig)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name)
        {
            // Returns the stored entry itself, so changes made through SetValue are visible to a
            // later Save.
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];

            // On a miss an entry with an empty value is created and added, so every lookup of an
            // unknown name grows the list and that name is written by the next Save. An empty
            // value reads back as "" from ValueAsString, false from ValueAsBoolean and -1 from
            // ValueAsInteger, because int.Parse fails on "".
            ConfigItem ci = new ConfigItem();
            ci.Name = name;
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, string defaultval)
        {
            // The default applies only when the name is absent; an existing entry keeps its stored
            // text even if it was written from another type.
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The constructor encodes the default through Core.PrepareForSave(string), so a
            // default of "a;b" is stored as "a<simicolon>b".
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, bool defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The default is stored as "1" for true and "0" for false.
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, DateTime defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The default is stored as the 14-digit year-month-day-hour-minute-second text that
            // Core.PrepareForSave(DateTime) builds.
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, double defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The default is stored with '.' as decimal separator whatever the current culture, so
            // 1.5 is stored as "1.5".
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, int defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The ConfigItem int constructor encodes the default through
            // Core.PrepareForSave(long), so 5 is stored as "5".
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, long defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The default is stored as its plain decimal digits.
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        /// <summary>
        /// Wird verwendet um ein ConfigItem mit gegebenen Namen zu bekommen. (Defaultwert muss gegeben sein, da item bei nicht-existenz auch hinzugefügt wird.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ConfigItem Get(string name, System.Drawing.Color defaultval)
        {
            for (int a = 0; a < Count; a++)
                if (this[a].Name.Equals(name))
                    return this[a];
            // The default is stored as the signed ARGB integer of the colour, so opaque white
            // becomes "-1".
            ConfigItem ci = new ConfigItem(name, defaultval);
            Add(ci);
            return ci;
        }
        #endregion

        #region store & load
        /// <summary>
        /// Repeats the part string until the text is at least 24 characters long and then cuts it
        /// to exactly 24; for example, a 10-character part is appended three times to reach 30 and
        /// is then cut to 24. The 24 ASCII bytes form the 192-bit TripleDES key. Save and Load both
        /// derive the key here, so they always use the same one.
        /// </summary>
        private string sKey
        {
            get
            {
                string key = "";
                string part = "CONFIG_KEY_PLACEHOLDER";
                while (key.Length < 24)
                    key += part;
                key = key.Substring(0, 24);
                return key;
            }
        }
        /// <summary>
        /// Klasse speichert alle Items in einer Datei, wobei jedes ConfigItem in einer neuen Zeile steht.
        /// </summary>
        /// <returns>Muss TRUE sein, ansonsten hat etwas nicht geklappt.</returns>
        public bool Save(bool encrypted)
        {
            // With no items the method returns false and leaves any existing file untouched.
            if (Count > 0)
            {
                StreamWriter sw = null;
                FileStream fs = null;
                System.Security.Cryptography.CryptoStream cs = null;
                try
                {
                    if (encrypted)
                    {
                        #region create cs
                        // File.Create truncates an existing file, so a failure later in this block
                        // leaves a shortened or empty file behind.
                        fs = File.Create(Filename);
                        System.Security.Cryptography.TripleDESCryptoServiceProvider DES = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                        DES.Key = Encoding.ASCII.GetBytes(sKey);
                        DES.IV = Encoding.ASCII.GetBytes(sIV);
                        // The encryptor and the file stream are chained so every byte written to
                        // cs is encrypted before it reaches the file.
                        cs = new System.Security.Cryptography.CryptoStream(fs, DES.CreateEncryptor(DES.Key, DES.IV),
                                                                                                                                   System.Security.Cryptography.CryptoStreamMode.Write);
                        #endregion
                        #region write encryption ID
                        // The ID bytes go straight into the crypto stream before the text writer
                        // exists, so after decryption they are the first bytes of the plaintext,
                        // ahead of the writer's byte-order mark.
                        for (int a = 0; a < ID.Length; a++)
                            cs.WriteByte((byte)ID[a]);
                        #endregion

                        #region create sw (encrypted)
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark;
                        // Load reads with the same encoding, so the two must change together.
                        sw = new StreamWriter(cs, Encoding.Unicode);

                        #endregion
                    }
                    else
                        sw = new StreamWriter(Filename, false, Encoding.Unicode);

                    // Each item becomes one line; an item whose line throws is skipped, so a true
                    // result does not prove that every item was written.
                    for (int a = 0; a < Count; a++)
                    {
                        try
                        {
                            // ToStringDB escapes the value but not the name, so the line has the
                            // form 'name';'value'.
                            sw.WriteLine(this[a].ToStringDB());
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Closing the writer closes the crypto stream, which writes the final padded
                    // block, and then the file; if this step does not run, an encrypted file ends
                    // without its last block and cannot be fully decrypted.
                    sw.Flush();
                    sw.Close();
                    return true;
                }
                catch (Exception)
                {
                    // Only the outermost stream that was created is closed, because closing it
                    // also closes the streams beneath it; the method then returns false.
                    if (sw != null)
                        sw.Close();
                    else if (cs != null)
                        cs.Close();
                    else if (fs != null)
                        fs.Close();
                }
            }
            // Reached for an empty list or after any failure.
            return false;
        }
        /// <summary>
        /// Klasse lädt alle Items aus einer Datei in den Objektspeicher
        /// </summary>
        /// <returns>Muss TRUE sein, ansonsten ist etwas nicht ok</returns>
        public bool Load(bool encrypted)
        {
            // A missing file returns false and leaves the list unchanged.
            if (File.Exists(Filename))
            {
                StreamReader sr = null;
                FileStream fs = null;
                System.Security.Cryptography.CryptoStream cs = null;
                try
                {
                    if (encrypted)
                    {
                        #region create cs
                        // Opened read-only, so Load never changes the file.
                        fs = File.Open(Filename, FileMode.Open, FileAccess.Read);
                        System.Security.Cryptography.TripleDESCryptoServiceProvider DES = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                        DES.Key = Encoding.ASCII.GetBytes(sKey);
                        DES.IV = Encoding.ASCII.GetBytes(sIV);
                        // The decryptor uses the same key and IV as Save; anything written with
                        // other ones decrypts to different bytes.
                        cs = new System.Security.Cryptography.CryptoStream(fs, DES.CreateDecryptor(DES.Key, DES.IV),
                                                                                                                                    System.Security.Cryptography.CryptoStreamMode.Read);
                        #endregion

                        #region read 4 bytes from cs
                        // cs.Read can return fewer bytes than asked for, for example on a file
                        // shorter than one block; only the bytes actually read are turned into
                        // sID, so a short read makes the comparison below fail.
                        byte[] b = new byte[ID.Length];
                        int readbytes = cs.Read(b, 0, ID.Length);
                        string sID = "";
                        for (int a = 0; a < readbytes; a++)
                            sID += (char)b[a];

                        // The file is rejected before any line is read when its first decrypted
                        // bytes differ from ID, for example when a plain file is loaded with
                        // encrypted set to true.
                        if (sID.Equals(ID) == false)
                        {
                            cs.Close();
                            return false;
                        }
                        #endregion
                        #region create sr (decrypted)
                        // The reader continues from the position just past the ID bytes and reads
                        // UTF-16 little-endian text, matching Save.
                        sr = new StreamReader(cs, Encoding.Unicode);
                        #endregion
                    }
                    else
                        sr = new StreamReader(Filename, Encoding.Unicode);
                    string line;
                    try
                    {
                        // Loaded entries are merged through Add: an entry of the same name is
                        // replaced and entries missing from the file stay in memory, because the
                        // list is never cleared.
                        while ((line = sr.ReadLine()) != null)
                        {
                            try
                            {
                                ConfigItem ci = new ConfigItem();
                                // parseStringDB returns false for a line without ';', such as an
                                // empty line, so that line is skipped without aborting the load.
                                if (ci.parseStringDB(line))
                                    this.Add(ci);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while reading ends the load with false, but entries added
                        // before the failure stay in the list.
                        sr.Close();
                        return false;
                    }
                    sr.Close();
                    return true;
                }
                catch (Exception)
                {
                    // The reader is closed when it exists, otherwise the crypto stream; the file
                    // stream is then closed again separately.
                    if (sr != null)
                        sr.Close();
                    else if (cs != null)
                        cs.Close();
                    if (fs != null)
                        fs.Close();
                }
            }
            return false;
        }
        #endregion
    }


    /// <summary>
    /// Class represents a configuration item, which stores a data string, which can be converted into specific data-types.
    /// </summary>
    public class ConfigItem
    {
        #region attributes
        /// <summary>
        /// Used by ConfigManager as the unique key; it starts empty.
        /// </summary>
        private string name = "";
        /// <summary>
        /// Always holds the encoded text from Core.PrepareForSave or from a loaded line, never the
        /// decoded value.
        /// </summary>
        private string value = "";
        #endregion

        #region constructors
        /// <summary>
        /// Creates an entry with empty name and value; Load fills it afterwards through
        /// parseStringDB.
        /// </summary>
        public ConfigItem() { }
        /// <summary>
        /// Each typed constructor stores the name as given and encodes the value through the
        /// SetValue overload of the same type.
        /// </summary>
        public ConfigItem(string name, string value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, bool value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, int value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, DateTime value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, long value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, System.Drawing.Color value)
        {
            this.name = name;
            SetValue(value);
        }
        public ConfigItem(string name, double value)
        {
            this.name = name;
            SetValue(value);
        }
        #endregion

        #region properties
        /// <summary>
        /// The setter stores any text unchecked; renaming an entry already in a ConfigManager can
        /// leave two entries with the same name, because only ConfigManager.Add removes duplicates.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        #endregion

        #region prepare for save
        public void SetValue(string value)
        {
            // Escapes line breaks, quotes and semicolons so the value cannot break the one-line
            // 'name';'value' record; for example "a;b" becomes "a<simicolon>b".
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(bool value)
        {
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(int value)
        {
            // Core has no int overload, so C# overload resolution picks PrepareForSave(long), the
            // better implicit conversion than double; 42 is stored as "42".
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(double value)
        {
            // The current culture formats the number and any ',' becomes '.', so 1.5 under a
            // culture with a comma separator is still stored as "1.5".
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(DateTime value)
        {
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(System.Drawing.Color value)
        {
            this.value = Core.PrepareForSave(value);
        }
        public void SetValue(long value)
        {
            this.value = Core.PrepareForSave(value);
        }
        #endregion

        #region prepare from load
        public string ValueAsString
        {
            get
            {
                try
                {
                    // Strips surrounding quotes and turns the escape markers back into line
                    // breaks, quotes and semicolons.
                    return Core.PrepareStringFromLoad(value);
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        public bool ValueAsBoolean
        {
            get
            {
                try
                {
                    // True only when the trimmed text is exactly "1"; any other text, including
                    // "true", reads as false.
                    return Core.PrepareBoolFromLoad(value);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        public int ValueAsInteger
        {
            get
            {
                try
                {
                    // Any text that int.Parse rejects, such as "abc" or a stored double like
                    // "1.5", reads as -1, which cannot be told apart from a stored -1.
                    return Core.PrepareIntegerFromLoad(value);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }
        public double ValueAsDouble
        {
            get
            {
                try
                {
                    // Unparseable text reads as -1.
                    return Core.PrepareDoubleFromLoad(value);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }
        public DateTime ValueAsDateTime
        {
            get
            {
                try
                {
                    // PrepareDateTimeFromLoad already returns the current time for bad text, so a
                    // malformed value reads as the time of the call.
                    return Core.PrepareDateTimeFromLoad(value);
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }
        public System.Drawing.Color ValueAsColor
        {
            get
            {
                try
                {
                    return Core.PrepareColorFromLoad(value);
                } 
                catch(Exception) 
                {
                    // Text that does not parse as an integer reads as white.
                    return System.Drawing.Color.White;
                }
            }
        }
        public long ValueAsLong
        {
            get
            {
                try
                {
                    return Core.PrepareLongFromLoad(value);
                }
                catch (Exception)
                {
                    // Unparseable text reads as -1, the same as a stored -1.
                    return -1;
                }
            }
        }
        #endregion

        #region db funcs
        public string ToStringDB()
        {
            // For name "Volume" and value "5" this gives 'Volume';'5'. The name is not escaped, so
            // a name containing ';' or starting or ending with a quote does not read back the same
            // through parseStringDB.
            return "'" + name + "';'" + value + "'";
        }
        public bool parseStringDB(string toparse)
        {
            string[] parts;
            try
            {
                // Splits on every ';' and uses only the first two parts; escaped values contain no
                // ';', so extra parts can only come from the name.
                parts = toparse.Split(';');
                // Trim removes every leading and trailing quote, so 'Volume' becomes Volume;
                // escaped values never contain quotes, which keeps their content intact.
                name = parts[0].Trim('\'');
                value = parts[1].Trim('\'');
                return true;
            }
            catch (Exception)
            {
            }
            // Reached when there is no second part, for example for an empty line; name may
            // already hold the first part at this point, and Load discards such an entry.
            return false;
        }
        #endregion
    }




}
