/*
 * Works out the queued, uploaded and temp directories for one kind of queue. Each directory name
 * joins the queue type, DirectorySuffix and a fixed ending. It sits under the SD-card app
 * directory or the external app directory, whichever the subclass picks through
 * _isSdcardPreferred. The constructor stores the window context, that context's Wrapper, the
 * server id and the queue type for subclasses to use.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Standard.Reactive;
using System.IO;

namespace ALVITIA.Framework
{
    public abstract partial class QueueBaseHandler
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        protected readonly ServerIdentifier _server_id;
        protected readonly string _queue_type;

        protected QueueBaseHandler(IWindowContext window_context, ServerIdentifier server_id, string queue_type)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _server_id = server_id;
            _queue_type = queue_type;
        }
        /// <summary>
        /// Every directory getter calls this again on each call, so all three paths always agree on
        /// the storage root.
        /// </summary>
        protected abstract bool _isSdcardPreferred();
        public Wrapper Wrapper => _wrapper;
        public string GetDirectoryQueued()
        {
            // For queue type "rows" the folder name is "rows", then DirectorySuffix, then
            // "-queued".
            if (_isSdcardPreferred()) return Path.Combine(_wrapper.Get<IStoragePathService>().GetSdcardAppDirectory(), _queue_type + DirectorySuffix + "-queued");
            return Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), _queue_type + DirectorySuffix + "-queued");
        }
        public string GetDirectoryUploaded()
        {
            if (_isSdcardPreferred()) return Path.Combine(_wrapper.Get<IStoragePathService>().GetSdcardAppDirectory(), _queue_type + DirectorySuffix + "-uploaded");
            return Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), _queue_type + DirectorySuffix + "-uploaded");
        }
        public string GetDirectoryTemp()
        {
            if (_isSdcardPreferred()) return Path.Combine(_wrapper.Get<IStoragePathService>().GetSdcardAppDirectory(), _queue_type + DirectorySuffix + "-temp");
            return Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), _queue_type + DirectorySuffix + "-temp");
        }
    }
}
