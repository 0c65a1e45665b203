/*
 * Gives the "files" queue handler. There is one shared instance per window id and server id, held
 * in an AtomicCache. _createRow makes each new FileModel with the current user's id for that
 * server, a JPEG mime type, the current time, in_app set to 1 and a fresh upper-case GUID.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed class QueueFileHandler : QueueBaseFileHandler<FileModel>
    {
        private static readonly AtomicCache<(long, ServerIdentifier), QueueFileHandler> _cache = AtomicCache.Create<(long, ServerIdentifier), QueueFileHandler>();

        public static QueueFileHandler Get(IWindowContext window_context, ServerIdentifier server_id)
        {
            // The key is (window id, server id), so two windows on the same server get separate
            // handlers. The factory runs only when no instance is cached for that key.
            return _cache.Get(
                window_context.Wrapper,
                (window_context.GetId(), server_id),
                () => new QueueFileHandler(window_context, server_id)
            );
        }

        private QueueFileHandler(IWindowContext window_context, ServerIdentifier server_id)
            : base(window_context, server_id, "files")
        {
        }
        protected override FileModel _createRow(ServerIdentifier server_id)
        {
            return new FileModel(TableInstance.Create(_wrapper, server_id))
            {
                user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => server_id],
                file_mime = "image/jpeg",
                mtime = UnixTimestamp.Now,
                in_app = 1,
                guid = System.Guid.NewGuid().ToStringUpper(),
            };
        }
    }
}
