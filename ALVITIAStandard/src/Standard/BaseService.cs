namespace ALVITIA.Standard
{
    /// <summary>
    /// Base of the services that the wrapper registers and hands out. The wrapper creates one
    /// instance per wrapper, sets <see cref="_wrapper"/> before the first caller gets it and then
    /// runs <see cref="Load"/> once.
    /// </summary>
    public abstract class BaseService : IService
    {
        protected internal global::Wrapper _wrapper;

        /// <summary>
        /// The wrapper that holds this service.
        /// </summary>
        protected global::Wrapper Wrapper => _wrapper;

        /// <summary>
        /// Runs once after the wrapper made the service, before the first caller gets it.
        /// </summary>
        protected virtual void Load()
        {
        }

        /// <summary>
        /// A failing Load is logged; the service is handed out all the same.
        /// </summary>
        internal void LoadOnce()
        {
            try
            {
                Load();
            }
            catch (Exception ex)
            {
                ALVITIA.Logging.Log.Error($"{GetType().Name}.Load failed: {ex}");
            }
        }
    }
}
