using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The native edit field of the text edit controls' renderers (single and multi line).
    /// </summary>
    public class TextEditView : FormsEditText2
    {
        public TextEditView(Context context) : base(context)
        {
        }
    }
}
