/*
 * Runs three independent demos in a fixed order. First it writes five typed settings, encrypted,
 * to the file named by the single argument, then reads them into a fresh ConfigManager and prints
 * them. Next it builds an EN-to-DE LanguageManager from in-memory text and translates one
 * sentence. Last it prints the device facts from Core. It returns 0 on success and 1 on a wrong
 * argument count or a failed save or load.
 */
using System;
using System.IO;
using System.Text;

namespace DorsaVia.Example
{
    /// <summary>
    /// Stores a few settings encrypted and loads them back, translates a sentence from EN to DE and prints the device facts.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly one argument is accepted; any other count prints the usage line and exits
            // with 1.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Example.exe <settings file>");
                return 1;
            }

            #region settings
            ConfigManager store = new ConfigManager(args[0]);
            store.Add(new ConfigItem("User", "Jane; \"J\" O'Neil"));
            store.Add(new ConfigItem("Sound", true));
            store.Add(new ConfigItem("Volume", 7));
            store.Add(new ConfigItem("Scale", 1.25));
            store.Add(new ConfigItem("Installed", new DateTime(2026, 12, 13, 10, 30, 0)));
            // The true flag writes the file encrypted, so Load below must be given true as well;
            // the tests show an encrypted load of a plain file fails.
            if (store.Save(true) == false)
            {
                Console.WriteLine("could not save " + args[0]);
                return 1;
            }

            // A second manager on the same path, so the printed values come from the file rather
            // than from memory.
            ConfigManager loaded = new ConfigManager(args[0]);
            if (loaded.Load(true) == false)
            {
                Console.WriteLine("could not load " + args[0]);
                return 1;
            }
            for (int a = 0; a < loaded.Count; a++)
                Console.WriteLine("setting " + loaded[a].Name + " = " + loaded[a].ValueAsString);
            // Get with a default adds the item when the name is missing, as the tests show; here
            // both names exist, so the stored values come back.
            Console.WriteLine("Volume as integer: " + loaded.Get("Volume", 0).ValueAsInteger);
            Console.WriteLine("Scale as double: " + loaded.Get("Scale", 0.0).ValueAsDouble);
            #endregion

            #region translation
            LanguageManager lm = new LanguageManager("EN", "DE");
            // Each translation is UTF-16 text with one sentence per line, and sentences pair up by
            // line position, so "Hello" pairs with "Hallo".
            lm.AddTranslation("EN", new MemoryStream(Encoding.Unicode.GetBytes("Hello\nVisit us at <WEBSITE>\n")));
            lm.AddTranslation("DE", new MemoryStream(Encoding.Unicode.GetBytes("Hallo\nBesuchen Sie uns auf <WEBSITE>\n")));
            // Translate swaps the <WEBSITE> placeholder for the site of the target language.
            Console.WriteLine("DE: " + lm.Translate("Visit us at <WEBSITE>"));
            #endregion

            #region device
            Console.WriteLine("Owner: " + Core.Ownername);
            Console.WriteLine("Trust: " + Core.GetCurrentTrust());
            Console.WriteLine("IsVGA: " + Core.IsVGA);
            Console.WriteLine("IsConnected: " + Core.IsConnected);
            Console.WriteLine("Timestamp: " + Core.Timestamp);
            #endregion
            return 0;
        }
    }
}
