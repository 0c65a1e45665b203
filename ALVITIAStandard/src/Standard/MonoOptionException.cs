namespace ALVITIA.Standard
{
    /// <summary>
    /// A command line option that MonoOptionSet could not parse (bad value, missing value).
    /// </summary>
    public sealed class MonoOptionException : Exception
    {
        public string OptionName { get; }

        public MonoOptionException(string message, string option_name, Exception inner) : base(message, inner)
        {
            OptionName = option_name;
        }
    }
}
