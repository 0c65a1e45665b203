namespace ALVITIA.Standard
{
    /// <summary>
    /// A message the wrapper logged about itself (service registration), kept until
    /// <see cref="Wrapper.DumpLogMessages"/> takes it.
    /// </summary>
    public readonly struct WrapperLogMessage
    {
        public WrapperLogMessage(WrapperLogLevel level, string text)
        {
            Level = level;
            Text = text;
        }

        public WrapperLogLevel Level { get; }
        public string Text { get; }

        public override string ToString() => $"[{Level}] {Text}";
    }
}
