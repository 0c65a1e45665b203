namespace ALVITIA.Standard
{
    public sealed class RuntimeFrameworkInfo
    {
        public RuntimeFrameworkInfo(RuntimeFramework type, string name, string version, bool is_aot)
        {
            Type = type;
            Name = name ?? string.Empty;
            Version = version ?? string.Empty;
            IsAOT = is_aot;
        }

        public RuntimeFramework Type { get; }
        public string Name { get; }
        public string Version { get; }
        public bool IsAOT { get; }
    }
}
