namespace ALVITIA.Retail
{
    /// <summary>
    /// Kind of a time record; the names are the values stored in time_record_type.
    /// </summary>
    public enum TimeRecordType
    {
        RECORD,
        SHOP,
        BREAK,
        DRIVE,
        VEHICLE,
        CARSHARING,
        MILEAGE,
        FUEL,
        PARKING,
        HOTEL,
        COMMENT,
        OTHER,
    }
}
