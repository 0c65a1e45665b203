using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Expressions
{
    /// <summary>
    /// The expression language through the interpreter, set up the way ExpressionShell sets up its
    /// context: one wrapper with the expression services, DEBUG 1, log lines to a handler.
    /// </summary>
    public class ExpressionShellTests
    {
        private readonly List<string> _log = new List<string>();
        private readonly ExpressionShell.ShellExpressionContext _context;

        public ExpressionShellTests()
        {
            Platform.AutoDetect();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<LengthExpressionService>();
            wrapper.Services.AddFromAssembly<ALVITIA.Crypto.StandardCryptographyService>();
            _context = new ExpressionShell.ShellExpressionContext(wrapper, new ExpressionShell.ShellWindowContext(wrapper), (ServerIdentifier)1, new ExpressionSource());
            _context.SetVariable("DEBUG", 1, VariableScope.DEFAULT);
            _context.DirectLoggingEnabled = false;
            _context.AddLogHandler((type, level, message) => { if (_context.Debug >= level) _log.Add($"[{type}] {message()}"); });
            _context.PushTarget(ExpressionTargetLanguage.EVALUATION);
        }

        private async Task<string> _evalAsync(string code)
        {
            var ret = await ExpressionInterpreter.EvaluateCodeAsync(_context, code);
            return ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT);
        }

        [Fact]
        public async Task ArithmeticAndComparison()
        {
            Assert.Equal("7", await _evalAsync("1 + 2 * 3"));
            Assert.Equal("\"2.5\"", await _evalAsync("10 / 4"));
            Assert.Equal("1", await _evalAsync("7 % 3"));
            Assert.Equal("\"true\"", await _evalAsync("2 < 3 && \"a\" == \"a\""));
            Assert.Equal("\"false\"", await _evalAsync("2 >= 3"));
        }

        [Fact]
        public async Task VariablesConditionsLoopsLambdasAndFunctions()
        {
            Assert.Equal("10", await _evalAsync("$x = 5; $x * 2"));
            Assert.Equal("\"small\"", await _evalAsync("IF($x > 9, \"big\", \"small\")"));
            Assert.Equal("6", await _evalAsync("SETVAR(\"s\", 0, \"GLOBAL\"); FOREACH(ARRAYNEW(1, 2, 3), \"k\", \"v\", SETVAR(\"s\", $s + $v)); $s"));
            Assert.Equal("5", await _evalAsync("SETVAR(\"f\", LAMBDA(\"a\", $a + 1)); CALLLAMBDA($f, 4)"));
            Assert.Equal("42", await _evalAsync("SETFUNCTION(\"twice\", \"n\", $n * 2); twice(21)"));
        }

        [Fact]
        public async Task Strings()
        {
            Assert.Equal("\"ab\"", await _evalAsync("CONCAT(\"a\", \"b\")"));
            Assert.Equal("[ 0 => \"a\", 1 => \"b\", 2 => \"c\" ]", await _evalAsync("SPLIT(\",\", \"a,b,c\")"));
            Assert.Equal("\"hello there\"", await _evalAsync("REPLACE(\"hello world\", \"world\", \"there\")"));
            Assert.Equal("\"true\"", await _evalAsync("REGEXMATCH(\"abc123\", \"[0-9]+\")"));
            Assert.Equal("\"bcd\"", await _evalAsync("SUBSTRING(\"abcdef\", 1, 3)"));
            Assert.Equal("\"ABC\"", await _evalAsync("STRUPPER(\"abc\")"));
        }

        [Fact]
        public async Task ArraysDictionariesAndLinq()
        {
            Assert.Equal("[ \"a\" => 1, \"b\" => 2 ]", await _evalAsync("DICTNEW(\"a\", 1, \"b\", 2)"));
            Assert.Equal("[ 0 => 10, 1 => 20, 2 => 30 ]", await _evalAsync("SELECT(ARRAYNEW(1, 2, 3), LAMBDA(\"p\", $p.value * 10))"));
            Assert.Equal("[ 2 => 3, 3 => 4 ]", await _evalAsync("WHERE(ARRAYNEW(1, 2, 3, 4), LAMBDA(\"p\", $p.value > 2))"));
            Assert.Equal("3", await _evalAsync("COUNT(ARRAYNEW(1, 2, 3))"));
        }

        [Fact]
        public async Task Math()
        {
            Assert.Equal("9", await _evalAsync("MAX(3, 9, 2)"));
            Assert.Equal("2", await _evalAsync("MIN(3, 9, 2)"));
            Assert.Equal("3", await _evalAsync("SQRT(9)"));
        }

        [Fact]
        public async Task TimeFormatsAndParses()
        {
            Assert.Equal("\"02.01.1970 00:00\"", await _evalAsync("TIMEFORMAT(86400, \"dd.MM.yyyy HH:mm\")"));
            Assert.Equal("86400", await _evalAsync("TIMEPARSE(\"1970-01-02 00:00:00\")"));
        }

        [Fact]
        public async Task Files()
        {
            var dir = Path.Combine(Path.GetTempPath(), "expr-tests-" + System.Guid.NewGuid().ToString("N"));
            var file = Path.Combine(dir, "a.txt").Replace("\\", "/");
            await _evalAsync($"DIRECTORYCREATE(\"{dir}\")");
            await _evalAsync($"FILEWRITETEXT(\"{file}\", \"one\")");
            Assert.Equal("[ 0 => \"one\" ]", await _evalAsync($"FILEREADLINES(\"{file}\")"));
            Assert.Contains("a.txt", await _evalAsync($"LISTFILES(\"{dir}\")"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task HashesAndEncryption()
        {
            Assert.Equal("\"ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad\"", await _evalAsync("SHA256(\"abc\")"));
            Assert.Equal("\"secret\"", await _evalAsync("DECRYPT(ENCRYPT(\"secret\", \"pw\"), \"pw\")"));
            // another key does not give the text back (mostly null; a random IV can pass the padding check)
            Assert.NotEqual("\"secret\"", await _evalAsync("DECRYPT(ENCRYPT(\"secret\", \"pw\"), \"other\")"));
        }

        [Fact]
        public async Task MarkdownToHtml()
        {
            Assert.Contains("<strong>bold</strong>", await _evalAsync("MARKDOWNTOHTML(\"**bold**\")"));
        }

        [Fact]
        public async Task NativeReflection()
        {
            Assert.Equal("\"String\"", await _evalAsync("NATIVETYPENAME(NATIVEFINDTYPE(\"System.String\"))"));
            Assert.Equal("\"ABC\"", await _evalAsync("NATIVECALLMETHOD(NATIVETYPE(\"abc\"), \"abc\", \"ToUpper\", ARRAYNEW())"));
        }

        [Fact]
        public async Task AwaitGivesTheResultOfTheTaskANativeCallReturns()
        {
            Assert.Equal("\"abc\"", await _evalAsync("$r = NATIVENEW(NATIVEFINDTYPE(\"System.IO.StringReader\"), ARRAYNEW(\"abc\")); AWAIT(NATIVECALLMETHOD(NATIVETYPE($r), $r, \"ReadToEndAsync\", ARRAYNEW()))"));
        }

        [Fact]
        public async Task CompilerWritesSql()
        {
            var expression = _context.Parse("IF($a > 1 && $b == \"x\", 1, 0)");
            _context.PushTarget(ExpressionTargetLanguage.SQL);
            var sql = await ExpressionCompiler.CompileExpressionSqlAsync(_context, expression, 0);
            Assert.Equal("(CASE WHEN ((a > \"1\") AND (b = \"x\")) THEN \"1\" ELSE \"0\" END)", ExpressionHelper.ToString(sql).Trim().TrimStart('(').TrimEnd(')').Trim());
        }

        [Fact]
        public async Task PseudoTargetRendersTheCode()
        {
            // ExpressionViewPage pushes the Pseudo target and shows what ProcessExpressionAsync gives.
            var expression = _context.Parse("IF($a > 1, \"big\", \"small\")");
            _context.PushTarget(ExpressionTargetLanguage.Pseudo);
            var code = ExpressionHelper.ToString(await ExpressionHelper.ProcessExpressionAsync(_context, expression, 0));
            _context.PopTarget();
            Assert.Contains("small", code);
        }

        [Fact]
        public async Task TokensOfComparisonsEscapesAndTrailingComments()
        {
            Assert.Equal("\"true\"", await _evalAsync("$a = 3; $b = 4; $a<5 && $a<=$b"));
            Assert.Equal("3", await _evalAsync("LENGTH(\"a\\\\b\")"));
            await _evalAsync("$c = 1 + 2 // three");
            Assert.Equal("3", await _evalAsync("$c"));
        }

        [Fact]
        public async Task ArrowCallsAMethodOnItsObject()
        {
            Assert.Equal("\"ABC\"", await _evalAsync("$s = \"abc\"; $s->STRUPPER()"));
        }

        [Fact]
        public async Task RangeIncludesItsUpperBound()
        {
            Assert.Equal("[ 0 => 2, 1 => 3, 2 => 4, 3 => 5 ]", await _evalAsync("RANGE(2, 5)"));
            Assert.Equal("[ 0 => 5 ]", await _evalAsync("RANGE(5, 5)"));
        }

        [Fact]
        public async Task MarkdownKeepsTheCaseOfTheText()
        {
            var html = await _evalAsync("MARKDOWNTOHTML(\"[Link](https://Example.org/A)\")");
            Assert.Contains("https://Example.org/A", html);
            Assert.Contains(">Link</a>", html);
        }

        [Fact]
        public async Task NativeCallTriesTheNextOverloadOnWrongArgumentTypes()
        {
            Assert.Equal("2", await _evalAsync("NATIVECALLMETHOD(NATIVETYPE(\"abc\"), \"abc\", \"IndexOf\", ARRAYNEW(\"c\"))"));
        }

        [Fact]
        public async Task FindTypeReadsNestedGenericArguments()
        {
            Assert.StartsWith("\"class system::collections::generic::dictionary<system::collections::generic::list<string>,int>",
                await _evalAsync("FINDTYPE(\"System.Collections.Generic.Dictionary<System.Collections.Generic.List<System.String>,System.Int32>\")"));
        }

        // the SQL of code, put into query at {0} (a SELECT of it by default) and run on an in-memory database
        private async Task<object> _sqlValueAsync(string code, string query = "SELECT {0}")
        {
            _context.PushTarget(ExpressionTargetLanguage.SQL);
            var sql = ExpressionHelper.ToString(await ExpressionCompiler.CompileExpressionSqlAsync(_context, _context.Parse(code), 0));
            _context.PopTarget();
            using var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=:memory:");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = string.Format(query, sql);
            return command.ExecuteScalar();
        }

        [Fact]
        public async Task SqlOfHasVariableAndTimeParse()
        {
            await _evalAsync("$known = 0");
            Assert.Equal(1L, await _sqlValueAsync("HASVARIABLE(\"known\")"));
            Assert.Equal(0L, await _sqlValueAsync("HASVARIABLE(\"unknown\")"));
            _context.SetVariable("day", "02.01.1970", VariableScope.GLOBAL);
            Assert.Equal("1970-01-02 00:00:00", await _sqlValueAsync("TIMEPARSE($day)"));
            Assert.Equal("1970-01-02 10:30:00", await _sqlValueAsync("TIMEPARSE(\"1970-01-02 10:30:00\")"));
            Assert.Equal("1970-01-02 00:00:00", await _sqlValueAsync("TIMEPARSE(86400)"));
        }

        [Fact]
        public async Task SqlOfAComparisonWithNullTestsTheOtherSide()
        {
            // a filter as GETBY compiles it ($q its row), on a table of a named and an unnamed row
            Task<object> count(string code) => _sqlValueAsync(code, "CREATE TABLE shop (name TEXT); INSERT INTO shop VALUES ('Corner shop'), (NULL); SELECT COUNT(*) FROM shop WHERE {0}");
            Assert.Equal(1L, await count("$q.name == null"));
            Assert.Equal(1L, await count("null == $q.name"));
            Assert.Equal(1L, await count("$q.name != null"));
        }

        [Fact]
        public async Task AFailedSqlCompileLeavesTheContextEvaluatingAsBefore()
        {
            // SUBSTRING has no SQL of its own and is evaluated, where a start past the text throws
            _context.PushTarget(ExpressionTargetLanguage.SQL);
            try
            {
                await Assert.ThrowsAsync<System.ArgumentOutOfRangeException>(() => ExpressionCompiler.CompileExpressionSqlAsync(_context, _context.Parse("$q.name == SUBSTRING(\"abc\", 5, 1)"), 0));
            }
            finally
            {
                _context.PopTarget();
            }
            Assert.Equal("3", await _evalAsync("1 + 2"));
        }

        [Fact]
        public async Task AFilterThatThrowsWhileItIsCompiledLeavesTheNextLineEvaluated()
        {
            // SQL(...) makes a filter as GETBY takes it; SUBSTRING throws on a start past its text
            foreach (var filter in new[] { "$q.name == SUBSTRING(\"abc\", 5, 1)", "HASVARIABLE(SUBSTRING(\"abc\", 5, 1))", "$q.name == GETFIELD($r, SUBSTRING(\"abc\", 5, 1))", "$q.name == GETVARIABLE(SUBSTRING(\"abc\", 5, 1))" })
            {
                await Assert.ThrowsAsync<System.ArgumentOutOfRangeException>(() => _evalAsync($"CALLLAMBDA(SQL(\"q\", {filter}), null)"));
                Assert.Equal("3", await _evalAsync("1 + 2"));
            }
        }

        [Fact]
        public void ShellRunsAScriptFileOnceAndPrintsOnlyItsResult()
        {
            var bin = new DirectoryInfo(System.AppContext.BaseDirectory.TrimEnd('/', '\\'));
            var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "ExpressionShell", "bin", bin.Parent.Name, bin.Name, "dk-expression.dll");
            var script = Path.Combine(Path.GetTempPath(), "expr-script-" + System.Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(script, "1 + 1");
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            foreach (var a in new[] { dll, "--script", script }) start.ArgumentList.Add(a);
            using var process = System.Diagnostics.Process.Start(start);
            process.StandardInput.Close();
            _ = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(script);
            Assert.Equal("2", output.Trim());
        }

        [Fact]
        public async Task SyntaxErrorThrows()
        {
            await Assert.ThrowsAsync<ExpressionException>(() => _evalAsync("1 + (2"));
        }

        [Fact]
        public async Task UnknownOperatorLogsAndGivesNull()
        {
            Assert.Equal("null", await _evalAsync("NOSUCHOPERATOR(1)"));
            Assert.Contains(_log, l => l.Contains("Unknown function or method: nosuchoperator"));
        }

        [Fact]
        public async Task WrongArgumentCountLogsAndGivesNull()
        {
            Assert.Equal("null", await _evalAsync("LAMBDA(1, 2, 3, 4)"));
            Assert.Contains(_log, l => l.Contains("Lambda operator has 4 parameters"));
        }
    }
}
