using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public interface ISampleClockService : IService
    {
    }

    public class WrapperTests
    {
        [Fact]
        public void ExcludedScopeLeavesItsServiceOut()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<WrapperTests>();

            Assert.IsType<PlatformLinuxConsole.ConsoleSampleClockService>(wrapper.Get<ISampleClockService>());
            Assert.Null(wrapper.Services.Get(typeof(PlatformAndroid.AndroidSampleClockService), canFail: false));
        }

        [Fact]
        public void ScanOfTheLibraryServesTheAppsOwnServices()
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<ALVITIA.Standard.Server>();

            // Not the test variant, the shell's translation or a do-nothing Null service.
            Assert.IsType<ALVITIA.Framework.StandardDialogService>(wrapper.Get<ALVITIA.Standard.Services.BaseDialogService>());
            Assert.IsNotType<ALVITIA.Expressions.ExpressionShell.ShellTranslationService>(wrapper.Get<ALVITIA.Standard.Services.ITranslationService>());
            Assert.IsType<ALVITIA.Retail.FilesByGuidService_Valteria>(wrapper.Get<ALVITIA.Framework.IFilesByGuidService>());
        }

        [Fact]
        public void EachWrapperSharesOneInstancePerService()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<WrapperTests>();
            var other = new Wrapper();
            other.ExcludeServiceScope("Platform", "Android");
            other.Services.AddFromAssembly<WrapperTests>();

            var service = wrapper.Get<ISampleClockService>();

            Assert.Same(service, wrapper.Get<PlatformLinuxConsole.ConsoleSampleClockService>());
            Assert.NotSame(service, other.Get<ISampleClockService>());
        }
    }
}

namespace ALVITIA.Tests.Standard.PlatformAndroid
{
    public class AndroidSampleClockService : ALVITIA.Standard.BaseService, ISampleClockService
    {
    }
}

namespace ALVITIA.Tests.Standard.PlatformLinuxConsole
{
    public class ConsoleSampleClockService : ALVITIA.Standard.BaseService, ISampleClockService
    {
    }
}
