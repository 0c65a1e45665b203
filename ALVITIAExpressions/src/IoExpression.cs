/*
 * Gives expressions access to the local file system. Each expression evaluates its first
 * parameter, converts it to text (or, for path combining, to a dictionary of segments) and passes
 * it to one System.IO call. That call sits in a try block, so any exception is logged as an error
 * through the context and the expression returns its default instead: false for the existence
 * checks and null for the rest. Listings and file bytes are wrapped in an ExpressionDictionary,
 * and each expression writes a debug log line with its input and result.
 */
namespace ALVITIA.Expressions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// * Hard drive interface.
    /// </summary>
    public sealed class IsFileExpression : BaseExpression
    {
        public IsFileExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        /// <summary>
        /// Returns true only when the path names an existing file. File.Exists reports false rather
        /// than throwing for a directory, an empty path or a path it cannot access.
        /// </summary>
        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            // The parameter is evaluated before the try block, so an error raised while evaluating
            // it is not caught here and reaches the caller.
            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            // Starts as false so that a caught exception still yields a boolean result.
            bool ret = false;

            try
            {
                ret = File.Exists(path);
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while checking for file existence: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"file exists: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class IsDirectoryExpression : BaseExpression
    {
        public IsDirectoryExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        /// <summary>
        /// Same shape as the file check, but Directory.Exists is true only for an existing
        /// directory, so a file path yields false.
        /// </summary>
        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            bool ret = false;

            try
            {
                ret = Directory.Exists(path);
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while checking for directory existence: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"directory exists: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class ListFilesExpression : BaseExpression
    {
        public ListFilesExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            ExpressionDictionary? ret = null;

            try
            {
                // Directory.GetFiles lists only the files directly inside the directory, as paths
                // built from the given path, and MergeValues adds them to a fresh dictionary. A
                // missing directory or denied access throws, is logged and leaves the result null.
                ret = new ExpressionDictionary().MergeValues(Directory.GetFiles(path));
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while listing files in directory: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"list files in directory: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            // Callers get null rather than an empty dictionary when the listing failed, so a
            // failure and an empty directory can be told apart.
            return ret;
        }
    }

    public sealed class ListFilesRecursiveExpression : BaseExpression
    {
        public ListFilesRecursiveExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            ExpressionDictionary? ret = null;

            try
            {
                // The "*" pattern with AllDirectories takes every file in the whole subtree. One
                // unreadable subdirectory makes the whole call throw, so the result is then null
                // rather than a partial list.
                ret = new ExpressionDictionary().MergeValues(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while listing files recursively in directory: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"list files recursively in directory: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class ListDirectoriesExpression : BaseExpression
    {
        public ListDirectoriesExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            ExpressionDictionary? ret = null;

            try
            {
                // Lists only the immediate subdirectories, not files and not deeper levels.
                ret = new ExpressionDictionary().MergeValues(Directory.GetDirectories(path));
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while listing subdirectories in directory: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"list subdirectories in directory: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class PathGetFileNameExpression : BaseExpression
    {
        public PathGetFileNameExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            string? ret = null;

            try
            {
                // Path.GetFileName returns the part after the last directory separator, so
                // "a/b/c.txt" gives "c.txt". It returns an empty string when the path ends in a
                // separator.
                ret = Path.GetFileName(path);
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while getting file name from path: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"get file name from path: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class PathGetDirectoryNameExpression : BaseExpression
    {
        public PathGetDirectoryNameExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            string? ret = null;

            try
            {
                // Path.GetDirectoryName drops the last segment, so "a/b/c.txt" gives "a/b" with
                // the platform's separator. It returns null for a root path, so null here does not
                // always mean an error.
                ret = Path.GetDirectoryName(path);
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while getting directory name from path: {path}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"get directory name from path: '{path}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class PathCombineExpression : BaseExpression
    {
        public PathCombineExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? parameters_object = await interpreter.evaluate_param_async(0);
            // The first parameter must be a collection of segments; it is turned into a dictionary
            // whose values are combined in their enumeration order.
            ExpressionDictionary parameters = ExpressionHelper.ToDictionary(parameters_object);
            string? ret = null;

            try
            {
                // Segments are folded left. With "a", "b", "c", the first becomes the result as
                // is, then Combine gives "a/b" and then "a/b/c" on a platform using '/'. A rooted
                // later segment replaces everything before it, and an empty dictionary leaves the
                // result null.
                foreach (string path_segment in parameters.Values.Select(v => ExpressionHelper.ToString(v)))
                {
                    if (ret is null)
                    {
                        // A single segment is returned unchanged, without any call to
                        // Path.Combine.
                        ret = path_segment;
                    }
                    else
                    {
                        ret = Path.Combine(ret, path_segment);
                    }
                }
            }
            catch (Exception exception)
            {
                // If a segment makes Path.Combine throw, the result keeps the segments joined
                // before it and is returned as is.
                context.AddLog(LogLevel.ERROR, 0u, $"Error while combining paths: {ExpressionHelper.FormatForDebugOutput(parameters)}: {exception}");
            }

            context.AddLog(LogLevel.DEBUG, 0u, () => $"combined paths: '{ExpressionHelper.FormatForDebugOutput(parameters)}' => {ExpressionHelper.FormatForDebugOutput(ret)}");
            return ret;
        }
    }

    public sealed class FileReadTextExpression : BaseExpression
    {
        public FileReadTextExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            string? ret = null;

            try
            {
                // File.ReadAllText reads the whole file into one string. It picks the encoding
                // from a byte order mark and otherwise decodes as UTF-8.
                ret = File.ReadAllText(path);
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while reading file {path}: {exception}");
            }

            // A length of -1 in the log marks a read that failed and left the result null.
            context.AddLog(LogLevel.DEBUG, 0u, () => $"file read: '{path}' => length of string = {ret?.Length ?? -1}");
            return ret;
        }
    }

    public sealed class FileReadBytesExpression : BaseExpression
    {
        public FileReadBytesExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            #pragma warning disable CA1806
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            object? path_object = await interpreter.evaluate_param_async(0);
            string path = ExpressionHelper.ToString(path_object);
            ExpressionDictionary? ret = null;

            try
            {
                // The byte array is handed to MergeValues on a fresh dictionary, in the same way
                // the listings hand over their string arrays.
                ret = new ExpressionDictionary().MergeValues(File.ReadAllBytes(path));
            }
            catch (Exception exception)
            {
                context.AddLog(LogLevel.ERROR, 0u, $"Error while reading file {path}: {exception}");
            }

            // Here too, -1 marks a failed read; otherwise the value logged is the dictionary's
            // Length.
            context.AddLog(LogLevel.DEBUG, 0u, () => $"file read: '{path}' => count of bytes = {ret?.Length ?? -1}");
            return ret;
        }
    }
}
