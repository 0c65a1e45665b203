using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Riding along (car-sharing): the running car-sharing record (or a new one) and the driver,
    /// picked from the users. The switch at the top changes to driving a vehicle.
    /// </summary>
    public sealed class TimeRecordPage_Carsharing : TimeRecordPage_Form
    {
        public TimeRecordPage_Carsharing(IWindowContext window_context, EditPageMode mode = EditPageMode.Create, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.CARSHARING, time_record ?? window_context.Wrapper.Get<TimeRecordService>().LastUnfinishedTimeRecord(TimeRecordType.CARSHARING), "#carsharing")
        {
            var page_switch = new TimePageSwitch_VehicleCarsharing(window_context);
            page_switch.Load(TimeRecordType.CARSHARING);
            var dropdown_driver = new SelectBox(window_context)
            {
                Source = OptionSource.Create(
                    () => _wrapper.Get<StandardUserService>().AllUsers,
                    () => (OptionKey)_row.time_record_param_guid_1,
                    user => Option.From(user.user_guid, (user.user_first + " " + user.user_last).Trim())),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
                    _row.SetCarsharingUser(_wrapper.Get<StandardUserService>().GetUserByGuid(e.NewOptionKey))),
            };
            _layout.Children.Insert(0, page_switch);
            _layout.Children.Add(dropdown_driver);
        }
    }
}
