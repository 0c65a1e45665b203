namespace ALVITIA.Retail
{
    /// <summary>
    /// Which visibility table the visibility debug pages show.
    /// </summary>
    public enum VisibilityDebugType
    {
        Shop,
        User,
        OperationGroup,
        FmsSurvey,
    }
}
