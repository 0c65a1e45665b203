namespace ALVITIA.Retail
{
    /// <summary>
    /// The two lists of the to-do pages: open and done items.
    /// </summary>
    public enum TodoListType
    {
        OPEN,
        DONE,
    }
}
