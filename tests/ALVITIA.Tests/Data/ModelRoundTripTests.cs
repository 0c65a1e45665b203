using System.IO;
using System.Linq;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.SQLite.Generic;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Xunit;

namespace ALVITIA.Tests.Data
{
    [Collection("DatabaseTests")]
    public class ModelRoundTripTests
    {
        public sealed class NoteTable : Table
        {
            public NoteTable() : base("test_note", typeof(NoteModel))
            {
                this.AddMapping("note_text", typeof(string));
                this.AddMapping("note_count", typeof(uint), true);
                this.AddMapping("note_time", typeof(UnixTimestamp));
            }
        }

        [Table("test_note")]
        public sealed class NoteModel : Model<NoteTable>
        {
            public NoteModel(ModelParameters parameters) : base(parameters) { }

            [Column("note_text")]
            public string note_text { get => GetPropertyValue<string>(6534292740723760028) ?? string.Empty; set => SetPropertyValue<string>(6534292740723760028, value); }

            [Column("note_count")]
            [Indexed]
            public uint note_count { get => GetPropertyValue<uint>(453479544924130573); set => SetPropertyValue<uint>(453479544924130573, value); }

            [Column("note_time")]
            public UnixTimestamp note_time { get => GetPropertyValue<UnixTimestamp>(-1037567690101849532); set => SetPropertyValue<UnixTimestamp>(-1037567690101849532, value); }
        }

        private sealed class NoteSchema : AbstractSchemaDeclaration
        {
            public NoteSchema()
            {
                RequireTable("test_note");
                RequireColumn("test_note", "note_extra", "int", RequireIndex.Index);
            }
        }

        private static void Register()
        {
            Tables.Register(new[]
            {
                new TableDefinition("test_note", "default", "Note", typeof(NoteModel),
                    () => TableFactory<NoteTable>.StaticInstance, p => new NoteModel(p), w => null),
            });
        }

        private static string TempPath() => Path.Combine(Path.GetTempPath(), $"alvitia-test-{System.Guid.NewGuid():N}.db");

        [Fact]
        public void ModelIsSavedAndReadBackThroughTheDatabaseService()
        {
            Register();
            var directory = Path.Combine(Path.GetTempPath(), $"alvitia-test-{System.Guid.NewGuid():N}");
            var wrapper = new Wrapper();
            wrapper.Services.Add<SQLiteService_Generic, ALVITIA.SQLite.ISQLiteService>();
            wrapper.Services.Add<StoragePathService, IStoragePathService>();
            ((StoragePathService)wrapper.Get<IStoragePathService>()).SetInternalBaseDirectory(directory);
            var connection = ALVITIA.Framework.Database.Of(wrapper).GetPersistentConnection();
            try
            {
                var note = new NoteModel(TableInstance.Create(wrapper, ServerIdentifier.Primary))
                {
                    note_text = "hello",
                    note_count = 3,
                    note_time = UnixTimestamp.FromUnixTimeSeconds(1700000000),
                };
                connection.InsertOrReplace(note, typeof(NoteModel));

                var read = connection.GetTableQuery<NoteModel>().Where(n => n.note_count == 3u && n.note_text != null).ExecuteQuery().Single();

                Assert.Equal("hello", read.note_text);
                Assert.Equal(UnixTimestamp.FromUnixTimeSeconds(1700000000), read.note_time);
                Assert.Equal(note.id, read.id);
                Assert.Equal(ServerIdentifier.Primary, read.server_id);
                Assert.Equal(note.guid, read.guid);
                Assert.True(read.id >= Model.OFFSET_QUEUE_ID_TRANSLATE);
                Assert.Equal(1, connection.GetTableQuery<NoteModel>().Where(n => n.note_text == "hello").Count());
            }
            finally
            {
                connection.Close();
                // Best effort: in a full parallel run an entry can appear in the folder while it is
                // removed ("Directory not empty"); the temp folder is not what this test checks.
                try { Directory.Delete(directory, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void SchemaUpdateAddsDeclaredColumnsToAnExistingTable()
        {
            Register();
            var path = TempPath();
            var service = new SQLiteService_Generic();
            try
            {
                using (var connection = service.Connect(null, path))
                {
                    connection.Execute("CREATE TABLE \"test_note\" (\"primary_key\" INTEGER PRIMARY KEY, \"id\" INTEGER)");
                    new NoteSchema();

                    SchemaUpdater.UpdateTables(connection);

                    var columns = connection.QueryRows("PRAGMA table_info(\"test_note\")").Select(r => (string)r["name"]).ToList();
                    Assert.Contains("note_text", columns);
                    Assert.Contains("note_extra", columns);
                    Assert.Equal(1L, connection.ExecuteScalar<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'index' AND name = ?", "idx_test_note_note_extra"));
                }
            }
            finally
            {
                Assert.True(service.DeleteDatabase(path));
            }
        }

        [Fact]
        public void TableCacheLoadsAgainAfterAWrite()
        {
            Register();
            var path = TempPath();
            var service = new SQLiteService_Generic();
            try
            {
                using (var connection = service.Connect(null, path))
                {
                    SchemaUpdater.UpdateTables(connection);
                    var cache = new TableCache<NoteModel>(null, () => new DatabaseQuery<NoteModel>(null, connection).ExecuteQuery());
                    Assert.Empty(cache.GetAll());

                    var note = new NoteModel(TableInstance.Create(null, ServerIdentifier.Primary)) { note_text = "new" };
                    connection.Insert(note, typeof(NoteModel));

                    Assert.Equal("new", cache.GetById(ServerIdentifier.Primary, note.id).note_text);
                }
            }
            finally
            {
                Assert.True(service.DeleteDatabase(path));
            }
        }

        [Fact]
        public void AFileThatIsNoDatabaseIsReportedCorrupted()
        {
            var path = TempPath();
            File.WriteAllText(path, "this is not an SQLite database, just some text that is long enough to fill a header");
            var service = new SQLiteService_Generic();
            try
            {
                using (var connection = service.Connect(null, path))
                {
                    Assert.Throws<ALVITIA.SQLite.DatabaseCorruptedException>(() => connection.ExecuteScalar<long>("SELECT COUNT(*) FROM sqlite_master"));
                }
            }
            finally
            {
                Assert.True(service.DeleteDatabase(path));
            }
        }
    }
}
