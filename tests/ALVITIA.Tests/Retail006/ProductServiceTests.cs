using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework006;
using Xunit;

namespace ALVITIA.Tests.Retail006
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
    }
}
