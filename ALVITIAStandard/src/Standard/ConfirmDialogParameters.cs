using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A question with a confirm and an optional cancel button; HandleResult gets true for
    /// confirm.
    /// </summary>
    public class ConfirmDialogParameters : DialogParameters
    {
        public ConfirmDialogParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public string ButtonConfirm { get; set; }

        public string ButtonCancel { get; set; }

        public Action<bool> HandleResult { get; set; }
    }
}
