namespace ALVITIA.Forms
{
    /// <summary>
    /// Named kinds of item buttons; the name is the button's type text (ItemLayoutBuilder.AddButton).
    /// </summary>
    public enum ItemButtonType
    {
    }
}
