// Stand-in for Xamarin.Controls.SignaturePad's SignaturePadView (the library is not served here): on a
// device the user draws a signature on it; here there is no touch input, so the pad stays blank and
// its image is a blank bitmap of the view's size.
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Xamarin.Controls
{
    public class SignaturePadView : RelativeLayout
    {
        public SignaturePadView(Context context) : base(context)
        {
            Caption = new TextView(context);
            SignaturePrompt = new TextView(context);
            ClearLabel = new TextView(context);
            BackgroundImageView = new ImageView(context);
        }

        public TextView Caption { get; }
        public TextView SignaturePrompt { get; }
        public TextView ClearLabel { get; }
        public ImageView BackgroundImageView { get; }
        public Color BackgroundColor { get; set; }
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }

        /// <summary>
        /// Whether nothing has been drawn: always, as no one can draw here.
        /// </summary>
        public bool IsBlank => true;

        public Bitmap GetImage(bool should_crop, bool keep_aspect_ratio) =>
            Bitmap.CreateBitmap(System.Math.Max(Width, 1), System.Math.Max(Height, 1), Bitmap.Config.Argb8888);
    }
}
