/*
 * Renders a list section header from the operation status its binding context carries. A header
 * item holding a status gets a translated title and a matching style. Any other binding context
 * leaves the header unchanged.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Models;
using ALVITIA.Forms.Extensions;
using ALVITIA.DatabaseSchema.Extensions;
using ALVITIA.Standard;
using ALVITIA.DataSources;
using ALVITIA.Expressions;

namespace ALVITIA.Retail
{
    public class OperationHeaderCell : SimpleHeaderLayout
    {
        public OperationHeaderCell(IWindowContext window_context)
            : base(window_context)
        {

        }



        protected override void _handleBindingContextChanged(object binding_context)
        {
            // Any other context type makes item null, so the previous title and style stay in
            // place.
            var item = binding_context as HeaderItem<OperationHeaderStatus>;

            if (item != null)
            {
                if (item.Payload == OperationHeaderStatus.DONE)
                {
                    _title.Text = "#done rollouts".Translate();
                    Type = HeaderCellType.Dark;
                }
                else if (item.Payload == OperationHeaderStatus.NOT_DONE)
                {
                    _title.Text = "#ongoing rollouts".Translate();
                    Type = HeaderCellType.Dark;
                }
                else if (item.Payload == OperationHeaderStatus.EMPTY)
                {
                    // The empty case adds a fixed untranslated suffix after the translated text
                    // and uses the Police style.
                    _title.Text = "#no tasks found".Translate() + " (nur für Admin)";
                    Type = HeaderCellType.Police;
                }
                else
                {
                    // Any status value not matched above lands here and is shown with the Error
                    // style.
                    _title.Text = "#unknown".Translate();
                    Type = HeaderCellType.Error;
                }
            }
        }
    }
}
