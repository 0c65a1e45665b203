namespace ALVITIA.Standard
{
    /// <summary>
    /// A message with one OK button and no result.
    /// </summary>
    public class MessageBoxParameters : DialogParameters
    {
        public MessageBoxParameters(IBaseWindowHandle context) : base(context)
        {
        }

        public string Title { get; set; }

        public string Message { get; set; }
    }
}
