using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Header of a group in a grouped list (the group's key); search shows it above the matching
    /// entries of its group.
    /// </summary>
    public class HeaderItem<T> : Item, IHeaderItem
    {
        public HeaderItem(T key) : base(key)
        {
            IsSearchable = ItemSearchability.Always;
        }

        public new T Payload => (T)base.Payload;
        object IHeaderItem.Payload => base.Payload;
        public int HeaderLevel { get; set; }
        public bool IsExpandLogicEnabled { get; set; } = true;
        public bool CanExpand { get; set; } = true;
    }
}
