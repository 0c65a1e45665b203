namespace ALVITIA.Forms
{
    /// <summary>
    /// The list of a list page (ListPageControl); the page it belongs to is given as a hint.
    /// </summary>
    public sealed class ListControl : ListBaseControl
    {
        public ListControl(IWindowContext window_context, BasePageControl page_hint) : base(window_context)
        {
            PageHint = page_hint;
        }

        public BasePageControl PageHint { get; }
    }
}
