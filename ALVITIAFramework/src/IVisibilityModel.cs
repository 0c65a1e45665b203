namespace ALVITIA.Framework
{
    /// <summary>
    /// A stored visibility rule: "ALLOW" or "DENY", applied in groups of ascending importance and,
    /// within a group, in ascending order (see <see cref="VisibilityRules{TVisibilityModel, TSourceModel}"/>).
    /// </summary>
    public interface IVisibilityModel
    {
        string rule { get; }

        long order { get; }

        long importance { get; }

        /// <summary>
        /// The rule's parameters as one text, for debug output.
        /// </summary>
        string GetParameterAsString();
    }
}
