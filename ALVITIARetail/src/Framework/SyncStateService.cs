namespace ALVITIA.Framework
{
    /// <summary>
    /// The state of the background sync as the sync icons show it (text and flags); every change
    /// raises <see cref="StateChanged"/>.
    /// </summary>
    public sealed class SyncStateService : BaseService
    {
        private readonly object _lock = new object();
        private SyncState _state;

        public event EventHandler<SyncStateChangedEventArgs> StateChanged;

        public SyncState CurrentState
        {
            get
            {
                lock (_lock)
                    return _state;
            }
        }

        public void SetState(string text, SyncStateFlags flags)
        {
            var state = new SyncState { Text = text ?? string.Empty, Flags = flags };
            lock (_lock)
            {
                if (_state.Text == state.Text && _state.Flags == state.Flags)
                    return;
                _state = state;
            }
            StateChanged?.Invoke(this, new SyncStateChangedEventArgs(state));
        }
    }
}
