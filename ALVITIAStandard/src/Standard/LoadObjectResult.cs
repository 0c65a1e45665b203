namespace ALVITIA.Standard
{
    /// <summary>
    /// How loading an object from a file ended: the file results, then the deserialization.
    /// </summary>
    public enum LoadObjectResult
    {
        UNKNOWN_ERROR,
        OBJ_SUCCESS,
        OBJ_DESERIALIZATION_FAILED_FILE_CORRUPTED,
        FILE_DOES_NOT_EXIST,
        FILE_IS_EMPTY,
        FILE_READ_FAILURE,
    }
}
