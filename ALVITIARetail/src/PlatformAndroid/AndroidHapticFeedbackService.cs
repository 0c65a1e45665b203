/*
 * Gives haptic feedback through the system vibrator, fetched on the first call to any public
 * feedback method and guarded by isInitialized. If the vibrator cannot be obtained, vibration
 * calls do nothing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using ALVITIA.HapticFeedback;
using System;

namespace ALVITIA.PlatformAndroid
{
	public class AndroidHapticFeedbackService : BaseService, IHapticFeedbackService
	{
		Vibrator v;

		public HapticFeedbackType PreferredFeedbackOnClick { get; set; }

		bool isInitialized;

		public void Initialize()
		{
			try
			{
				v = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);
			}
			catch (Exception ex)
			{
				ex.Log();
			}

			// A device without a vibrator still leaves v non-null, so Vibrate still calls it.
			if (v != null)
			{
				if (!v.HasVibrator)
				{
					"Android device does not have vibrator.".Warning();
				}
			}
		}

		public void Prepare()
		{
			if (!isInitialized)
			{
				Initialize();
				isInitialized = true;
			}
		}

		public void PlaySound()
		{
			if (!isInitialized)
			{
				Initialize();
				isInitialized = true;
			}
		}

		public void Vibrate()
		{
			if (!isInitialized)
			{
				Initialize();
				isInitialized = true;
			}

			if (v != null)
			{
				try
				{
					// A 10 millisecond pulse.
					v.Vibrate(10);
				}
				catch (Exception ex)
				{
					ex.Log();
				}
			}
		}

		public void OnClick()
		{
			if (!isInitialized)
			{
				Initialize();
				isInitialized = true;
			}

			if (PreferredFeedbackOnClick == HapticFeedbackType.PlaySound)
			{
				PlaySound();
			}
			else if (PreferredFeedbackOnClick == HapticFeedbackType.Vibrate)
			{
				Vibrate();
			}
			else
			{
				PlaySound();
				Vibrate();
			}
		}
	}
}
