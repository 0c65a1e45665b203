using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework006;
using Xunit;

namespace ALVITIA.Tests.Retail006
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
    }
}
