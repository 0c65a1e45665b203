namespace ALVITIA.Models
{
    /// <summary>
    /// Marks the rows of the survey tables (surveys and their filled-in actions).
    /// </summary>
    public interface IFmsSurveyModel
    {
    }
}
