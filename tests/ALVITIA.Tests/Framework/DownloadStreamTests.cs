using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class DownloadStreamTests
    {
        /// <summary>
        /// A frame as the server sends it: 0x1D, the payload's length as 10 digits, the payload.
        /// </summary>
        private static byte[] _frame(string payload)
        {
            var bytes = Encoding.UTF8.GetBytes(payload);
            return new byte[] { 0x1d }.Concat(Encoding.ASCII.GetBytes(bytes.Length.ToString("D10"))).Concat(bytes).ToArray();
        }

        [Fact]
        public void DownloadedConfigOfTheHigherServerIdWinsOnASharedKey()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            var directory = Path.Combine(wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "app-config");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "server-10.json"), "{\"form.responsive.mode\": \"3\"}");
            File.WriteAllText(Path.Combine(directory, "server-2.json"), "{\"form.responsive.mode\": \"1\"}");

            wrapper.Get<AppConfigService>().WriteData();

            Assert.Equal("3", (string)wrapper.Settings().Get(FrameworkSettings.ResponsiveFormMode));
        }

        [Fact]
        public void SqlTransactionFrameWithParametersIsAppliedToTheDatabase()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            var window = new NullWindowContext(wrapper);
            var server = new ALVITIA.Standard.Server((ServerIdentifier)1, default, default, "test", "", "", null, null);
            var loggers = SyncService_DownloadData.PrepareLogger(new SyncLoggerCollection(window, new SyncLoggerTarget(_ => { })));
            var service = new SyncService_DownloadData(window, server, new SyncProcessCancellation(), loggers);
            var database = Database.Of(wrapper).GetPersistentConnection();
            database.Execute("CREATE TABLE note (note_text TEXT, note_count INTEGER)");
            var frame = _frame("sql-transaction:"
                + "INSERT INTO note (note_text, note_count) VALUES (?, ?)\x1fstring:hello\x1fulong:42\x1e"
                + "INSERT INTO note (note_text, note_count) VALUES (?, ?)\x1fstring:world\x1fnull:");
            var read_command = typeof(SyncService_DownloadData).GetMethod("_readCommand", BindingFlags.NonPublic | BindingFlags.Instance);

            var complete = (bool)read_command.Invoke(service, new object[] { new StreamPipe(new MemoryStream(frame)) });

            Assert.True(complete);
            Assert.Equal(42L, database.ExecuteScalar<long>("SELECT note_count FROM note WHERE note_text = ?", "hello"));
            Assert.Equal(1L, database.ExecuteScalar<long>("SELECT COUNT(*) FROM note WHERE note_count IS NULL"));
        }

        [Fact]
        public void FrameCutShortByTheEndOfTheStreamIsNotApplied()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            var window = new NullWindowContext(wrapper);
            var server = new ALVITIA.Standard.Server((ServerIdentifier)1, default, default, "test", "", "", null, null);
            var loggers = SyncService_DownloadData.PrepareLogger(new SyncLoggerCollection(window, new SyncLoggerTarget(_ => { })));
            var service = new SyncService_DownloadData(window, server, new SyncProcessCancellation(), loggers);
            var database = Database.Of(wrapper).GetPersistentConnection();
            database.Execute("CREATE TABLE note (note_text TEXT, note_count INTEGER)");
            var frame = _frame("sql-transaction:INSERT INTO note (note_text, note_count) VALUES ('hello', 42)\x1eINSERT INTO note (note_text, note_count) VALUES ('world', 7)");
            var cut = frame.Take(frame.Length - 61).ToArray();
            var read_command = typeof(SyncService_DownloadData).GetMethod("_readCommand", BindingFlags.NonPublic | BindingFlags.Instance);

            var complete = (bool)read_command.Invoke(service, new object[] { new StreamPipe(new MemoryStream(cut)) });

            Assert.False(complete);
            Assert.Equal(0L, database.ExecuteScalar<long>("SELECT COUNT(*) FROM note"));
        }
    }
}
