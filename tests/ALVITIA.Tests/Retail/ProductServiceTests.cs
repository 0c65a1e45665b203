using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// Products by their IMEI (serial): a product picked up and synced is passive, left out of
    /// the active lookup and found again where passive products count.
    /// </summary>
    [Collection("DatabaseTests")]
    public class ProductServiceTests
    {
        [Fact]
        public async Task ThePickedUpProductOfAScannedSerialIsReusedInsteadOfBuiltFromStock()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var product = new ProductModel(TableInstance.Create(wrapper, server)) { product_imei = "AB12", product_time_pickup = UnixTimestamp.Now };
            await product.SaveAsync();
            var products = wrapper.Get<ProductService>();

            Assert.Null(products.GetByImei(server, "ab12"));
            Assert.Equal(product.id, products.GetByImeiOrFromStock(server, "ab12", out var error)?.id);
            Assert.Null(error);
        }

        [Fact]
        public async Task AScannedSerialOfNoProductIsSearchedForInTheList()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.Services.AddFromAssembly<ALVITIA.Tests.Framework.NoBluetoothService>();
            var dialogs = RecordingDialogService.AddTo(wrapper);
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var shop = new ShopModel(TableInstance.Create(wrapper, server)) { shop_name = "Corner shop" };
            await shop.SaveAsync();
            var window = new NullWindowContext(wrapper);
            var page = await Device.InvokeOnMainThreadAsync(() => new TypeProductSelectPage(window, new TypeProductSelectOptions(window, server, shop, null)));
            var field = page.Descendants().OfType<SerialTextEditControl>().Single();

            await Task.Run(() => ((IBarcodeEventHandler)page).TryHandleBarcodeOnWorkerThread(null, null, "ZZ99"));
            await Task.Delay(1500);

            Assert.Equal("ZZ99", field.Text);
            Assert.Contains(page.Descendants().OfType<TextControl>(), t => t.Text == "#no options found".Translate());
            Assert.Single(dialogs.Messages);
        }
    }
}
