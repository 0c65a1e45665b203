using System.IO;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class UploadQueueTests
    {
        [Fact]
        public void QueuedRowIsWrittenToTheQueueFolderAndMovedOnceUploaded()
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            var handler = QueueRowHandler.Get(new NullWindowContext(wrapper), (ServerIdentifier)1);

            var row = handler.SaveRow(wrapper, 1700000000123456, 7, "{\"table\":\"shop\"}", typeof(QueueRowHandler), "insert");

            Assert.Equal(handler.GetDirectoryQueued(), Path.GetDirectoryName(row.FullPath));
            Assert.Single(handler.ListQueuedRows());

            row.PostUpload();

            Assert.Empty(handler.ListQueuedRows());
            var uploaded = Assert.Single(handler.ListUploadedRows());
            Assert.Equal("{\"table\":\"shop\"}", uploaded.ContentData());
        }
    }
}
