namespace ALVITIA.Standard
{
    /// <summary>
    /// One value per wrapper and server, made by the factory on first use.
    /// </summary>
    public sealed class ServerBasedMap<T>
    {
        private readonly Func<global::Wrapper, ServerIdentifier, T> _factory;
        private readonly Cache<ServerIdentifier, T> _values = Cache.Create<ServerIdentifier, T>();

        public ServerBasedMap(Func<global::Wrapper, ServerIdentifier, T> factory)
        {
            _factory = factory;
        }

        public T Get(global::Wrapper wrapper, ServerIdentifier server_id) => _values.Get(wrapper, server_id, id => _factory(wrapper, id));
    }
}
