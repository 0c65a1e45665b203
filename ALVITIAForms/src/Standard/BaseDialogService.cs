namespace ALVITIA.Standard.Services
{
    /// <summary>
    /// Opens the dialogs on a platform; the wrapper hands out the one registered (see
    /// <see cref="Dialogs"/>).
    /// </summary>
    public abstract class BaseDialogService : BaseService
    {
        public abstract void OpenActionSheet(ActionSheetParameters p);

        public abstract void OpenButtonDialog(ButtonDialogParameters p);

        public abstract void OpenConfirmDialog(ConfirmDialogParameters p);

        public abstract void OpenMessageBox(MessageBoxParameters p);

        public abstract void OpenToastDialog(ToastDialogParameters p);

        public abstract void OpenSelectDialog(SelectDialogParameters p);

        /// <summary>
        /// A platform with a file chooser overrides this; elsewhere the user is told there is
        /// none and the result is null (nothing picked).
        /// </summary>
        public virtual void OpenReadFileDialog(ReadFileDialogParameters p)
        {
            OpenMessageBox(new MessageBoxParameters(p.WindowHandle) { Title = p.Title, Message = "#no file chooser on this device" });
            p.HandleResult?.Invoke(null);
        }
    }
}
