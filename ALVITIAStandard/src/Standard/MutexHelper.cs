namespace ALVITIA.Standard
{
    public static class MutexHelper
    {
        private static IMutexImplementation _implementation;

        /// <summary>
        /// How named locks are made; the platform sets it at start. Unset, locks hold within this
        /// process.
        /// </summary>
        public static IMutexImplementation Implementation
        {
            get => _implementation ??= new SingleProcessMutexImplementation();
            set => _implementation = value;
        }

        internal static bool IsImplementationSet => _implementation != null;
    }
}
