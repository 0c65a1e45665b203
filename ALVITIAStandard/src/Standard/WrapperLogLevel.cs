namespace ALVITIA.Standard
{
    public enum WrapperLogLevel
    {
        Debug,
        Information,
        Warning,
        Error,
    }
}
