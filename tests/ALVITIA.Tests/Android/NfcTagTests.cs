using System;
using System.Linq;
using System.Threading;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.PlatformAndroid;
using ALVITIA.Retail;
using ALVITIA.Standard;
using global::Android.App;
using global::Android.Content;
using global::Android.Nfc;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class NfcTagTests
    {
        private readonly AndroidHostFixture _android;

        public NfcTagTests(AndroidHostFixture android) => _android = android;

        [Fact]
        public void ATagReadWhileTheProductNfcScanPageIsShownOpensTheShopOfItsPostool()
        {
            var host = _android.Host;
            var root_page = (RootPageControl)_android.Activity.FormsApplication.MainPage;
            var wrapper = root_page.Wrapper;
            var server_id = wrapper.Get<ServerService>().GetAll().First().ServerId;
            var tag_id = Guid.NewGuid().ToByteArray().Take(7).ToArray();
            var shop = new ShopModel(TableInstance.Create(wrapper, server_id)) { shop_name = "Tag shop" };
            shop.SaveAsync().GetAwaiter().GetResult();
            new PostoolModel(TableInstance.Create(wrapper, server_id)) { postool_serial = Convert.ToHexString(tag_id), shop_id = shop.id }.SaveAsync().GetAwaiter().GetResult();
            host.RunOnMainSync(() => ((IWindowContext)root_page).GetNavigation().NavigateTo(new ProductNfcScanPage(root_page)));
            Assert.True(SpinWait.SpinUntil(() => root_page.GetCurrentPage() is ProductNfcScanPage, TimeSpan.FromSeconds(30)));

            // The tag is held to the device: Android hands it to the activity in front.
            var intent = new Intent(NfcAdapter.ActionTagDiscovered).PutExtra(NfcAdapter.ExtraTag, new Tag(tag_id, "android.nfc.tech.NfcA"));
            host.CallActivityOnNewIntent(_android.Activity, intent);

            Assert.True(SpinWait.SpinUntil(() => root_page.GetCurrentPage() is ShopPage, TimeSpan.FromSeconds(30)));
        }
    }
}
