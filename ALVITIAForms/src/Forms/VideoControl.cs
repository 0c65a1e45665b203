using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Plays a video file or URL. The platform renderer plays it, reports Status, Duration and
	/// Position back, and seeks when Position is set; Play, Pause and Stop ask the renderer.
	/// </summary>
	public class VideoControl : View, IVideoControlController
	{
		public static readonly BindableProperty AreTransportControlsEnabledProperty = BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoControl), true);

		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoControl), null);

		public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoControl), true);

		public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(VideoControl), TimeSpan.Zero);

		private static readonly BindablePropertyKey StatusPropertyKey = BindableProperty.CreateReadOnly(nameof(Status), typeof(VideoStatus), typeof(VideoControl), VideoStatus.NotReady);

		public static readonly BindableProperty StatusProperty = StatusPropertyKey.BindableProperty;

		private static readonly BindablePropertyKey DurationPropertyKey = BindableProperty.CreateReadOnly(nameof(Duration), typeof(TimeSpan), typeof(VideoControl), TimeSpan.Zero);

		public static readonly BindableProperty DurationProperty = DurationPropertyKey.BindableProperty;

		public event EventHandler PlayRequested;

		public event EventHandler PauseRequested;

		public event EventHandler StopRequested;

		/// <summary>
		/// Shows the platform's play/pause/seek controls over the video.
		/// </summary>
		public bool AreTransportControlsEnabled
		{
			get { return (bool)GetValue(AreTransportControlsEnabledProperty); }
			set { SetValue(AreTransportControlsEnabledProperty, value); }
		}

		/// <summary>
		/// Path or URL of the video; a blank one leaves the previous video loaded.
		/// </summary>
		public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		/// <summary>
		/// Starts playing as soon as a source is set.
		/// </summary>
		public bool AutoPlay
		{
			get { return (bool)GetValue(AutoPlayProperty); }
			set { SetValue(AutoPlayProperty, value); }
		}

		public TimeSpan Position
		{
			get { return (TimeSpan)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		public VideoStatus Status => (VideoStatus)GetValue(StatusProperty);

		public TimeSpan Duration => (TimeSpan)GetValue(DurationProperty);

		VideoStatus IVideoControlController.Status
		{
			get { return Status; }
			set { SetValue(StatusPropertyKey, value); }
		}

		TimeSpan IVideoControlController.Duration
		{
			get { return Duration; }
			set { SetValue(DurationPropertyKey, value); }
		}

		public void Play()
		{
			PlayRequested?.Invoke(this, EventArgs.Empty);
		}

		public void Pause()
		{
			PauseRequested?.Invoke(this, EventArgs.Empty);
		}

		public void Stop()
		{
			StopRequested?.Invoke(this, EventArgs.Empty);
		}
	}
}
