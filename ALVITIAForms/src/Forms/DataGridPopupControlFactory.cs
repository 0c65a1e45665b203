namespace ALVITIA.Forms
{
    /// <summary>
    /// Base class for popup controls DataGrid.
    /// </summary>
    public abstract class DataGridPopupControlFactory
    {
        /// <summary>
        /// Creates the popupcontrols on invocation
        /// </summary>
        /// <param name="owner">The grid cellrenderer which shows the component</param>
        public abstract IDataGridPopupControl Create(IWindowContext window_context, IDataGridPopupOwningRenderer owner);
    }
}
