namespace ALVITIA.Forms
{
    /// <summary>
    /// A control whose own fields hold controls that get permissions too: the page's permission
    /// search goes on into it.
    /// </summary>
    public interface IPermissionsEnable
    {
    }
}
