using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A time sheet tile that tracks a vehicle record.
    /// </summary>
    public interface ITimeRecordButton_Vehicle
    {
        TimeRecordModel TimeRecordVehicle { get; }
    }
}
