using System;
using System.IO;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Lets the user pick a file to read; HandleResult gets the opened file, or null when nothing
    /// was picked. The receiver owns the stream.
    /// </summary>
    public class ReadFileDialogParameters : DialogParameters
    {
        public ReadFileDialogParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public Action<Stream> HandleResult { get; set; }
    }
}
