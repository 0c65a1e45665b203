using System.Text;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Reads a line from the console with editing (arrows, Home/End, Backspace/Delete), history
    /// (Up/Down) and Tab completion through AutoCompleteEvent. When input is redirected it reads
    /// plain lines. Edit returns null at the end of input (Ctrl-D on an empty line).
    /// </summary>
    public sealed class LineEditor
    {
        public sealed class Completion
        {
            public string Prefix { get; }
            public string[] Result { get; }

            /// <summary>
            /// Result holds the text to insert after the cursor for each candidate.
            /// </summary>
            public Completion(string prefix, string[] result)
            {
                Prefix = prefix;
                Result = result ?? Array.Empty<string>();
            }
        }

        public delegate Completion AutoCompleteHandler(string text, int pos);

        public event AutoCompleteHandler AutoCompleteEvent;

        private readonly int _history_size;
        private readonly List<string> _history = new List<string>();

        /// <summary>
        /// The name is the program's; history_size bounds the lines kept for Up/Down.
        /// </summary>
        public LineEditor(string name, int history_size)
        {
            _history_size = Math.Max(1, history_size);
        }

        public string Edit(string prompt, string initial)
        {
            Console.Write(prompt);
            if (Console.IsInputRedirected)
            {
                return Console.ReadLine();
            }

            var text = new StringBuilder(initial ?? string.Empty);
            int pos = text.Length;
            int history_index = _history.Count;
            Console.Write(text.ToString());
            while (true)
            {
                var key = Console.ReadKey(true);
                switch (key.Key)
                {
                    case ConsoleKey.Enter:
                        Console.WriteLine();
                        var result = text.ToString();
                        _addHistory(result);
                        return result;
                    case ConsoleKey.Backspace:
                        if (pos > 0) { text.Remove(--pos, 1); }
                        break;
                    case ConsoleKey.Delete:
                        if (pos < text.Length) { text.Remove(pos, 1); }
                        break;
                    case ConsoleKey.LeftArrow: pos = Math.Max(0, pos - 1); break;
                    case ConsoleKey.RightArrow: pos = Math.Min(text.Length, pos + 1); break;
                    case ConsoleKey.Home: pos = 0; break;
                    case ConsoleKey.End: pos = text.Length; break;
                    case ConsoleKey.UpArrow:
                    case ConsoleKey.DownArrow:
                        history_index = Math.Clamp(history_index + (key.Key == ConsoleKey.UpArrow ? -1 : 1), 0, _history.Count);
                        text.Clear().Append(history_index < _history.Count ? _history[history_index] : string.Empty);
                        pos = text.Length;
                        break;
                    case ConsoleKey.Tab:
                        pos = _complete(prompt, text, pos);
                        break;
                    default:
                        if (key.Key == ConsoleKey.D && key.Modifiers.HasFlag(ConsoleModifiers.Control))
                        {
                            if (text.Length == 0) { Console.WriteLine(); return null; }
                            break;
                        }
                        if (!char.IsControl(key.KeyChar)) { text.Insert(pos++, key.KeyChar); }
                        break;
                }
                _render(prompt, text.ToString(), pos);
            }
        }

        private int _complete(string prompt, StringBuilder text, int pos)
        {
            var completion = AutoCompleteEvent?.Invoke(text.ToString(), pos);
            var results = completion?.Result ?? Array.Empty<string>();
            if (results.Length == 0)
            {
                return pos;
            }
            // The longest text all candidates share is inserted; more than one candidate are listed.
            var common = results.Aggregate((a, b) => new string(a.TakeWhile((c, i) => i < b.Length && b[i] == c).ToArray()));
            if (results.Length > 1)
            {
                Console.WriteLine();
                Console.WriteLine(string.Join("  ", results.Select(r => (completion.Prefix ?? string.Empty) + r)));
            }
            text.Insert(pos, common);
            return pos + common.Length;
        }

        private static void _render(string prompt, string text, int pos)
        {
            Console.Write("\r" + prompt + text + " \b");
            Console.Write("\r" + prompt + text.Substring(0, pos));
        }

        private void _addHistory(string line)
        {
            if (string.IsNullOrEmpty(line) || (_history.Count > 0 && _history[^1] == line))
            {
                return;
            }
            _history.Add(line);
            if (_history.Count > _history_size)
            {
                _history.RemoveAt(0);
            }
        }
    }
}
