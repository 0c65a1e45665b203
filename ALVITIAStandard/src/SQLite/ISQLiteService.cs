namespace ALVITIA.SQLite
{
    /// <summary>
    /// The platform's SQLite: opens database files and deletes or replaces them.
    /// </summary>
    public interface ISQLiteService
    {
        SQLiteConnection Connect(Wrapper wrapper, string path);

        bool DeleteDatabase(string path);

        bool ReplaceDatabase(string path, string full_path_replacement);
    }
}
