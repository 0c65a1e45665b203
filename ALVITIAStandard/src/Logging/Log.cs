using System.Collections.Concurrent;
using System.Threading;

namespace ALVITIA.Logging
{
    /// <summary>
    /// The app's log. Every entry is written to the console's standard error (while
    /// <see cref="ConsoleOutput"/> is on, its level reaches <see cref="ConsoleLevel"/> and the app's
    /// <see cref="ILogHookService"/>, if it registered one, wants console output) and handed to the
    /// registered log handlers, on a background thread unless
    /// <see cref="LogHandler.DisableBackgroundLogging"/> is in force.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();
        private static Action<LogEntry>[] _handlers = Array.Empty<Action<LogEntry>>();
        private static readonly BlockingCollection<LogEntry> _queue = new BlockingCollection<LogEntry>();
        private static Thread _thread;

        public static bool ConsoleOutput { get; set; } = true;

        /// <summary>
        /// Entries below this level are not written to the console (handlers get all of them).
        /// </summary>
        public static LogLevel ConsoleLevel { get; set; } = LogLevel.Debug;

        /// <summary>
        /// Adds a handler that receives every entry from now on.
        /// </summary>
        public static void AddHandler(Action<LogEntry> handler)
        {
            lock (_lock)
                _handlers = _handlers.Append(handler).ToArray();
        }

        public static void RemoveHandler(Action<LogEntry> handler)
        {
            lock (_lock)
                _handlers = _handlers.Where(h => h != handler).ToArray();
        }

        public static void Write(LogLevel level, string message)
        {
            var entry = new LogEntry(level, message ?? string.Empty, DateTime.Now, Environment.CurrentManagedThreadId);

            // The console log goes to standard error, so a program's standard output carries only
            // its results (the expression shell's script mode).
            var hook = _currentHook();
            if (ConsoleOutput && level >= ConsoleLevel && (hook?.IsConsoleOutputEnabled() ?? true))
            {
                Console.Error.WriteLine(hook?.IsConsoleOutputCompact() == true ? entry.Message : entry.ToString());
            }

            if (_handlers.Length == 0)
                return;

            if (LogHandler.IsBackgroundLoggingEnabled)
            {
                _ensureThread();
                _queue.Add(entry);
            }
            else
            {
                _dispatch(entry);
            }
        }

        private static (global::Wrapper wrapper, ILogHookService hook) _hook;

        /// <summary>
        /// The log hook service of the latest wrapper, if the app registered one.
        /// </summary>
        private static ILogHookService _currentHook()
        {
            var wrapper = global::Wrappers.LatestInstance;
            if (wrapper == null)
                return null;
            var cached = _hook;
            if (cached.wrapper == wrapper && cached.hook != null)
                return cached.hook;
            // Logging must never wait for the service registry (a service being made may log).
            var hook = wrapper.Services.TryGetWithoutWaiting(typeof(ILogHookService), out var service) ? service as ILogHookService : null;
            _hook = (wrapper, hook);
            return hook;
        }

        private static void _dispatch(LogEntry entry)
        {
            foreach (var handler in _handlers)
            {
                try
                {
                    handler(entry);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"Log handler failed: {ex}");
                }
            }
        }

        private static void _ensureThread()
        {
            if (_thread != null)
                return;
            lock (_lock)
            {
                if (_thread != null)
                    return;
                _thread = new Thread(() =>
                {
                    foreach (var entry in _queue.GetConsumingEnumerable())
                        _dispatch(entry);
                })
                {
                    IsBackground = true,
                    Name = "Log",
                };
                _thread.Start();
            }
        }

        private static string _format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        public static void RemoveLater(object message) => Write(LogLevel.RemoveLater, message?.ToString());
        public static void RemoveLater(string format, params object[] args) => Write(LogLevel.RemoveLater, _format(format, args));
        public static void Native(object message) => Write(LogLevel.Native, message?.ToString());
        public static void Native(string format, params object[] args) => Write(LogLevel.Native, _format(format, args));
        public static void Debug(object message) => Write(LogLevel.Debug, message?.ToString());
        public static void Debug(string format, params object[] args) => Write(LogLevel.Debug, _format(format, args));
        public static void Benchmark(object message) => Write(LogLevel.Benchmark, message?.ToString());
        public static void Benchmark(string format, params object[] args) => Write(LogLevel.Benchmark, _format(format, args));
        public static void Recording(object message) => Write(LogLevel.Recording, message?.ToString());
        public static void Recording(string format, params object[] args) => Write(LogLevel.Recording, _format(format, args));
        public static void TestMessage(object message) => Write(LogLevel.TestMessage, message?.ToString());
        public static void TestMessage(string format, params object[] args) => Write(LogLevel.TestMessage, _format(format, args));
        public static void TestInfo(object message) => Write(LogLevel.TestInfo, message?.ToString());
        public static void TestInfo(string format, params object[] args) => Write(LogLevel.TestInfo, _format(format, args));
        public static void TestWarning(object message) => Write(LogLevel.TestWarning, message?.ToString());
        public static void TestWarning(string format, params object[] args) => Write(LogLevel.TestWarning, _format(format, args));
        public static void Information(object message) => Write(LogLevel.Information, message?.ToString());
        public static void Information(string format, params object[] args) => Write(LogLevel.Information, _format(format, args));
        public static void Setup(object message) => Write(LogLevel.Setup, message?.ToString());
        public static void Setup(string format, params object[] args) => Write(LogLevel.Setup, _format(format, args));
        public static void State(object message) => Write(LogLevel.State, message?.ToString());
        public static void State(string format, params object[] args) => Write(LogLevel.State, _format(format, args));
        public static void Important(object message) => Write(LogLevel.Important, message?.ToString());
        public static void Important(string format, params object[] args) => Write(LogLevel.Important, _format(format, args));
        public static void Mail(object message) => Write(LogLevel.Mail, message?.ToString());
        public static void Mail(string format, params object[] args) => Write(LogLevel.Mail, _format(format, args));
        public static void Warning(object message) => Write(LogLevel.Warning, message?.ToString());
        public static void Warning(string format, params object[] args) => Write(LogLevel.Warning, _format(format, args));
        public static void Error(object message) => Write(LogLevel.Error, message?.ToString());
        public static void Error(string format, params object[] args) => Write(LogLevel.Error, _format(format, args));
        public static void ReportToUser(object message) => Write(LogLevel.ReportToUser, message?.ToString());
        public static void ReportToUser(string format, params object[] args) => Write(LogLevel.ReportToUser, _format(format, args));
        public static void Fatal(object message) => Write(LogLevel.Fatal, message?.ToString());
        public static void Fatal(string format, params object[] args) => Write(LogLevel.Fatal, _format(format, args));

        /// <summary>
        /// The message followed by the exception.
        /// </summary>
        public static void Debug(Exception exception, string message) => Write(LogLevel.Debug, $"{message}: {exception}");
        public static void Information(Exception exception, string message) => Write(LogLevel.Information, $"{message}: {exception}");
        public static void Warning(Exception exception, string message) => Write(LogLevel.Warning, $"{message}: {exception}");
        public static void Error(Exception exception, string message) => Write(LogLevel.Error, $"{message}: {exception}");
        public static void Fatal(Exception exception) => Write(LogLevel.Fatal, exception?.ToString());
        public static void Fatal(Exception exception, string message) => Write(LogLevel.Fatal, $"{message}: {exception}");

        /// <summary>
        /// Controls how entries reach the log handlers.
        /// </summary>
        public static class LogHandler
        {
            private static int _disabled;

            public static bool IsBackgroundLoggingEnabled => Volatile.Read(ref _disabled) == 0;

            /// <summary>
            /// Hands entries to the handlers on the logging thread itself until the returned token
            /// is disposed (kept forever when it never is).
            /// </summary>
            public static IDisposable DisableBackgroundLogging()
            {
                Interlocked.Increment(ref _disabled);
                return new Token();
            }

            private sealed class Token : IDisposable
            {
                private int _disposed;

                public void Dispose()
                {
                    if (Interlocked.Exchange(ref _disposed, 1) == 0)
                        Interlocked.Decrement(ref _disabled);
                }
            }
        }
    }
}
