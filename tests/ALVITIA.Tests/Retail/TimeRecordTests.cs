using System;
using System.Linq;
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

        [Fact]
        public async Task TheJournalOfABusyWeekEndsWithTheLatestRecord()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid;
            // 120 records within the journal's nine days, one an hour, the latest an hour ago
            var latest = UnixTimestamp.Now - TimeSpan.FromHours(1);
            for (var i = 0; i < 120; i++)
            {
                await new TimeRecordModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { user_guid = user_guid, time_record_type = TimeRecordType.OTHER.ToString(), time_record_time_start = latest - TimeSpan.FromHours(i) }.SaveAsync();
            }

            var items = await ((IListPageControlConfiguration)new TimeJournalPage(new NullWindowContext(wrapper))).UpdateListInternalAsync();

            Assert.Equal(latest, items.OfType<TableItem<TimeRecordModel>>().Last().Payload.time_record_time_start);
        }
    }
}
