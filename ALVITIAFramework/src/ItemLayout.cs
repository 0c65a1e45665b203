namespace ALVITIA.Framework
{
    public static class ItemLayout
    {
        /// <summary>
        /// Item parameter: true hides the cell's custom buttons (the select pages set it).
        /// </summary>
        public const string DisableCustomIconsFlag = "item_layout.disable_custom_icons";
    }
}
