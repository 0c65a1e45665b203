/*
 * Builds the caption list's Android native view: a BarView becomes the native view and a
 * list-template layout is added as a child, as for the app bar but without the refresh hookup.
 */
using Android.Content;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;

namespace ALVITIA.Forms
{
    public partial class CaptionList
    {
        protected override void CreateNativeView()
        {
            var view = new BarView(Context, new Reference(this));

            // assign a native layout that lets Xamarin.Forms check the minimum sizes
            this.CoerceClassicListTemplateLayout = true;

            var context = Context;

            var layout = new ClassicListTemplateLayout(context, new Reference(this));
            AddView(layout);

            AssignNativeView(view);
            AssignControlText(view);

            SetNativeLayoutParameters(view);
        }
    }
}
