namespace ALVITIA.Standard
{
    /// <summary>
    /// Who the app acts as: nobody, a logged-in user, or the system itself (background work).
    /// </summary>
    public enum AuthenticationToken
    {
        NONE,
        USER,
        SYSTEM,
    }
}
