/*
 * Measures durations and counts for rendering and input. Each RateCounter hands out an entry at
 * BeginTick. Its EndTick stamps the end time, queues the entry, and drops entries whose end lies
 * more than 1,000,000 time units before this one. It then records this entry's duration and the
 * number of entries left as the rate. SkiaStats holds three counters and formats them as one line
 * or as three lines.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ALVITIA.Skia
{
    public sealed class SkiaStats
    {
        public readonly RateCounter RenderingSkia = new RateCounter("Skia");
        public readonly RateCounter RenderingBuffer = new RateCounter("OpenGL");
        public readonly RateCounter InputHandling = new RateCounter("Input");

        public override string ToString()
        {
            return $"{RenderingSkia} | {RenderingBuffer} | {InputHandling}";
        }

        public string[] GetAsLines()
        {
            return new[]
            {
                RenderingSkia.ToString(),
                RenderingBuffer.ToString(),
                InputHandling.ToString()
            };
        }
    }

    public sealed class RateCounter
    {
        private readonly Stopwatch _stopwatch;
        private readonly string _title;

        private readonly Queue<RateCounterEntry> _queue = new Queue<RateCounterEntry>();
        /// <summary>
        /// Time units are Stopwatch.ElapsedTicks divided by this value.
        /// </summary>
        private readonly long _ticks_per_us = 10L;

        private long _current_interval;
        private long _current_rate;

        public RateCounter(string title)
        {
            _stopwatch = Stopwatch.StartNew();
            _title = title;
        }

        public RateCounterEntry BeginTick()
        {
            return new RateCounterEntry(this, _stopwatch.ElapsedTicks / _ticks_per_us);
        }

        public void EndTick(RateCounterEntry entry)
        {
            var time_end = _stopwatch.ElapsedTicks / _ticks_per_us;
            entry.TimeEnd = time_end;
            _queue.Enqueue(entry);

            // Example: an end at 5,000,000 drops queued entries that ended before 4,000,000, and
            // the remaining count is reported as the rate.
            var to = time_end - 1000000;
            while (_queue.Count != 0 && _queue.Peek().TimeEnd < to)
            {
                _queue.Dequeue();
            }

            _current_interval = entry.TimeEnd - entry.TimeBegin;
            _current_rate = _queue.Count;
        }

        public override string ToString()
        {
            // With the custom format "######", a value of 0 prints as blank padding rather than a
            // digit.
            return $"{_title,-7}: {_current_interval,5:######} ms, {_current_rate,5:######} /s";
        }
    }

    public sealed class RateCounterEntry
    {
        public long TimeBegin;
        public long TimeEnd;
        private readonly RateCounter _counter;

        public RateCounterEntry(RateCounter counter, long time_begin)
        {
            _counter = counter;
            TimeBegin = time_begin;
        }

        /// <summary>
        /// Finishes the entry on the counter that created it. Every call queues the entry again.
        /// </summary>
        public void EndTick()
        {
            _counter.EndTick(this);
        }
    }
}
