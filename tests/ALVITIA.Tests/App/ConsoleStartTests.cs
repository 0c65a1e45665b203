using System.IO;
using ALVITIA.PlatformConsole;
using ALVITIA.Standard;
using Mono.Options;
using Xunit;

namespace ALVITIA.Tests.App
{
    [Collection(nameof(ConsoleAppFixture))]
    public class ConsoleStartTests
    {
        private readonly ConsoleAppFixture _app;

        public ConsoleStartTests(ConsoleAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void AppFilesGoToTheStorageFolder()
        {
            var storage = ConsoleStart.Wrapper.Get<IStoragePathService>();

            Assert.Equal(_app.Options.Storage, storage.GetInternalAppDirectory());
            Assert.StartsWith(_app.Options.Storage, storage.GetExternalAppDirectory());
        }

        [Fact]
        public void ServerUrlOfTheCommandLineIsNotStored()
        {
            Assert.Equal(_app.Options.Server, (string)ConsoleStart.Wrapper.Settings().Get(ServerService.ServerUrlOverride));
            var stored = Path.Combine(_app.Options.Storage, "settings.json");
            Assert.False(File.Exists(stored) && File.ReadAllText(stored).Contains(ServerService.ServerUrlOverride.Name));
        }

        [Fact]
        public void MissingEditionIsRefused()
        {
            var e = Assert.Throws<OptionException>(() => ConsoleOptions.Parse(new[] { "--port", "5081", "--storage", "/tmp/x" }));

            Assert.Contains("--edition", e.Message);
        }
    }
}
