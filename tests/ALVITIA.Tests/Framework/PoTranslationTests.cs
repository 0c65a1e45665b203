using System.IO;
using ALVITIA.Framework;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class PoTranslationTests
    {
        [Fact]
        public void PoFileIsParsedAndATranslatedStringLookedUp()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            File.WriteAllText(Translation.GetPathPoFile(wrapper, "DE"),
                "# comment\nmsgid \"save\"\nmsgstr \"Speichern\"\n\nmsgid \"cancel\"\nmsgstr \"Abbrechen\"\n");

            var po = new PoFileContent(wrapper, "DE");

            Assert.Equal("Speichern", po.Translations["save"]);
            Assert.Equal("cancel", po.TranslationsReverse["Abbrechen"]);
        }

        [Fact]
        public void MissingPoFileGivesNoTranslations()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);

            var po = new PoFileContent(wrapper, "FR");

            Assert.Empty(po.Translations);
        }
    }
}
