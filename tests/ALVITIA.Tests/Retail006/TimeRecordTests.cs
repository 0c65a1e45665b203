using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework006;
using Xunit;

namespace ALVITIA.Tests.Retail006
{
    /// <summary>
    /// The time sheet's tiles on the records of the current user.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TimeRecordTests
    {
        [Fact]
        public async Task RunningOtherRecordWithoutSubTypeKeepsItsTileTicking()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var record = TimeRecordModel.Create(wrapper, TimeRecordType.OTHER, (ServerIdentifier)1);
            await record.SaveAsync();

            var tile = new TimeRecordButton_Other(new NullWindowContext(wrapper));
            tile.Load(wrapper.Get<TimeRecordService>().LastUnfinishedTimeRecord(TimeRecordType.OTHER));

            await tile.OnTimeLoopAsync();
        }
    }
}
