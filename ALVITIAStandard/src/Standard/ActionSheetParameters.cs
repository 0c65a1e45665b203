using System;
using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A list of choices; HandleResult gets the chosen button text, or null for cancel.
    /// </summary>
    public class ActionSheetParameters : DialogParameters
    {
        public ActionSheetParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public ImmutableArray<string> Buttons { get; set; } = ImmutableArray<string>.Empty;

        public string ButtonCancel { get; set; }

        public string ButtonDestruction { get; set; }

        /// <summary>
        /// The button to scroll to when the list is longer than the screen.
        /// </summary>
        public int ScrollToIndex { get; set; }

        public Action<string> HandleResult { get; set; }
    }
}
