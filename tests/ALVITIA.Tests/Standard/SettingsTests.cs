using System;
using System.IO;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public class SettingsTests
    {
        private static Wrapper _wrapper()
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<Settings>();
            var directory = Path.Combine(Path.GetTempPath(), "alvitia-settings-" + Guid.NewGuid().ToString("N"));
            var paths = wrapper.Get<IStoragePathService>();
            paths.SetInternalBaseDirectory(directory);
            paths.SetHasCustomDirectories(true);
            return wrapper;
        }

        [Fact]
        public void ValueOfHigherPriorityIsNotReplacedByLowerOne()
        {
            var settings = _wrapper().Settings();
            var key = (SettingsKey)"sync.chunk.size";

            settings.Set(key, 4096L, new SettingsStorageParameters { Priority = SettingsPriority.User });
            settings.Set(key, 8192L, new SettingsStorageParameters { Priority = SettingsPriority.Configuration });

            Assert.Equal(4096, (int)settings.Get(key));
        }

        [Fact]
        public void SettingsReadBeforeTheStorageFolderIsSetAreReadFromItsFileOnceItIs()
        {
            var written = _wrapper();
            written.Settings().Set("https.disable", true);
            var early = new Wrapper();
            early.Services.AddFromAssembly<Settings>();
            _ = early.Settings()[(SettingsKey)"https.disable"];

            early.Get<IStoragePathService>().SetInternalBaseDirectory(written.Get<IStoragePathService>().GetInternalBaseDirectory());
            early.Get<IStoragePathService>().SetHasCustomDirectories(true);

            Assert.True((bool)early.Settings()[(SettingsKey)"https.disable"]);
        }

        [Fact]
        public void SettingsAreReadBackFromTheFileByANewWrapper()
        {
            var wrapper = _wrapper();
            wrapper.Settings().Set("https.disable", true);

            var again = new Wrapper();
            again.Services.AddFromAssembly<Settings>();
            again.Get<IStoragePathService>().SetInternalBaseDirectory(wrapper.Get<IStoragePathService>().GetInternalBaseDirectory());
            again.Get<IStoragePathService>().SetHasCustomDirectories(true);

            Assert.True((bool)again.Settings()[(SettingsKey)"https.disable"]);
        }
    }
}
