/*
 * Exposes the shop visibility rules for the current user through a static reference, resolved
 * against the wrapper, to a ShopVisibilityRulesCache, so rule sets are reused across calls.
 */
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed class ShopVisibilityService : AbstractService<ShopVisibilityModel>
    {
        private static readonly Reference<ShopVisibilityRulesCache> _cache = Reference.Create(w => new ShopVisibilityRulesCache());
        public ShopVisibilityRules GetCurrentVisibilityRules()
        {
            return _cache.GetValue(_wrapper).GetCurrentVisibilityRules(_wrapper);
        }
    }
}
