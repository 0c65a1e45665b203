namespace ALVITIA.Standard
{
    /// <summary>
    /// Gives a server's URL for a request path ("app/api/view-file"), so that a server may send
    /// some requests to another host; null where there is none.
    /// </summary>
    public delegate string UrlFunc(string hint);
}
