using System.IO;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.SQLite.Generic;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Models
{
    [Collection("DatabaseTests")]
    public class RetailTablesTests
    {
        [Fact]
        public void EveryRegisteredTableIsCreatedInAFreshDatabase()
        {
            Assembly_Module_Retail.LoadAssemblies(new Wrapper());
            // Other tests register their own tables in the same process: only the module's count.
            var definitions = Tables.GetTableDefinitionsRaw().Where(d => d.ModelType.Assembly == typeof(Assembly_Module_Retail).Assembly).ToArray();
            var path = Path.Combine(Path.GetTempPath(), $"alvitia-retail-{System.Guid.NewGuid():N}.db");
            var service = new SQLiteService_Generic();
            try
            {
                using (var connection = service.Connect(null, path))
                {
                    SchemaUpdater.UpdateTables(connection);

                    Assert.Equal(147, definitions.Count(d => d.ModelType.Assembly == typeof(Assembly_Module_Retail).Assembly));
                    foreach (var definition in definitions)
                    {
                        var columns = connection.QueryRows($"PRAGMA table_info(\"{definition.TableName}\")").Select(r => (string)r["name"]).ToHashSet();
                        Assert.True(columns.Count > 0, $"table {definition.TableName} was not created");
                        Assert.All(definition.Table.OrderedColumns, c => Assert.Contains(c.Name, columns));
                    }
                }
            }
            finally
            {
                Assert.True(service.DeleteDatabase(path));
            }
        }
    }
}
