/*
 * Spreads image load requests round-robin over 25 concurrent stacks, one for each worker loop, and
 * starts the workers on the first push. Each stack is last-in-first-out, so within a stack the
 * newest request loads first.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Skia
{
    public static class SkiaImageMemoryQueue
    {
        private static readonly ConcurrentStack<SkiaImageMemoryRequest>[] _stack = Enumerable.Range(0, 25).Select(i => new ConcurrentStack<SkiaImageMemoryRequest>()).ToArray();
        private static int _index = 0;

        public static void Push(SkiaImageMemoryRequest request)
        {
            // Requests 0 to 24 fill each stack once, and request 25 wraps back to stack 0.
            _stack[_index++ % _stack.Length].Push(request);
            SkiaImageMemoryThread.EnsureStarted();
        }

        public static bool TryPop(int index, out SkiaImageMemoryRequest request)
        {
            return _stack[index].TryPop(out request);
        }

        public static IEnumerable<int> GetRange()
        {
            return Enumerable.Range(0, _stack.Length);
        }
    }
}
