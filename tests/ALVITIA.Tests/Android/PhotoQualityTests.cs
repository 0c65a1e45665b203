using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.PlatformAndroid;
using ALVITIA.Standard;
using SkiaSharp;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// A photo taken with the device's camera app on the Android head is encoded again at the
    /// photo quality before the page gets it.
    /// </summary>
    [Collection(nameof(AndroidHostFixture))]
    public class PhotoQualityTests
    {
        private readonly AndroidHostFixture _host;

        public PhotoQualityTests(AndroidHostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task APhotoOfTheCameraAppStaysAJpegOfItsSize()
        {
            var photo = Path.Combine(Path.GetTempPath(), "alvitia-tests-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.Orange);
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray());
            }
            var settings = EntryPoint.Wrapper.Settings();
            var camera_parameters = new SettingsStorageParameters { Priority = SettingsPriority.High, Storage = SettingsStorage.Local, Differentiated = new DifferentiatedParameters[1] };
            var camera = settings.Get(FrameworkSettings.CameraImplementation, camera_parameters);
            settings.Set(FrameworkSettings.CameraImplementation, "EXTERNAL", camera_parameters);
            try
            {
                ((Plugin.Media.MediaImplementation)Plugin.Media.CrossMedia.Current).Photos.Enqueue(new Plugin.Media.Abstractions.MediaFile(photo, () => File.OpenRead(photo)));
                var saved = new TaskCompletionSource<string>();
                ((IWindowContext)_host.Activity.FormsApplication.MainPage).TakePhoto(e => { saved.TrySetResult(e.FullPath); return Task.CompletedTask; }, new PhotoTakeOptions { CompressionQuality = 50 });

                using var codec = SKCodec.Create(await saved.Task.WaitAsync(TimeSpan.FromSeconds(30)));
                Assert.Equal((SKEncodedImageFormat.Jpeg, 64, 48), (codec.EncodedFormat, codec.Info.Width, codec.Info.Height));
            }
            finally
            {
                settings.Set(FrameworkSettings.CameraImplementation, camera, camera_parameters);
            }
        }
    

        [Fact]
        public void DrawingOverAPhotoAndSavingItLeaveNoBytesOfTheOldFile()
        {
            var photo = Path.Combine(Path.GetTempPath(), "alvitia-tests-paint-" + Guid.NewGuid().ToString("N") + ".jpg");
            var fresh = Path.ChangeExtension(photo, ".fresh.jpg");
            using (var bitmap = new SKBitmap(320, 240))
            {
                var random = new Random(7);
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        bitmap.SetPixel(x, y, new SKColor((uint)random.Next() | 0xFF000000));
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray());
            }
            var taken = new FileInfo(photo).Length;
            var paint = new NativeView_PaintControl(_host.Activity);
            paint.Layout(0, 0, 40, 30);

            // PhotoPaintDialog: the photo is drawn over when it appears (again as JPEG, at quality 80), then saved.
            Assert.True(paint.DrawOverFile(photo));
            Assert.True(new FileInfo(photo).Length < taken);
            Assert.True(paint.Save(photo));
            Assert.True(paint.Save(fresh));
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(photo));
        }
    }
}
