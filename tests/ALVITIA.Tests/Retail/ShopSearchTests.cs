using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The shop search of the home page's tiles.
    /// </summary>
    [Collection("DatabaseTests")]
    public class ShopSearchTests
    {
        [Fact]
        public async Task LastShopsTileAndAPartOfANameFindTheirShops()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync("garnobex");
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            ShopModel shop(string name) => new ShopModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { shop_name = name };
            var worked_on = shop("Corner shop");
            await worked_on.SaveAsync();
            await shop("Big store").SaveAsync();
            await worked_on.AddUserActivityAsync(new NullWindowContext(wrapper), json => { });

            // HomePage's "#last shops" tile searches "recent"
            var found = wrapper.Get<ShopService>().SearchShop("recent", 2000, default, 1);

            Assert.Equal(new[] { "Corner shop" }, found.Select(s => s.shop_name));
            // the search page searches as the user types: a part of a name finds the shop
            Assert.Equal(new[] { "Big store" }, wrapper.Get<ShopService>().SearchShop("big", 2000, default, 1).Select(s => s.shop_name));
        }
    }
}
