namespace ALVITIA.HapticFeedback
{
    /// <summary>
    /// The feedback a press gives: the click sound, a vibration, or (the default) both.
    /// </summary>
    public enum HapticFeedbackType
    {
        SoundAndVibration = 0,
        PlaySound = 1,
        Vibrate = 2,
    }
}
