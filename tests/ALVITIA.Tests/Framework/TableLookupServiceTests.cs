using System;
using System.IO;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    /// <summary>
    /// Database tests run alone: other tests register tables and open connections in the same
    /// process.
    /// </summary>
    [CollectionDefinition(nameof(DatabaseTests), DisableParallelization = true)]
    public sealed class DatabaseTests
    {
    }

    [Collection(nameof(DatabaseTests))]
    public class TableLookupServiceTests
    {
        public sealed class VisitTable : Table
        {
            public VisitTable() : base("test_lookup_visit", typeof(VisitModel))
            {
                this.AddMapping("visit_shop", typeof(string));
            }
        }

        [Table("test_lookup_visit")]
        public sealed class VisitModel : Model<VisitTable>
        {
            public VisitModel(ModelParameters parameters) : base(parameters) { }

            [Column("visit_shop")]
            public string visit_shop { get => GetPropertyValue<string>(nameof(visit_shop)) ?? string.Empty; set => SetPropertyValue(nameof(visit_shop), value); }
        }

        [Fact]
        public void LookupFindsTheRowsHoldingTheValueAndNullForNone()
        {
            Tables.Register(new[]
            {
                new TableDefinition("test_lookup_visit", "default", "Visit", typeof(VisitModel),
                    () => TableFactory<VisitTable>.StaticInstance, p => new VisitModel(p), w => null),
            });
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<DatabaseService>();
            var paths = wrapper.Get<IStoragePathService>();
            paths.SetInternalBaseDirectory(Path.Combine(Path.GetTempPath(), "alvitia-lookup-" + Guid.NewGuid().ToString("N")));
            paths.SetHasCustomDirectories(true);
            var connection = wrapper.Get<DatabaseService>().GetPersistentConnection();
            try
            {
                foreach (var shop in new[] { "berlin", "berlin", "hamburg" })
                {
                    connection.InsertOrReplace(new VisitModel(TableInstance.Create(wrapper, ServerIdentifier.Primary)) { visit_shop = shop }, typeof(VisitModel));
                }
                var row = new VisitModel(TableInstance.Create(wrapper, ServerIdentifier.Primary));
                var lookup = wrapper.Get<ITableLookupService>().CreateLookupHelper(row);

                Assert.Equal(2, lookup.Lookup<VisitModel>(ServerIdentifier.Primary, "visit_shop", "berlin").Count);
                Assert.Null(lookup.Lookup<VisitModel>(ServerIdentifier.Primary, "visit_shop", "munich"));
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
