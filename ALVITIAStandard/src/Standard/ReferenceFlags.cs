namespace ALVITIA.Standard
{
    /// <summary>
    /// How a <see cref="Reference{T}"/> or a cache keeps its values.
    /// </summary>
    [Flags]
    public enum ReferenceFlags
    {
        None = 0,

        /// <summary>
        /// Values are held weakly: the garbage collector may drop them, they are made again on use.
        /// </summary>
        Weak = 1,
        WeakReference = Weak,

        /// <summary>
        /// Values are dropped after <see cref="Reference.MediumLivedDuration"/>.
        /// </summary>
        MediumLivedCache = 2,

        /// <summary>
        /// For <see cref="Reference.Refresh"/>: let other threads run between two references.
        /// </summary>
        ThreadFriendlyMode = 4,
    }
}
