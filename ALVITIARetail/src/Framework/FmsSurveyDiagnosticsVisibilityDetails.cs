using System.Collections.Generic;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Collects the lines that explain why a survey is visible or not (shop and user rules), for
    /// the diagnostics view; the visibility rules append to the same list.
    /// </summary>
    public sealed class FmsSurveyDiagnosticsVisibilityDetails
    {
        private readonly List<string> _lines = new List<string>();

        public void Add(string line)
        {
            _lines.Add(line ?? string.Empty);
        }

        public List<string> GetList() => _lines;

        public override string ToString() => string.Join("\n", _lines);
    }
}
