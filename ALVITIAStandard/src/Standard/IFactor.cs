namespace ALVITIA.Standard
{
    /// <summary>
    /// A multiplier (for example a planner variable) that scales a quantity such as a Distance.
    /// </summary>
    public interface IFactor
    {
        double FactorValue { get; set; }
    }
}
