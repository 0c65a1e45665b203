namespace ALVITIA.Standard
{
    public static class SettingsWrapperExtensions
    {
        /// <summary>
        /// The settings of the wrapper.
        /// </summary>
        public static Settings Settings(this global::Wrapper wrapper) => wrapper.Get<Settings>();
    }
}
