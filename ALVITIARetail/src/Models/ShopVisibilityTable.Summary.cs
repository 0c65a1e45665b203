namespace ALVITIA.Models
{
    /// <summary>
    /// Table mapping for shop_visibility records; the column names listed here must match the names
    /// the model and the JSON use.
    /// </summary>
    public sealed partial class ShopVisibilityTable : DatabaseSchema.Table
    {
        // The constructor with the column mappings, the same in both halves, is kept once, in
        // ShopVisibilityTable.cs.
    }
}
