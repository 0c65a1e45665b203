namespace ALVITIA.Standard
{
    /// <summary>
    /// The device: maker, model, machine name (asked for when first read) and processor ABI.
    /// </summary>
    public sealed class HardwareInfo
    {
        private readonly Lazy<string> _machine_name;

        public HardwareInfo(string manufacturer, string model_code, string model_name, Func<string> machine_name, string abi_full, string abi_short)
        {
            Manufacturer = manufacturer ?? string.Empty;
            ModelCode = model_code ?? string.Empty;
            ModelName = model_name ?? string.Empty;
            _machine_name = new Lazy<string>(() => machine_name?.Invoke() ?? Environment.MachineName);
            AbiFull = abi_full ?? string.Empty;
            AbiShort = abi_short ?? string.Empty;
        }

        public string Manufacturer { get; }
        public string ModelCode { get; }
        public string ModelName { get; }
        public string MachineName => _machine_name.Value;
        public string AbiFull { get; }
        public string AbiShort { get; }
    }
}
