using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The app's names and build comment (the edition's <c>BuildConfig</c> on the app).
    /// </summary>
    public interface IApplicationInfo
    {
        string AppTitleLong { get; }
        string AppTitleShort { get; }
        string AppNameShort { get; }
        string BuildComment { get; }

        /// <summary>
        /// The servers the app is built for; none unless the app names them.
        /// </summary>
        ImmutableArray<Server> GetStaticServers() => ImmutableArray<Server>.Empty;
    }
}
