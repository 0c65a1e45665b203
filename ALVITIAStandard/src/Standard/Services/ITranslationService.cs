namespace ALVITIA.Standard.Services
{
    /// <summary>
    /// Translates the app's texts ("#no date") into the user's language.
    /// </summary>
    public interface ITranslationService : IService
    {
        /// <summary>
        /// Whether the text is one this service translates.
        /// </summary>
        bool CanTranslate(string text);

        string Translate(string text);
    }
}
