namespace ALVITIA.Standard
{
    /// <summary>
    /// Tells a saved row where its queue entry was written.
    /// </summary>
    public sealed class ModelQueuedEventArgs : EventArgs
    {
        public IModel Row { get; set; }

        public string Json { get; set; }

        public string FullPathOfJson { get; set; }
    }
}
