/*
 * A cross-platform camera view that hands its work to a platform renderer and receives photos back
 * from it. Taking a photo, setting the torch and switching cameras are forwarded to Renderer, and
 * each does nothing until a renderer is assigned. The renderer reports a captured photo through
 * SendPhotoTaken. That method wraps the bytes and rotation in event args and starts
 * PhotoTakenCommand without awaiting it.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class CameraControl : View
	{
		private readonly IWindowContext _window_context;

		public static readonly BindableProperty CameraLocationProperty = BindableProperty.Create(nameof(CameraLocation), typeof(CameraLocation), typeof(CameraControl), ALVITIA.Forms.CameraLocation.Rear, BindingMode.OneWay, null);

		public AsyncCommand<PhotoTakenEventArgs> PhotoTakenCommand;

		public CameraControl(IWindowContext window_context)
		{
			this._window_context = window_context;
		}

		public IWindowContext GetWindowContext()
		{
			return this._window_context;
		}

		protected override void OnSizeAllocated(Double width, Double height)
		{
			base.OnSizeAllocated(width, height);
		}

		public CameraLocation CameraLocation
		{
			get => (CameraLocation)this.GetValue(CameraLocationProperty);
			set => SetValue(CameraLocationProperty, value);
		}

		/// <summary>
		/// Write-only from outside the class: the renderer is assigned here, and only this class
		/// reads it.
		/// </summary>
		public ICameraControlRenderer Renderer { private get; set; }

		public void StartRecordingInRenderer()
		{
			this.Renderer?.StartRecordingInRenderer();
		}
		public void StopRecordingInRenderer()
		{
			this.Renderer?.StopRecordingInRenderer();
		}
		public void SendPhotoTaken(Byte[] bytes, Int32 rotation_degrees)
		{
			this.PhotoTakenCommand?.ExecuteAsync(new PhotoTakenEventArgs(bytes, rotation_degrees)).Forget();
		}
		public void TakePhoto()
		{
			this.Renderer?.TakePhotoInRenderer();
		}
		public void SetTorch(CameraTorchState value)
		{
			this.Renderer?.SetTorchInRenderer(value);
		}
		public void SwitchCamera(CameraPosition value)
		{
			this.Renderer?.SetCameraPositionInRenderer(value);
		}
	}
}
