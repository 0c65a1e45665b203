using ALVITIA.Standard;

namespace ALVITIA.Tests
{
    /// <summary>
    /// Setting keys of the self tests.
    /// </summary>
    public static class TestsSettings
    {
        /// <summary>
        /// The JSON of the running self tests' state, so that they resume after a restart; empty
        /// when no self tests run.
        /// </summary>
        public static readonly SettingsKey SelfTestsState = "tests.selftests.state";
    }
}
