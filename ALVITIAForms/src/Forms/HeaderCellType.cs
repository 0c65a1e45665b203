namespace ALVITIA.Forms
{
    /// <summary>
    /// The look of a list header row; each header layout maps the types it knows to its colours
    /// and shows the others like its default.
    /// </summary>
    public enum HeaderCellType
    {
        FIRST_LEVEL,
        SECOND_LEVEL,
        DK,
        ADMIN,
        TEST,
        Header,
        Dark,
        Wide,
        Police,
        Error,
        Unknown,
    }
}
