using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for serials held in stock. A stock article names, by table and id, what its
    /// serials are (a postool type, a product type, ...).
    /// </summary>
    public sealed class StockSerialService : AbstractService<StockSerialModel>
    {
        /// <summary>
        /// The stock serial with exactly this serial, or null.
        /// </summary>
        public StockSerialModel GetBySerial(string serial)
        {
            if (string.IsNullOrWhiteSpace(serial))
            {
                return null;
            }
            return GetBy(row => row.stock_article_serial == serial).FirstOrDefault();
        }

        /// <summary>
        /// Serials of the server whose article is of the table of T and that contain every term of
        /// search_text (split at blanks, commas and semicolons; compared in upper case).
        /// </summary>
        public IReadOnlyList<StockSerialModel> Search<T>(ServerIdentifier server_id, string search_text, int limit = 50) where T : Model
        {
            var table_name = Tables.GetTableName(typeof(T));
            var query = _getSelect().Where(row => row.server_id == server_id);
            foreach (var term in (search_text ?? string.Empty).Split(' ', ',', ';').Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                var term_upper = term.ToUpperInvariant();
                query = query.Where(row => row.stock_article_serial.Contains(term_upper));
            }
            return query.ExecuteQuery()
                .Where(row => row.GetStockArticle()?.stock_article_ext_table == table_name)
                .Take(limit)
                .ToImmutableArray();
        }
    }
}
