using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A message with up to three buttons (an empty text leaves a button out); HandleResult gets
    /// the text of the button pressed, or null when the dialog closed without one.
    /// </summary>
    public class ButtonDialogParameters : DialogParameters
    {
        public ButtonDialogParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public string ButtonPositive { get; set; }

        public string ButtonNeutral { get; set; }

        public string ButtonNegative { get; set; }

        /// <summary>Where the dialog sits in the window (NONE: centered).</summary>
        public ALVITIA.Forms.DialogGravity DialogGravity { get; set; }

        public Action<string> HandleResult { get; set; }

        /// <summary>
        /// Sets HandleResult and gives the parameters back, for use after an object initializer.
        /// </summary>
        public ButtonDialogParameters WithHandleResult(Action<string> handle_result)
        {
            HandleResult = handle_result;
            return this;
        }
    }
}
