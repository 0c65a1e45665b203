namespace ALVITIA.Standard
{
    public sealed class ProcessInfo
    {
        private readonly Func<int> _process_id;
        private readonly Func<int> _thread_id;
        private readonly Func<int> _user_id;

        public ProcessInfo(Func<int> process_id, Func<int> thread_id, Func<int> user_id)
        {
            _process_id = process_id;
            _thread_id = thread_id;
            _user_id = user_id;
        }

        public int ProcessId => _process_id?.Invoke() ?? Environment.ProcessId;
        public int ThreadId => _thread_id?.Invoke() ?? Environment.CurrentManagedThreadId;
        public int UserId => _user_id?.Invoke() ?? 0;
    }
}
