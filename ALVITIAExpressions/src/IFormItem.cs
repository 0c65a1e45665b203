namespace ALVITIA.Expressions
{
    /// <summary>
    /// A tab, block or field of a form; mixed lists of them sort by form_item_order.
    /// </summary>
    public interface IFormItem
    {
        long form_item_order { get; }
    }
}
