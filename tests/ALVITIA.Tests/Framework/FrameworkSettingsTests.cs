using System;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class FrameworkSettingsTests
    {
        private static Wrapper _wrapper(string directory)
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<Settings>();
            wrapper.Services.AddFromAssembly<FrameworkSettings>();
            var paths = wrapper.Get<IStoragePathService>();
            paths.SetInternalBaseDirectory(directory);
            paths.SetHasCustomDirectories(true);
            return wrapper;
        }

        [Fact]
        public void ChunkSizeIsSavedToTheFileAndReloadedRoundedUpToEightKiB()
        {
            var directory = Path.Combine(Path.GetTempPath(), "alvitia-fwsettings-" + Guid.NewGuid().ToString("N"));
            _wrapper(directory).SetSyncChunkUploadChunkSize(10000);

            Assert.Equal(16384, _wrapper(directory).GetSyncChunkUploadChunkSize());
        }

        [Fact]
        public void ALanguageChosenAfterTheStartsConfigLoadIsKeptForTheNextStart()
        {
            var directory = Path.Combine(Path.GetTempPath(), "alvitia-fwsettings-" + Guid.NewGuid().ToString("N"));
            var first = _wrapper(directory);
            first.Get<FrameworkSettings>().HandleLoadAfterAppStart();
            first.SetLanguage("DE");

            Assert.Equal("DE", (string)_wrapper(directory).Settings().Get(StandardSettings.Language));
        }

        [Fact]
        public void ATextSettingIsReadBackAsItWasWritten()
        {
            var directory = Path.Combine(Path.GetTempPath(), "alvitia-fwsettings-" + Guid.NewGuid().ToString("N"));
            _wrapper(directory).Settings().Set("legal.valid_from", "2026-12-13T10:00:00");

            Assert.Equal("2026-12-13T10:00:00", (string)_wrapper(directory).Settings().Get("legal.valid_from"));
        }
    }
}
