/*
 * Keeps decoded images in a static concurrent dictionary keyed by file path, with a use count per
 * image. Callers Store an entry, find it with TryGet, and balance Increment and Decrement. When
 * the count drops to zero or below, the entry leaves the cache and its image is disposed, after
 * which GetDrawImage returns false.
 */
using System.Collections.Concurrent;

namespace ALVITIA.Skia
{
    public sealed class SkiaImageMemory
    {
        private static ConcurrentDictionary<string, SkiaImageMemory> _data = new ConcurrentDictionary<string, SkiaImageMemory>();

        private readonly string _filepath;
        private DrawImage _image;
        private int _uses;

        public SkiaImageMemory(string filepath, DrawImage image)
        {
            _filepath = filepath;
            _image = image;
        }

        public void Increment()
        {
            _uses++;
        }

        public void Decrement()
        {
            _uses--;
            // A new entry starts at zero uses, so a Decrement before any Increment removes and
            // disposes it at once.
            if (_uses <= 0)
            {
                _data.TryRemove(_filepath, out var _);
                _delete();
            }
        }

        private void _delete()
        {
            _image?.Dispose();
            _image = null;
        }

        public static bool TryGet(string filepath, out SkiaImageMemory memory)
        {
            return _data.TryGetValue(filepath, out memory);
        }

        public static void Store(SkiaImageMemory result)
        {
            // TryAdd keeps an existing entry, so a second entry stored under the same path is not
            // cached.
            _data.TryAdd(result._filepath, result);
        }

        internal bool GetDrawImage(out DrawImage image)
        {
            image = _image;
            return image != null;
        }
    }
}
