using Mono.Options;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Command line options (Mono.Options): "name=" takes a value, "a|b" are aliases, "&lt;&gt;"
    /// is called with each argument no option takes. Parse returns those arguments (also when a
    /// "&lt;&gt;" handler saw them) and reports errors as MonoOptionException.
    /// </summary>
    public sealed class MonoOptionSet : OptionSet
    {
        private List<string> _bare_arguments;

        public new List<string> Parse(IEnumerable<string> arguments)
        {
            _bare_arguments = new List<string>();
            try
            {
                var extra = base.Parse(arguments);
                return _bare_arguments.Concat(extra.Where(e => !_bare_arguments.Contains(e))).ToList();
            }
            catch (OptionException ex)
            {
                throw new MonoOptionException(ex.Message, ex.OptionName, ex);
            }
        }

        protected override bool Parse(string argument, OptionContext c)
        {
            if (base.Parse(argument, c))
            {
                return true;
            }
            _bare_arguments?.Add(argument);
            return false;
        }
    }
}
