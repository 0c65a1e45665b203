/*
 * Creates the sub-item's Android view as a CollapsibleLayout and resets that layout's content when
 * native properties are set up.
 */
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using Xamarin.Forms.Platform.Android;

namespace ALVITIA.Forms
{
    public partial class HoveringCollapsibleSubItem
    {
        protected override void CreateNativeView()
        {
            var view = new CollapsibleLayout(Context, new Reference(this));
            AssignNativeView(view);
        }

        public override void SetupNativeProperties(PropertyRelationFlags flags)
        {
            // The cast requires CreateNativeView to have run first, because that is where the
            // CollapsibleLayout becomes the native view.
            CollapsibleLayout collapsible_layout = (CollapsibleLayout)NativeView;
            collapsible_layout.ClearContent();

            IVisualElementRenderer native_renderer = null;

            collapsible_layout.SetTitleContent(native_renderer);
        }

        #region Public Implementation of BasePropertyDependencyContainingRenderer

        public override bool IsWantingToReceiveLayoutChanges()
        {
            return true;
        }

        #endregion
    }
}
