/*
 * Shows a landscape signature screen, saves what the user draws as a JPEG under the signatures
 * directory, and reports the result through the static SignaturePad callback. OnCreate builds the
 * layout: a full-screen pad view on a white RelativeLayout, with a save button pinned to the
 * bottom. Saving flattens the drawing onto white, writes it through the storage service, passes
 * the path to SignaturePad.SetSignature and closes the activity. Pressing back reports a null path
 * through SignaturePad.CancelNoSignature, so the caller is answered on both exits.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Xamarin.Controls;
using static Android.Graphics.Bitmap;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Started by type from SignaturePad.PickSignatureThreaded rather than for a result, so the
    /// drawing comes back only through the static callback.
    /// </summary>
    [Activity(Icon = "@drawable/icon", Label = "Unterschrift")]
    public class SignatureActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Forces landscape so the pad gets the wider side of the screen.
            this.RequestedOrientation = ScreenOrientation.Landscape;
            SignaturePadView signature = new SignaturePadView(this)
            {
                LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent)
            };
            RelativeLayout layout = new RelativeLayout(this)
            {
                LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent)
            };
            // The pad is added before the button, so the button is drawn on top of it in the
            // RelativeLayout.
            layout.AddView(signature);
            this.SetContentView(layout);
            layout.SetBackgroundColor(Android.Graphics.Color.White);
            signature.Caption.Text = "Unterschrift";
            signature.Caption.SetTypeface(Typeface.SansSerif, TypefaceStyle.Bold);
            signature.Caption.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
            signature.SignaturePrompt.Text = "";
            signature.SignaturePrompt.SetTypeface(Typeface.SansSerif, TypefaceStyle.Normal);
            signature.SignaturePrompt.SetTextSize(Android.Util.ComplexUnitType.Sp, 32);
            signature.BackgroundColor = Android.Graphics.Color.Rgb(255, 255, 200);
            signature.StrokeColor = Android.Graphics.Color.Black;
            signature.StrokeWidth = 5;
            signature.ClearLabel.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);

            // Fills the parent but sits 20 units in from each edge and is centered.
            RelativeLayout.LayoutParams layoutParamsBackgroundImageView = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            layoutParamsBackgroundImageView.BottomMargin = 70;
            layoutParamsBackgroundImageView.AddRule(LayoutRules.CenterInParent);
            layoutParamsBackgroundImageView.SetMargins(20, 20, 20, 20);
            signature.BackgroundImageView.LayoutParameters = layoutParamsBackgroundImageView;

            //Signing caption (signature name)
            TextView captainDetails = signature.Caption;
            // Keeps the caption's horizontal padding and sets top 1 and bottom 25.
            captainDetails.SetPadding(captainDetails.PaddingLeft, 1, captainDetails.PaddingRight, 25);

            //The save button
            RelativeLayout.LayoutParams layoutParamsSaveButton = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            // Anchors the button to the bottom edge of the layout, over the lower part of the pad.
            layoutParamsSaveButton.AddRule(LayoutRules.AlignParentBottom);
            Button button = new Button(this)
            {
                LayoutParameters = layoutParamsSaveButton,
                Text = "Speichern"
            };
            button.Click += async (a, b) =>
            {
                // A blank pad only shows a message; the activity stays open and no callback fires.
                if (signature.IsBlank)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetMessage("No signature to save.");
                    builder.SetNeutralButton("OK", (d, e) => { });
                    builder.Create().Show();
                }
                else
                {
                    try
                    {
                        string directory = SignaturePad.GetDirectorySignatures(Wrappers.LatestInstance);
                        DateTime dateTime = DateTime.UtcNow;
                        // The static counter goes into the name, so two saves within the same
                        // millisecond still get different files.
                        string fullPath = System.IO.Path.Combine(directory, SignaturePad.FormatFilename(dateTime, "jpg", _signature_counter++));
                        // Both bitmaps are disposed when the block ends, after the JPEG has been
                        // written.
                        using (Bitmap imageOriginal = signature.GetImage(false, true))
                        using (Bitmap bitmapNonTransparent = Bitmap.CreateBitmap(imageOriginal.Width, imageOriginal.Height, imageOriginal.GetConfig()))
                        {
                            //whole image has to be white, so that with jpg-Export, replace to transparent-background with white
                            bitmapNonTransparent.EraseColor(Android.Graphics.Color.White);
                            using (Android.Graphics.Canvas canvas = new Android.Graphics.Canvas(bitmapNonTransparent))
                            {
                                // Draws the strokes at the origin with no paint, over the white
                                // fill, so the copy has the original's size.
                                canvas.DrawBitmap(imageOriginal, 0, 0, null);

                                // FileMode.Create replaces any file already at that path.
                                using (Stream streamScaled = Wrappers.LatestInstance.Get<IStorageFileService>().OpenStream(fullPath, FileMode.Create, FileAccess.Write))
                                {
                                    // JPEG quality is 90 on the 0 to 100 scale.
                                    await bitmapNonTransparent.CompressAsync(CompressFormat.Jpeg, 90, streamScaled);
                                }
                            }
                        }
                        // The callback is answered before Finish, and only after the stream has
                        // been closed.
                        SignaturePad.SetSignature(fullPath);
                        this.Finish();
                    }
                    catch (Exception ex)
                    {
                        // On failure the activity stays open and the callback is not invoked, so
                        // the user can press save again or go back.
                        Log.Fatal(ex);
                    }
                }
            };
            layout.AddView(button);
        }

        /// <inheritdoc/>
        public override void OnBackPressed()
        {
            try
            {
                // Errors here are only logged, so the back navigation below always runs.
                SignaturePad.CancelNoSignature();
            }
            catch(Exception ex)
            {
                Log.Error(ex);
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// Shared by every instance of the activity and never reset while the process lives.
        /// </summary>
        private static long _signature_counter;
    }
}
