namespace ALVITIA.Standard
{
    public sealed class SettingsStorageParameters
    {
        public SettingsPriority Priority { get; set; } = SettingsPriority.Default;
        public SettingsStorage Storage { get; set; } = SettingsStorage.Persistent;
        public DifferentiatedParameters[] Differentiated { get; set; } = Array.Empty<DifferentiatedParameters>();
    }
}
