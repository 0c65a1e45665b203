namespace ALVITIA.Standard
{
    /// <summary>
    /// Base of the services that the wrapper registers and hands out.
    /// </summary>
    public abstract class BaseService : IService
    {
    }
}
