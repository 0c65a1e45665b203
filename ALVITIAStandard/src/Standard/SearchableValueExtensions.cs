using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Standard
{
    public static class SearchableValueExtensions
    {
        /// <summary>
        /// How well a row matches a search, by the rule list entries use (Item.SearchRanking): 0 when
        /// a term is in neither its search label nor its long name, otherwise one point per term and
        /// one more for each term that starts one of them. No terms match every row with 1.
        /// </summary>
        public static int SearchRanking(this Model model, string[] search_terms, SearchOptions search_options = default) =>
            SearchRanking(new[] { model.SearchLabel, model.DisplayNameLong }, search_terms);

        /// <summary>
        /// The same rule over any texts of an entry.
        /// </summary>
        public static int SearchRanking(IEnumerable<string> texts_of_entry, string[] search_terms)
        {
            var terms = search_terms?.Where(t => !string.IsNullOrWhiteSpace(t)).ToArray() ?? Array.Empty<string>();
            if (terms.Length == 0)
            {
                return 1;
            }
            var texts = texts_of_entry.Where(t => !string.IsNullOrEmpty(t)).ToArray();
            var ranking = 0;
            foreach (var term in terms)
            {
                if (!texts.Any(t => t.Contains(term, StringComparison.OrdinalIgnoreCase)))
                {
                    return 0;
                }
                ranking += texts.Any(t => t.StartsWith(term, StringComparison.OrdinalIgnoreCase)) ? 2 : 1;
            }
            return ranking;
        }
    }
}
