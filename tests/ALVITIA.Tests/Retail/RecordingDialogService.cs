using System.Collections.Generic;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The app's dialogs, with the messages its message boxes would show kept for the test.
    /// </summary>
    internal sealed class RecordingDialogService : StandardDialogService
    {
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Registers a new one as the wrapper's dialog service, before the app's own.
        /// </summary>
        public static RecordingDialogService AddTo(Wrapper wrapper)
        {
            var dialogs = new RecordingDialogService();
            wrapper.Services.Add<RecordingDialogService, ALVITIA.Standard.Services.BaseDialogService>(int.MaxValue, () => dialogs);
            return dialogs;
        }

        public override void OpenMessageBox(MessageBoxParameters p) => Messages.Add(p.Message);
    }
}
