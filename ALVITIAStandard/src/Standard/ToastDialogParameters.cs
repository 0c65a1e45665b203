namespace ALVITIA.Standard
{
    /// <summary>
    /// A short notice that needs no answer.
    /// </summary>
    public class ToastDialogParameters : DialogParameters
    {
        public ToastDialogParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public ToastType Type { get; set; }

        /// <summary>
        /// How long the notice stays where the platform closes notices by itself; null: its default.
        /// </summary>
        public TimeSpan? Duration { get; set; }
    }
}
