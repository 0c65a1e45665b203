namespace ALVITIA.Standard
{
    /// <summary>
    /// Something that shows as one choice of a select box.
    /// </summary>
    public interface IOptionConvertible
    {
        ALVITIA.Forms.Option ToOption();
    }
}
