namespace ALVITIA.Forms
{
    using Skia;
    using Xamarin.Forms;

    /// <summary>
    /// A data grid filter row renderer.
    /// </summary>
    public sealed class DataGridFilterRowRenderer : DataGridCaptionRowRenderer
    {
        /// <summary>
        /// New instance.
        /// </summary>
        public DataGridFilterRowRenderer(SkiaPlatform platform, DataGridCaptionRow element) : base(platform, element)
        {
        }

        /// <summary>
        /// Get the background color.
        /// </summary>
        protected override Color _getBackgroundColor()
        {
            // Returns the shared fixed filter colour regardless of the element; everything else
            // comes from the caption row renderer.
            return HardcodedStyles.ColorDataGridFilterBackground;
        }
    }
}
