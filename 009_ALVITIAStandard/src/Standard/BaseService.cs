namespace ALVITIA.Standard
{
    /// <summary>
    /// Base of the services that the wrapper registers and hands out. The wrapper creates one
    /// instance per wrapper and sets <see cref="_wrapper"/> before the first caller gets it.
    /// </summary>
    public abstract class BaseService : IService
    {
        protected internal global::Wrapper _wrapper;
    }
}
