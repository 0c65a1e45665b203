namespace ALVITIA.Standard
{
    /// <summary>
    /// How reading a file ended.
    /// </summary>
    public enum LoadFileResult
    {
        FILE_READ_SUCCESS,
        FILE_DOES_NOT_EXIST,
        FILE_IS_EMPTY,
        FILE_READ_FAILURE,
    }
}
