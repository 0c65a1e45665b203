using System;

namespace ALVITIA
{
    /// <summary>
    /// Status of a display guideline (server text CANCEL, PLANNED, CURRENT, HISTORY). Flags, so that
    /// a query can ask for several at once (CURRENT | HISTORY); NONE/None asks for no filtering.
    /// </summary>
    [Flags]
    public enum PostoolGuidelineStatus
    {
        NONE = 0,
        None = NONE,
        CANCEL = 1,
        PLANNED = 2,
        CURRENT = 4,
        HISTORY = 8,
    }
}
