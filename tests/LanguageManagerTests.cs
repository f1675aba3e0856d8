/*
 * xUnit tests for LanguageManager. Manager builds one with reference "en" and the given target,
 * loading English and German texts whose lines pair up by position. The tests show that language
 * IDs match regardless of case and that <WEBSITE> is replaced by the target language's site. A
 * sentence not found in the reference language comes back unchanged apart from that replacement.
 */
using System.IO;
using System.Text;
using Xunit;

namespace DorsaVia.Tests
{
    public class LanguageManagerTests
    {
        private static LanguageManager Manager(string targetID)
        {
            LanguageManager lm = new LanguageManager("en", targetID);
            lm.AddTranslation("en", new MemoryStream(Encoding.Unicode.GetBytes("Hello\nYes, go to <WEBSITE>\n")));
            lm.AddTranslation("DE", new MemoryStream(Encoding.Unicode.GetBytes("Hallo\nJa, gehe zu <WEBSITE>\n")));
            return lm;
        }

        [Fact]
        public void TranslatesByLineOfReferenceLanguage()
        {
            LanguageManager lm = Manager("de");
            Assert.Equal("Hallo", lm.Translate("Hello"));
            // The placeholder is filled with the German site because the target is German.
            Assert.Equal("Ja, gehe zu http://de.softwarehouse.example", lm.Translate("Yes, go to <WEBSITE>"));
        }

        [Fact]
        public void WebsiteIsTargetLanguagesAndUnknownSentenceStays()
        {
            LanguageManager lm = Manager("EN");
            // The second argument overrides the target given to the constructor.
            Assert.Equal("Ja, gehe zu http://de.softwarehouse.example", lm.Translate("Yes, go to <WEBSITE>", "DE"));
            Assert.Equal("Unknown <b> http://www.softwarehouse.example", lm.Translate("Unknown <b> <WEBSITE>"));
            // Lookup goes through the reference-language lines; "Hallo!" is not one of them, so it
            // comes back as given.
            Assert.Equal("Hallo!", lm.Translate("Hallo!", "DE"));
        }
    }
}
