/*
 * Turns a visit-status header item into a header cell by reading the status from the binding
 * context and setting the inherited title label and cell type to match.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Forms;

namespace ALVITIA.Retail
{
    public class VisitHeaderLayout : SimpleHeaderLayout
    {
        public VisitHeaderLayout( IWindowContext window_context ) : base( window_context ) {}
        
        /// <summary>
        /// Maps the header status to a title key and a cell type. A binding context that is not a
        /// status header item leaves the title and type as they were.
        /// </summary>
        protected override void _handleBindingContextChanged( object binding_context )
        {
            // The as-cast gives null for a null context or for a context of any other type, so
            // those cases skip all changes instead of throwing.
            HeaderItem<VisitHeaderStatus> hi = binding_context as HeaderItem<VisitHeaderStatus>;
            if(hi != null)
            {
                if( hi.Payload == VisitHeaderStatus.OK )
                {
                    _title.Text = "#visits completed ok".Translate();
                    // Each of the four known statuses yields HeaderCellType.Header; only the
                    // translated title key differs between them.
                    Type = HeaderCellType.Header;
                }
                else if( hi.Payload == VisitHeaderStatus.NOT_OK )
                {
                    _title.Text = "#visits completed not ok".Translate();
                    Type = HeaderCellType.Header;
                }
                else if( hi.Payload == VisitHeaderStatus.PROGRESS )
                {
                    _title.Text = "#visits in progress".Translate();
                    Type = HeaderCellType.Header;
                }
                else if( hi.Payload == VisitHeaderStatus.OPEN )
                {
                    _title.Text = "#visits new".Translate();
                    Type = HeaderCellType.Header;
                }
                else
                {
                    // Any other payload value, such as an integer cast to the enum outside the
                    // four checked names, gets the unknown title and HeaderCellType.Unknown.
                    _title.Text = "#unknown".Translate();
                    Type = HeaderCellType.Unknown;
                }
            }
            
        }
    }
}
