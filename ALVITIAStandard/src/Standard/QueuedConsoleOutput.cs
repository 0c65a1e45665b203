using System.Collections.Concurrent;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Console output that does not hold up the caller: texts are queued and one background thread
    /// writes them to the console in the order they came.
    /// </summary>
    public static class QueuedConsoleOutput
    {
        private static readonly BlockingCollection<string> _queue = new BlockingCollection<string>();
        private static readonly Lazy<Thread> _writer = new Lazy<Thread>(() =>
        {
            var thread = new Thread(() =>
            {
                foreach (var text in _queue.GetConsumingEnumerable())
                {
                    Console.Write(text);
                }
            })
            {
                IsBackground = true,
                Name = nameof(QueuedConsoleOutput),
            };
            thread.Start();
            return thread;
        });

        public static void Enqueue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            _queue.Add(text);
            _ = _writer.Value;
        }
    }
}
