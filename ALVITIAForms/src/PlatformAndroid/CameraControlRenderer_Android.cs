/*
 * Renders a CameraControl as a native CameraView and lets the shared element drive it through the
 * ICameraControlRenderer methods. OnElementChanged creates the view once, links the element back
 * to this renderer, and sends captured photo bytes and rotation to the element on the main thread.
 * Start, photo, torch and facing requests are queued onto the main thread, while stop runs on the
 * calling thread. Failures in these calls are logged and shown in a message box rather than
 * thrown.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using ALVITIA.Std;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Logging;
using ALVITIA.PlatformAndroid.Extensions.CameraView;

namespace ALVITIA.PlatformAndroid
{
	public class CameraControlRenderer_Android : ViewRenderer<CameraControl, CameraView>, ICameraControlRenderer
	{
		public CameraControlRenderer_Android(Android.Content.Context context) : base(context)
		{
		}
		protected override void OnElementChanged(ElementChangedEventArgs<CameraControl> e)
		{
			// In design mode the method returns before the base call, so no native camera is
			// created.
			if (DesignMode.IsDesignModeEnabled)
				return;
			if (e.OldElement != null)
			{
				_stop();
			}
			if (e.NewElement != null)
			{
				// The element calls back into this renderer through this link; Dispose clears it
				// again.
				e.NewElement.Renderer = this;
				if (Control == null)
				{
					SetNativeControl(new CameraView(Context, Element.GetWindowContext()) );
					// The callback may fire off the UI thread, so the element is notified through
					// the main-thread dispatcher.
					Control.HandlePictureTaken = (bytes, rotationDegrees) =>
					{
						Log.Information($"HandlePictureTaken, rotationDegrees = {rotationDegrees}-------------------------------------------");
						Device.BeginInvokeOnMainThread(
							() => Element.SendPhotoTaken(bytes, rotationDegrees));
					};
				}
			}
			base.OnElementChanged(e);
		}
		protected override void Dispose(bool disposing)
		{
			// Stopping is wrapped so that a failing camera still lets the renderer release the
			// element link and dispose.
			if (disposing && Element != null)
			{
				try
				{
					_stop();
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
				}
				Element.Renderer = null;
			}
			base.Dispose(disposing);
		}

		private void _start()
		{
			Control.Start();
		}
		private void _stop()
		{
			Control?.Stop();
		}
		void ICameraControlRenderer.StartRecordingInRenderer()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					_start();
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
					Dialogs.OpenMessageBox(Element?.GetWindowContext(), ex);
				}
			});
		}
		void ICameraControlRenderer.StopRecordingInRenderer()
		{
			// Unlike the other requests, stopping runs synchronously on the caller's thread.
			try
			{
				_stop();
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(Element?.GetWindowContext(), ex);
			}
		}
		void ICameraControlRenderer.TakePhotoInRenderer()
		{
			Log.Information($"TakePhotoInRenderer -------------------------------------------");
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					Control?.TakePicture();
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
					Dialogs.OpenMessageBox(Element?.GetWindowContext(), ex);
				}
			});
		}

		void ICameraControlRenderer.SetTorchInRenderer(CameraTorchState value)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					// Torch values other than Auto, On and Off leave the flash unchanged.
					switch (value)
					{
						case CameraTorchState.Auto:
							Control?.SetFlash(CameraFlash.Auto);
							break;
						case CameraTorchState.On:
							Control?.SetFlash(CameraFlash.On);
							break;
						case CameraTorchState.Off:
							Control?.SetFlash(CameraFlash.Off);
							break;
					}
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
					Dialogs.OpenMessageBox(Element?.GetWindowContext(), ex);
				}
			});
		}

		void ICameraControlRenderer.SetCameraPositionInRenderer(CameraPosition value)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					if (Control != null)
					{
						if (value == CameraPosition.Back)
						{
							// Facing is only set when it differs from the requested side, so a
							// repeated request makes no SetFacing call.
							if (Control.GetFacing() != CameraFacing.Back)
							{
								Control.SetFacing(CameraFacing.Back);
							}
						}
						else if (value == CameraPosition.Front)
						{
							if (Control.GetFacing() != CameraFacing.Front)
							{
								Control.SetFacing(CameraFacing.Front);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
					Dialogs.OpenMessageBox(Element?.GetWindowContext(), ex);
				}
			});
		}
	}
}
