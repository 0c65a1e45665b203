using System;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// BuildConfig.DetermineInstance picks the edition's BuildConfig_Local by the app name.
    /// </summary>
    [Collection("DatabaseTests")]
    public class BuildConfigTests
    {
        [Theory]
        [InlineData("daldetec")]
        [InlineData("dalrolor")]
        [InlineData("demo_valteria")]
        [InlineData("dk_tourplanner")]
        [InlineData("estore_tallerel")]
        [InlineData("garnobex")]
        [InlineData("norderio")]
        [InlineData("obnevik")]
        [InlineData("pelnodex")]
        [InlineData("pridavex")]
        [InlineData("rendano")]
        [InlineData("vellevio")]
        public void DetermineInstance_PicksTheEditionsBuildConfig(string edition)
        {
            global::BuildConfig.DetermineInstance(edition);

            Assert.Equal(edition + ".BuildConfig_Local", global::BuildConfig.Instance.GetType().FullName);
        }

        [Fact]
        public void DetermineInstance_NormalizesTheAppName()
        {
            global::BuildConfig.DetermineInstance("Demo-Valteria-v3");

            Assert.Equal("demo-valteria-v3", global::BuildConfig.Instance.AppNameShort);
        }

        [Fact]
        public void DetermineInstance_UnknownEdition_LeavesNoInstance()
        {
            global::BuildConfig.DetermineInstance("no-such-edition");

            Assert.Throws<Exception>(() => global::BuildConfig.Instance);
        }
    }
}
