/*
 * Base class for dialogs. It carries the placement, margin and tap-outside settings that
 * DialogContainer reads, and an open flag that only code holding an IDialogControlController can
 * set. Open and close requests are routed to the window context's navigation. While the flag is
 * set, a back press closes the dialog and is reported as handled.
 */
using Xamarin.Forms.Shapes;
using System;
using Xamarin.Forms;

#pragma warning disable 0168
#pragma warning disable 0414
#pragma warning disable 0219

namespace ALVITIA.Forms {
    public abstract class DialogControl : BasePageControl, IClickAbsorberControl, IDialogControlController {

        private bool _is_dialog_open;

        /// <summary>
        /// By default the placement is Full with a 10-point inset on every side.
        /// </summary>
        public DialogPlacement DialogPlacement { get; set; } = DialogPlacement.Full;
        public Thickness DialogMargin { get; set; } = new Thickness (10);

        protected DialogControl (IWindowContext window_context, string title) : base (window_context, title) {
        }

        public virtual bool HasDialogToolbar () {
            return false;
        }

        public bool CloseByTappingOutside { get; set; }

        public Thickness DialogContainerMargin { get; set; }

        public bool IsDialogOpen { get { return _is_dialog_open; } }

        /// <summary>
        /// Because of the explicit interface implementation, ordinary callers can only read
        /// IsDialogOpen and cannot change it.
        /// </summary>
        void IDialogControlController.SetDialogOpen (bool value) {
            _is_dialog_open = value;
        }
        bool IDialogControlController.GetDialogOpen () {
            return _is_dialog_open;
        }

        /// <summary>
        /// DialogContainer calls this with the space left after DialogMargin.
        /// </summary>
        public SizeRequest GetMeasuredSize (double w, double h) {

            return this.Measure (w, h);
        }

        public override bool IsDisposable () {
            return true;
        }

        /// <summary>
        /// Returning true marks the press as consumed; when the dialog is not open, false leaves it
        /// unhandled.
        /// </summary>
        protected override bool _handleBackButtonPressed () {
            if (_is_dialog_open) {
                CloseDialog ();
                return true; // swallow
            }
            return false;
        }


        public void OpenDialog () {
            // The factory hands navigation this same instance every time it is called.
            _window_context.GetNavigation ().OpenDialog (() => { return this; });
        }

        public void CloseDialog () {
            _window_context.GetNavigation ().CloseDialog (this);
        }


        public async System.Threading.Tasks.Task OpenDialogAsync () {
            await _window_context.GetNavigation ().OpenDialogAsync (() => { return this; });
        }

        public async System.Threading.Tasks.Task CloseDialogAsync () {
            await _window_context.GetNavigation ().CloseDialogAsync (this);
        }

        /// <summary>
        /// Subclasses override _isDialogClosable to refuse closing; the default allows it.
        /// </summary>
        public bool IsDialogClosable () {
            return _isDialogClosable ();
        }

        protected virtual bool _isDialogClosable () {
            return true;
        }
    }
}
