namespace ALVITIA.Standard
{
    /// <summary>
    /// An object kept as a JSON settings file; told when it was loaded, saved and when the app
    /// has started.
    /// </summary>
    public interface ISettingsType
    {
        void SendAfterLoad(Wrapper wrapper);

        void SendAfterSave(Wrapper wrapper);

        void SendAfterAppStart(Wrapper wrapper);
    }
}
