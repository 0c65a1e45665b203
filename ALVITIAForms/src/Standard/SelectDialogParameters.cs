using System;
using System.Collections.Immutable;
using ALVITIA.Forms;

namespace ALVITIA.Standard.Services
{
    /// <summary>
    /// A searchable list of options; HandleResult gets the option chosen and is not called on
    /// cancel.
    /// </summary>
    public class SelectDialogParameters : DialogParameters
    {
        public SelectDialogParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public ImmutableArray<Option> Options { get; set; } = ImmutableArray<Option>.Empty;

        public bool? SearchBarEnabled { get; set; }

        public Action<Option> HandleResult { get; set; }
    }
}
