/*
 * Checks Translator's English catalog: I.T and the T extension translate text, I.T formats its
 * arguments into the translated text, and I.P picks the singular or plural form by count. The
 * language is process-wide state, so the finally block sets Dutch back for the tests that follow.
 */
using Internationalization;
using Norlania.Library.DataTypes;
using Xunit;

namespace LibraryTests
{
    public class TranslationTests
    {
        [Fact]
        public void EnglishComesFromTheEmbeddedPoFileAndDutchStaysAsIs()
        {
            try
            {
                Translator.SetLanguage(Language.EnglishUnitedKingdom);
                Assert.Equal("Check all", I.T("Alles aanvinken"));
                Assert.Equal("Uncheck all", "Alles uitvinken".T());
                // Only the format text is translated; the argument ja is inserted as given.
                Assert.Equal("Invoiced: ja", I.T("Gedeclareerd: {0}", "ja"));
                Assert.Equal("1 case", I.P("{0} dossier", "{0} dossiers", 1));
                Assert.Equal("3 cases", I.P("{0} dossier", "{0} dossiers", 3));
                // Not in the catalog: the Dutch text, with the Dutch plural rule.
                Assert.Equal("Onbekende tekst", I.T("Onbekende tekst"));
                Assert.Equal("2 betalingen", I.P("{0} betaling", "{0} betalingen", 2));

                Translator.SetLanguage(Language.Dutch);
                Assert.Equal("Alles aanvinken", I.T("Alles aanvinken"));
                Assert.Equal("1 dossier", I.P("{0} dossier", "{0} dossiers", 1));
            }
            finally
            {
                Translator.SetLanguage(Language.Dutch);
            }
        }
    }
}
