using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Driving a vehicle: the running vehicle record (or a new one), the vehicle picked from the
    /// user's vehicles, and its mileage readings with an entry for a new one, saved with the
    /// record. The switch at the top changes to riding along (car-sharing).
    /// </summary>
    public sealed class TimeRecordPage_Vehicle : TimeRecordPage_Form
    {
        private readonly TimeMileageListControl _mileage;

        public TimeRecordPage_Vehicle(IWindowContext window_context, EditPageMode mode = EditPageMode.Create, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.VEHICLE, time_record ?? window_context.Wrapper.Get<TimeRecordService>().LastUnfinishedTimeRecord(TimeRecordType.VEHICLE), "#vehicle")
        {
            var page_switch = new TimePageSwitch_VehicleCarsharing(window_context);
            page_switch.Load(TimeRecordType.VEHICLE);
            _mileage = new TimeMileageListControl(window_context);
            var dropdown_vehicle = new SelectBox(window_context)
            {
                Source = OptionSource.Create(
                    () => _wrapper.Get<TimeVehicleService>().GetMatching(),
                    () => (OptionKey)_row.time_record_param_guid_1,
                    vehicle => Option.From(vehicle.guid, vehicle.time_vehicle_license_plate)),
                OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async e =>
                {
                    var key = (string)e.NewOptionKey;
                    var vehicle = _wrapper.Get<TimeVehicleService>().GetRow(v => v.guid == key);
                    _row.SetVehicle(vehicle);
                    await _mileage.SetVehicleAsync(vehicle);
                }),
            };
            _layout.Children.Insert(0, page_switch);
            _layout.Children.Add(dropdown_vehicle);
            _layout.Children.Add(_mileage);
        }

        protected override Task _showTypeAsync() => _mileage.SetVehicleAsync(_row.GetVehicle());

        protected override Task _saveTypeAsync() => _mileage.TriggerSaveAsync();
    }
}
