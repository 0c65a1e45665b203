/*
 * Builds the app bar's Android native view and updates its list settings and layout when its
 * content view changes. CreateNativeView makes a BarView the native view and adds a separate
 * list-template layout as a child. HandlePropertyChanged acts only after the base class has
 * handled the change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;

namespace ALVITIA.Forms
{
    public partial class AppBar
    {
        protected override void CreateNativeView()
        {
            var view = new BarView(Context, new Reference(this));

            // assign a native layout that lets Xamarin.Forms check the minimum sizes
            this.CoerceClassicListTemplateLayout = true;

            var layout = new ClassicListTemplateLayout(Context, new Reference(this));
            AddView(layout);

            AssignNativeView(view);
            AssignNativeRefresh(view);
            AssignControlText(view);

            SetNativeLayoutParameters(view);
        }

        #region Public Implementation of INotifyPropertyChanged

        protected override void HandlePropertyChanged(string propertyName)
        {
            base.HandlePropertyChanged(propertyName);

            // Only a change of ContentView matters here. A new non-null view gets the default list
            // settings before the layout is recomputed; a null one still triggers LayoutChanged.
            if (propertyName == AppBar.ContentViewProperty.PropertyName)
            {
                if (ContentView != null)
                {
                    this.ContentView.SetDefaultListSettings();
                }

                LayoutChanged();
            }
        }

        #endregion
    }
}
