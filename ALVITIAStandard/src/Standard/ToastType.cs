namespace ALVITIA.Standard
{
    /// <summary>
    /// The kind of a short notice (<see cref="ToastDialogParameters"/>).
    /// </summary>
    public enum ToastType
    {
        Info,
    }
}
