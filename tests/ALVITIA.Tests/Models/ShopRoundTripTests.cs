using ALVITIA.Models;
using Xunit;

namespace ALVITIA.Tests.Models
{
    /// <summary>
    /// ShopModel.Load pads shop_ext_id1 by its server's project name (the edition's servers that
    /// RoundTrip sets up): five digits outside "tallerel".
    /// </summary>
    [Collection("DatabaseTests")]
    public class ShopRoundTripTests
    {
        [Fact]
        public void Shop()
        {
            var read = ModelRoundTripTests.RoundTrip(p => new ShopModel(p), s => { s.shop_name = "Berlin Mitte"; s.shop_account_id = ModelRoundTripTests._shop_id; s.shop_prio = 3; });
            Assert.Equal("Berlin Mitte", read.shop_name);
            Assert.Equal(ModelRoundTripTests._shop_id, read.shop_account_id);
            Assert.Equal(3, read.shop_prio);
            Assert.Equal("00000", read.shop_ext_id1);
        }
    }
}
