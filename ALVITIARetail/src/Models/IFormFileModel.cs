namespace ALVITIA.Models
{
    /// <summary>
    /// A file attached to a field of a form entity.
    /// </summary>
    public interface IFormFileModel : IFileModel
    {
    }
}
