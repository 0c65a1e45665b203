namespace ALVITIA.Framework.Results
{
    /// <summary>
    /// The outcome of an operation that collects its error messages instead of throwing: it is
    /// successful (casts to true) while no error was added. Its own namespace keeps the name
    /// apart from the SQLite and barcode results; callers name it with a using alias.
    /// </summary>
    public class Result
    {
        private readonly List<string> _errors = new List<string>();

        public static Result Create() => new Result();

        public bool IsSuccessful => _errors.Count == 0;

        public void AddErrorMessage(string message)
        {
            _errors.Add(message ?? string.Empty);
        }

        public void AddException(Exception exception)
        {
            AddErrorMessage(exception?.ToString());
        }

        public string GetErrorMessage() => string.Join("\n", _errors);

        public static explicit operator bool(Result result) => result != null && result.IsSuccessful;

        public override string ToString() => IsSuccessful ? "[Result: success]" : $"[Result: failed: {GetErrorMessage()}]";
    }
}

namespace ALVITIA.Framework
{
    /// <summary>
    /// A <see cref="Results.Result"/> that also carries the operation's value.
    /// </summary>
    public sealed class Result<T> : Results.Result
    {
        public T Value { get; set; }

        public static new Result<T> Create() => new Result<T>();

        public override string ToString() => $"{base.ToString()} {Value}";
    }
}
