namespace ALVITIA.Models
{
    /// <summary>
    /// Marks the table services that show only the rows meant for the app (in_app = 1).
    /// </summary>
    public interface IInAppFilteredService
    {
    }
}
