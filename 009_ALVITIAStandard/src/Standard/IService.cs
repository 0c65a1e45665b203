namespace ALVITIA.Standard
{
    /// <summary>
    /// A service that the wrapper registers and hands out.
    /// </summary>
    public interface IService
    {
    }
}
