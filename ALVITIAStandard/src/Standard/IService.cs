namespace ALVITIA.Standard
{
    /// <summary>
    /// A service that the wrapper registers and hands out: <see cref="Wrapper.Services"/> registers
    /// every concrete class of an assembly that implements it, under its own type, its base classes
    /// and its interfaces.
    /// </summary>
    public interface IService
    {
    }
}
