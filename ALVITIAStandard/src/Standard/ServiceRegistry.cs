using System.Reflection;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The services of one wrapper: which class serves which type, and the one instance of each
    /// class. A registration is made under the class itself, its base classes and its interfaces;
    /// for one type the higher priority wins; at equal priority any service wins over a do-nothing
    /// Null… one or a Test… one (UI tests register theirs with a priority), then a subclass of the
    /// registered class wins, and otherwise the later registration.
    /// </summary>
    public sealed class ServiceRegistry
    {
        private sealed class Registration
        {
            public Type Implementation;
            public int Priority;
            public Func<object> Factory;
        }

        private readonly global::Wrapper _wrapper;
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly List<Assembly> _assemblies = new List<Assembly>();
        private readonly HashSet<(string scope, string value)> _excluded_scopes = new HashSet<(string, string)>();

        internal ServiceRegistry(global::Wrapper wrapper)
        {
            _wrapper = wrapper;
        }

        internal IReadOnlyList<Assembly> Assemblies
        {
            get { lock (_lock) return _assemblies.ToArray(); }
        }

        internal void ExcludeScope(string scope, string value)
        {
            lock (_lock)
            {
                _excluded_scopes.Add((scope, value));
                foreach (var key in _registrations.Where(r => _isExcluded(r.Value.Implementation)).Select(r => r.Key).ToList())
                    _registrations.Remove(key);
            }
        }

        /// <summary>
        /// Registers every concrete <see cref="IService"/> class of the assembly that holds
        /// <typeparamref name="T"/>, except those in an excluded scope.
        /// </summary>
        public void AddFromAssembly<T>()
        {
            var assembly = typeof(T).Assembly;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            lock (_lock)
            {
                if (!_assemblies.Contains(assembly))
                    _assemblies.Add(assembly);

                foreach (var type in types)
                {
                    if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || !typeof(IService).IsAssignableFrom(type))
                        continue;
                    // A service class nested in another (the expression shell's translation) is that
                    // class's own to register.
                    if (type.GetConstructor(Type.EmptyTypes) == null || type.IsNested)
                        continue;
                    if (_isExcluded(type))
                    {
                        _wrapper.AddLogMessage(WrapperLogLevel.Debug, $"Service {type.FullName} left out: excluded scope");
                        continue;
                    }

                    _register(type, 0, () => Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> for <typeparamref name="TService"/> (and
        /// its other types) with the given priority, built by the factory or its parameterless
        /// constructor.
        /// </summary>
        public void Add<TImplementation, TService>(int priority = 0, Func<TImplementation> factory = null)
            where TImplementation : class, TService
        {
            Func<object> create = factory != null ? () => factory() : () => Activator.CreateInstance(typeof(TImplementation));
            lock (_lock)
            {
                _register(typeof(TImplementation), priority, create);
                // The service type is registered even when it is an interface IService does not cover.
                _offer(typeof(TService), new Registration { Implementation = typeof(TImplementation), Priority = priority, Factory = create });
            }
        }

        /// <summary>
        /// The instance serving <paramref name="service_type"/>. A type nobody registered throws when
        /// <paramref name="canFail"/> is true and gives null otherwise.
        /// </summary>
        public object Get(Type service_type, bool canFail = true)
        {
            Registration registration;
            lock (_lock)
            {
                if (!_registrations.TryGetValue(service_type, out registration))
                {
                    // A concrete service class of an assembly not scanned is still served.
                    if (service_type.IsClass && !service_type.IsAbstract && typeof(IService).IsAssignableFrom(service_type)
                        && service_type.GetConstructor(Type.EmptyTypes) != null && !_isExcluded(service_type))
                    {
                        _register(service_type, 0, () => Activator.CreateInstance(service_type));
                        registration = _registrations[service_type];
                    }
                    else if (canFail)
                    {
                        throw new InvalidOperationException($"No service registered for {service_type.FullName}");
                    }
                    else
                    {
                        return null;
                    }
                }

                return _instance(registration);
            }
        }

        /// <summary>
        /// The instance serving the registered type, made if needed, when the registry is free right
        /// now; false (without waiting) when it is busy or nothing serves the type.
        /// </summary>
        public bool TryGetWithoutWaiting(Type service_type, out object service)
        {
            service = null;
            if (!System.Threading.Monitor.TryEnter(_lock))
                return false;
            try
            {
                if (!_registrations.TryGetValue(service_type, out var registration))
                    return false;
                service = _instance(registration);
                return true;
            }
            finally
            {
                System.Threading.Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// One instance of every registered class whose type passes the filter.
        /// </summary>
        public IEnumerable<object> GetMultiple(Func<Type, bool> filter)
        {
            lock (_lock)
            {
                return _registrations.Values
                    .GroupBy(r => r.Implementation)
                    .Select(g => g.First())
                    .Where(r => filter(r.Implementation))
                    .Select(_instance)
                    .ToList();
            }
        }

        private object _instance(Registration registration)
        {
            if (!_instances.TryGetValue(registration.Implementation, out var instance))
            {
                instance = registration.Factory();
                if (instance is BaseService base_service)
                    base_service._wrapper = _wrapper;
                _instances[registration.Implementation] = instance;
                (instance as BaseService)?.LoadOnce();
            }
            return instance;
        }

        /// <summary>
        /// A service is in the platform its namespace names: ALVITIA.PlatformAndroid is
        /// ("Platform", "Android").
        /// </summary>
        private bool _isExcluded(Type type)
        {
            if (_excluded_scopes.Count == 0)
                return false;
            return (type.Namespace ?? string.Empty).Split('.')
                .Where(part => part.Length > "Platform".Length && part.StartsWith("Platform", StringComparison.Ordinal))
                .Any(part => _excluded_scopes.Contains(("Platform", part.Substring("Platform".Length))));
        }

        private void _register(Type implementation, int priority, Func<object> factory)
        {
            var registration = new Registration { Implementation = implementation, Priority = priority, Factory = factory };
            for (var t = implementation; t != null && t != typeof(object) && t != typeof(BaseService); t = t.BaseType)
                _offer(t, registration);
            foreach (var i in implementation.GetInterfaces())
                if (i != typeof(IService))
                    _offer(i, registration);
        }

        private void _offer(Type key, Registration candidate)
        {
            if (_registrations.TryGetValue(key, out var current))
            {
                if (current.Priority > candidate.Priority)
                    return;
                if (current.Priority == candidate.Priority && current.Implementation != candidate.Implementation
                    && _keeps(current.Implementation, candidate.Implementation))
                    return;
                if (current.Implementation != candidate.Implementation)
                    _wrapper.AddLogMessage(WrapperLogLevel.Debug, $"Service for {key.Name}: {candidate.Implementation.FullName} replaces {current.Implementation.FullName}");
            }
            _registrations[key] = candidate;
        }

        private static bool _keeps(Type current, Type candidate)
        {
            bool last_choice(Type t) => t.Name.StartsWith("Null", StringComparison.Ordinal) || t.Name.StartsWith("Test", StringComparison.Ordinal);
            return last_choice(current) != last_choice(candidate) ? last_choice(candidate) : current.IsSubclassOf(candidate);
        }
    }
}
