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
    /// The steps of picking a POS tool type for a new POS tool.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TypePostoolSelectTests
    {
        [Fact]
        public async Task TypeWithoutSubDivisionPassesTheSubDivisionStep()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            await new ListTypePostoolModel(TableInstance.Create(wrapper, server)) { in_app = 1, type_postool_group = "Counter", type_postool_generation = "G1", type_postool_title = "Counter G1" }.SaveAsync();
            var options = new TypePostoolSelectOptions(new NullWindowContext(wrapper), server, null);

            Assert.False(await options.SelectAsync(options.GetCurrentOptions().Single()));

            Assert.Equal("group", options.CurrentState.Name);
            Assert.Equal("Counter", options.GetCurrentOptions().Single().Title);
        }
    }
}
