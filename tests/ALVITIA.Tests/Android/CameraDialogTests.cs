using System;
using System.Linq;
using System.Threading;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.PlatformAndroid;
using ALVITIA.Retail;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// A shop's "new photo" with the built-in camera (the default camera setting) on a device
    /// without a camera: the camera dialog's view gets its Android renderer, whose start fails.
    /// </summary>
    [Collection(nameof(AndroidHostFixture))]
    public class CameraDialogTests
    {
        private readonly AndroidHostFixture _android;

        public CameraDialogTests(AndroidHostFixture android) => _android = android;

        [Fact]
        public void WithoutACameraTheDialogShowsWhyAndTheBackKeyClosesIt()
        {
            var host = _android.Host;
            var root_page = (RootPageControl)_android.Activity.FormsApplication.MainPage;
            var wrapper = root_page.Wrapper;
            var shop = new ShopModel(TableInstance.Create(wrapper, wrapper.Get<ServerService>().GetAll().First().ServerId)) { shop_name = "Photo shop" };
            shop.SaveAsync().GetAwaiter().GetResult();
            host.RunOnMainSync(() => ((IWindowContext)root_page).GetNavigation().NavigateTo(new ShopPhotoPage(root_page, shop)));
            Assert.True(SpinWait.SpinUntil(() => root_page.GetCurrentPage() is ShopPhotoPage, TimeSpan.FromSeconds(30)));

            host.RunOnMainSync(() => root_page.GetCurrentPage().Descendants().OfType<TextButton>().First(b => b.Text == "#new photo".Translate()).ClickedCommand.Execute(null));

            var message = AndroidHostFixture.ShownDialog(d => d.Message?.StartsWith("Failed to get a list of camera devices System.Exception: No camera available.") == true);
            Assert.NotNull(message);
            host.RunOnMainSync(() => message.GetButton((int)global::Android.Content.DialogButtonType.Positive).PerformClick());
            CameraDialog dialog = null;
            host.RunOnMainSync(() => dialog = root_page.Descendants().OfType<CameraDialog>().Single());
            Assert.IsType<CameraControlRenderer_Android>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(dialog.Descendants().OfType<CameraControl>().Single()));

            host.RunOnMainSync(() => _android.Activity.OnBackPressed());
            Assert.True(SpinWait.SpinUntil(() => !root_page.HasDialog(d => d is CameraDialog), TimeSpan.FromSeconds(30)));
            Assert.IsType<ShopPhotoPage>(root_page.GetCurrentPage());
        }

        /// <summary>
        /// With the old camera API set (ForceCameraApi1) on a device without a camera, the camera
        /// view's start finds no camera to open and leaves it closed, without throwing.
        /// </summary>
        [Fact]
        public void WithTheOldCameraApiAndNoCameraTheStartLeavesTheCameraClosed()
        {
            var host = _android.Host;
            var root_page = (RootPageControl)_android.Activity.FormsApplication.MainPage;
            int shown;
            lock (global::Android.App.AlertDialog.Shown) shown = global::Android.App.AlertDialog.Shown.Count;
            Exception error = null;
            var opened = true;
            ALVITIA.PlatformAndroid.Extensions.CameraView.CameraViewConfig.ForceCameraApi1 = true;
            try
            {
                host.RunOnMainSync(() => error = Record.Exception(() =>
                {
                    var view = new ALVITIA.PlatformAndroid.Extensions.CameraView.CameraView(_android.Activity, root_page);
                    view.Start();
                    opened = view.IsCameraOpened();
                }));
            }
            finally
            {
                ALVITIA.PlatformAndroid.Extensions.CameraView.CameraViewConfig.ForceCameraApi1 = false;
                // the messages of the failed opens are answered
                host.RunOnMainSync(() =>
                {
                    lock (global::Android.App.AlertDialog.Shown)
                        foreach (var dialog in global::Android.App.AlertDialog.Shown.Skip(shown).ToList())
                            dialog.GetButton((int)global::Android.Content.DialogButtonType.Positive)?.PerformClick();
                });
            }

            Assert.Null(error);
            Assert.False(opened);
        }
    }
}
