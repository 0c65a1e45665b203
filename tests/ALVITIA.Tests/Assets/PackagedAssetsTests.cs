using System.IO;
using ALVITIA.Assets;
using Xunit;

namespace ALVITIA.Tests.Assets
{
    public class PackagedAssetsTests
    {
        [Fact]
        public void AFontIsExtractedOnceAndAnExistingFileIsLeftAlone()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            PackagedAssets.LIBERATIONSANS_REGULAR.ExtractToDirectory(dir);
            var path = Path.Combine(dir, "LiberationSans-Regular.ttf");

            Assert.True(new FileInfo(path).Length > 100_000);

            File.WriteAllText(path, "mine");
            PackagedAssets.LIBERATIONSANS_REGULAR.ExtractToDirectory(dir);
            Assert.Equal("mine", File.ReadAllText(path));
        }

        [Fact]
        public void AnAssetTheAssemblyLacksIsReportedNotThrown()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var missing = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.None.ttf", "None.ttf");

            missing.ExtractToDirectory(dir);

            Assert.Null(missing.GetStream());
        }

        [Fact]
        public void AnAssetTheAssemblyLacksLeavesNoFileThatWouldStopALaterExtraction()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var missing = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.None.ttf", "None.ttf");

            missing.ExtractToDirectory(dir);

            Assert.False(File.Exists(Path.Combine(dir, "None.ttf")));
        }
    }
}
