/*
 * Turns a comma-separated list of postool layout entries into layout ids by looking up
 * letter-bearing keys in the service's cached lookup table, logging each resolution or failure.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Retail
{
    public sealed class ListTypePostoolLayoutService : AbstractService<ListTypePostoolLayoutModel>
    {
        public override LookupMode LookupMode => LookupMode.LookupTable;

        /// <summary>
        /// Only entries containing a letter are treated as layout keys and replaced by all matching
        /// ids; purely numeric entries are kept in the result as they are.
        /// </summary>
        internal ImmutableArray<string> ResolveKeys(string keys)
        {
            // A null input is treated as empty, and empty pieces from ",," or a trailing comma are
            // dropped; entries are not trimmed, so " 12" stays as it is.
            var items = (keys ?? string.Empty).Split(',')
                .Where(i => i.Length > 0)
                .ToArray();

            var result = new List<string>();
            foreach (var item in items)
            {
                // A single letter anywhere makes the entry a key: with "main" matching ids 3 and
                // 5, "12,main,7" yields 12, 3, 5, 7, keeping input order and expanding keys in
                // place.
                if (item.Any(char.IsLetter)) // 'type_postool_layout_key'
                {
                    var layouts_all = CachedData.GetBy(q => q.type_postool_layout_key == item).ToImmutableArray();
                    if (layouts_all.Length != 0)
                    {
                        var all = layouts_all.Select(q => q.id.ToString()).ToArray();
                        Log.Debug($"Resolved type_postool_layout key '{item}' to '{all.Join(",")}' ");
                        result.AddRange(all);
                    }
                    else
                    {
                        // An unmatched key adds nothing to the result.
                        Log.Fatal("Could not resolve type_postool_layout key.");
                    }
                }
                else
                {
                    result.Add(item);
                }
            }

            return result.ToImmutableArray();
        }
    }
}
