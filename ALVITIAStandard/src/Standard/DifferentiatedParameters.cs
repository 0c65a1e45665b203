namespace ALVITIA.Standard
{
    /// <summary>
    /// What a setting is kept apart by: one value per user or per device.
    /// </summary>
    public enum DifferentiatedParameters
    {
        None,
        User,
        Device,
        IS_SYNC,
        Optional_ApplicationUse,
        MachineIdentifierToNotDifferentiate,
    }
}
