/*
 * Implements INativeCacheService with a ClearCaches that does nothing, so calls to it have no
 * effect.
 */
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed class NullNativeCacheService : BaseService, INativeCacheService
    {
        public void ClearCaches()
        {
            // nothing here
        }
    }
}
