using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// How a table service looks rows up (by id, by id or guid, by key and name) and what kind of
    /// table it serves (lookup table, replication data, session or result data). Flags: a service
    /// may combine them, and callers test single bits with HasFlag (e.g. CACHE_ONLY).
    /// </summary>
    [Flags]
    public enum LookupMode
    {
        None = 0,
        ByIdOnly = 1 << 0,
        ByIdAndGuid = 1 << 1,
        KeyAndName = 1 << 2,
        CACHE_ONLY = 1 << 3,
        Table = 1 << 4,
        LookupTable = 1 << 5,
        REPLICATION_DATA = 1 << 6,
        Session = 1 << 7,
        Result = 1 << 8,
    }
}
