using ALVITIA.SQLite.Generic;

namespace ALVITIA.SQLite.Android
{
    /// <summary>
    /// The Android head's SQLite service (EntryPoint registers it over the generic one). On a device
    /// it opens the database with SQLCipher and the passphrase EntryPoint.SaveImei stores; the host
    /// stand-in has no SQLCipher build, so the files are opened as plain SQLite through
    /// Microsoft.Data.Sqlite, as the generic service does.
    /// </summary>
    public class SQLiteService_Android_Cipher : SQLiteService_Generic
    {
    }
}
