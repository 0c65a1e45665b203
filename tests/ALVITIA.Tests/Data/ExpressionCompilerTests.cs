using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.SQLite.Generic;
using Xunit;

namespace ALVITIA.Tests.Data
{
    [Collection("DatabaseTests")]
    public class ExpressionCompilerTests
    {
        private sealed class Row
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        private sealed class LowerCaseColumns : IExpressionCompilerContext
        {
            public string ConvertPropertyNameToColumnName(string property_name) => property_name.ToLowerInvariant();
        }

        private static (string Sql, List<object> Args) Compile<T>(Expression<T> lambda)
        {
            var args = new List<object>();
            var sql = ExpressionCompiler.CompileExpression(lambda.Body, args, new LowerCaseColumns()).CommandText;
            return (sql, args);
        }

        [Fact]
        public void PredicateCompilesToSqlWithPositionalArguments()
        {
            var min_age = 18;
            var (sql, args) = Compile<System.Func<Row, bool>>(r => r.Name.StartsWith("A") && r.Age >= min_age);

            Assert.Equal("((\"name\" LIKE (? || '%')) and (\"age\" >= ?))", sql);
            Assert.Equal(new object[] { "A", 18 }, args);
        }

        [Fact]
        public void NullComparisonCompilesToIs()
        {
            var (sql, args) = Compile<System.Func<Row, bool>>(r => r.Name != null);

            Assert.Equal("(\"name\" is not ?)", sql);
            Assert.Equal(new object[] { null }, args);
        }

        [Fact]
        public void MemberInitCompilesToTheAssignedValues()
        {
            var (sql, args) = Compile<System.Func<Row, Row>>(r => new Row { Name = "B", Age = r.Age });

            Assert.Equal("?, \"age\"", sql);
            Assert.Equal(new object[] { "B" }, args);
        }

        [Fact]
        public void OrderingComparisonWithNullIsRefused()
        {
            int? missing = null;
            Assert.Throws<ExpressionCompilerException>(() => Compile<System.Func<Row, bool>>(r => r.Age > missing));
        }

        [Fact]
        public void CapturedListElementIsComparedAsTheElement()
        {
            global::Assembly_Module_Retail.LoadAssemblies(new Wrapper());
            var path = Path.Combine(Path.GetTempPath(), $"alvitia-compiler-{System.Guid.NewGuid():N}.db");
            var service = new SQLiteService_Generic();
            using (var connection = service.Connect(null, path))
            {
                SchemaUpdater.UpdateTables(connection);
                connection.Execute("INSERT INTO request_issue (guid) VALUES (?), (?)", "a", "b");
                var guids = new List<string> { "b" };

                Assert.Equal("b", new DatabaseQuery<RequestIssueModel>(null, connection).Where(r => r.guid == guids[0]).ExecuteQuery().Single().guid);
            }
            Assert.True(service.DeleteDatabase(path));
        }
    }
}
