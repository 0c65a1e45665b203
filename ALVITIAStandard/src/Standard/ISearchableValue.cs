using System.Collections.Generic;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A value that a list search can rank: the texts the search terms are matched against.
    /// </summary>
    public interface ISearchableValue
    {
        IEnumerable<string> GetSearchTexts();
    }
}
