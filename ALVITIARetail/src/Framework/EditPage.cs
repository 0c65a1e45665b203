/*
 * Abstract dialog base that passes its window context and title to DialogControl, exposes a public
 * field for a saved-event command and makes each subclass supply its save button.
 */
using ALVITIA;
using ALVITIA.Forms;
using System;

namespace ALVITIA.Framework
{
    public abstract class EditPage : DialogControl
    {
        public AsyncCommand<EditPageSavedEventArgs<object>> SavedCommand;

        protected abstract TextButton base_button_save
        {
            get;
        }

        protected EditPage(IWindowContext window_context, String title) : base(window_context, title)
        {
        }
        /// <summary>
        /// Adds nothing to the base appearing and disappearing behaviour.
        /// </summary>
        protected override void WhenAppearing()
        {
            base.WhenAppearing();
        }
        protected override void WhenDisappearing()
        {
            base.WhenDisappearing();
        }
    }
}
