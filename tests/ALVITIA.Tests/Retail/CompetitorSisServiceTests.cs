using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The choices of a competitor SIS: the fixed list entries, then the values recorded for
    /// the competitor's type in the last 90 days.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CompetitorSisServiceTests
    {
        [Fact]
        public async Task ARowWithoutCompetitorYetGetsTheFixedChoices()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var service = wrapper.Get<CompetitorSisService>();

            // a new row has no competitor, so the edit page hands no competitor type
            Assert.Equal(wrapper.Get<ListService>().ListCompetitorSisPros.Count, service.GetListCompetitorSisPros(null).Count);
            Assert.Empty(service.GetListCompetitorSisCurrentCampaign(null));
        }

        [Fact]
        public async Task ACompetitorMadeForATypeIsFoundAgainForThatType()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var shop = new ShopModel(TableInstance.Create(wrapper, server)) { shop_name = "Corner shop" };
            await shop.SaveAsync();
            var type = new ListTypeCompetitorModel(TableInstance.Create(wrapper, server)) { in_app = 1, type_competitor_title = "Kiosk" };
            await type.SaveAsync();
            var opened = new System.Collections.Generic.List<CompetitorModel>();
            var options = new TypeCompetitorSelectOptions(new NullWindowContext(wrapper), server, shop, null, async row => { await row.SaveAsync(); opened.Add(row); });

            await options.HandleFinalModelSelectedAsync(type);
            await options.HandleFinalModelSelectedAsync(type);

            Assert.Equal(opened[0].guid, opened[1].guid);
        }
    }
}
