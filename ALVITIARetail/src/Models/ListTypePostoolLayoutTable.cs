using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    ///     Table "list_type_postool_layout".
    /// </summary>
    public sealed class ListTypePostoolLayoutTable : Table
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolLayoutTable" /> class.
        /// </summary>
        public ListTypePostoolLayoutTable() : base("list_type_postool_layout", typeof(ListTypePostoolLayoutModel))
        {
            // Column names and types here must match the model's [Column] attributes and property
            // types.
            this.AddMapping("type_postool_layout_key", typeof(string));
            this.AddMapping("type_postool_layout_name", typeof(string));
        }
    }
}
