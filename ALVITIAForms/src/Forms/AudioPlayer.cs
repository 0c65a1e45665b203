using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Plays the device's sounds of a platform (a beep on a scan, a sound on a Bluetooth state).
	/// </summary>
	public interface IAudioPlayerService : IService
	{
		void Play(string full_path, AudioPlayerOptions options);
	}

	public sealed class AudioPlayerOptions
	{
		/// <summary>
		/// 0 (silent) to 1 (full volume).
		/// </summary>
		public double Volume { get; set; } = 1.0;
	}

	/// <summary>
	/// Finds the sound file and hands it to the platform's IAudioPlayerService. A missing file, or
	/// a platform without one, plays nothing; failures are logged, never thrown, since a sound is
	/// only a hint.
	/// </summary>
	public static class AudioPlayer
	{
		public static void Play(Wrapper wrapper, LocalizedExternalResource sound, AudioPlayerOptions options = null)
		{
			_play(wrapper, () => sound?.GetFullPath(wrapper), options);
		}

		public static void Play(Wrapper wrapper, EmbeddedResource sound, AudioPlayerOptions options = null)
		{
			_play(wrapper, () => sound?.GetFilePath(wrapper), options);
		}

		private static void _play(Wrapper wrapper, Func<string> get_path, AudioPlayerOptions options)
		{
			try
			{
				var path = get_path();
				if (string.IsNullOrEmpty(path))
				{
					return;
				}
				var service = wrapper.Services.Get(typeof(IAudioPlayerService), false) as IAudioPlayerService;
				if (service is null)
				{
					Log.Debug($"No audio player for {path}");
					return;
				}
				service.Play(path, options ?? new AudioPlayerOptions());
			}
			catch (Exception ex)
			{
				Log.Warning(ex);
			}
		}
	}
}
