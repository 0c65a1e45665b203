namespace ALVITIA.Forms
{
    /// <summary>
    /// A list row view that cannot be pressed: its row gets no pressed or hover colour.
    /// </summary>
    public interface IIntangibleControl
    {
    }
}
