using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The materials page of a shop.
    /// </summary>
    [Collection("DatabaseTests")]
    public class MaterialListPageTests
    {
        [Fact]
        public async Task InitializedPageOffersTheBarcodePickupButton()
        {
            FormsTestPlatform.Init();
            var wrapper = FrameworkTestWrapper.Create(out _);
            wrapper.Services.AddFromAssembly<ALVITIA.SQLite.Generic.SQLiteService_Generic>();
            wrapper.Services.AddFromAssembly<ALVITIA.Tests.Framework.NoBluetoothService>();
            Assembly_Module_Retail.LoadAssemblies(wrapper);
            await wrapper.SetupDatabaseAccessAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var window = new NullWindowContext(wrapper);
            var shop = new ShopModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { shop_name = "Corner shop" };

            var page = await Device.InvokeOnMainThreadAsync(async () =>
            {
                var p = new MaterialListPage(window, shop);
                await ((IOrderedEventController)p.Initialize).ExecuteAsync();
                return p;
            });

            Assert.Contains(page.Descendants(), e => e.StyleId == "button-pickup-barcode");
        }
    }
}
