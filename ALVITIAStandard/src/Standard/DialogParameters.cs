namespace ALVITIA.Standard
{
    /// <summary>
    /// What every dialog request carries: the window to open the dialog in (null: the first
    /// window).
    /// </summary>
    public abstract class DialogParameters
    {
        protected DialogParameters(IBaseWindowHandle context)
        {
            WindowHandle = context;
        }

        public IBaseWindowHandle WindowHandle { get; }
    }
}
