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
    }
}
