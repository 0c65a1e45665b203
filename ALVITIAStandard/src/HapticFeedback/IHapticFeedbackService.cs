using ALVITIA.Standard;

namespace ALVITIA.HapticFeedback
{
    /// <summary>
    /// The device's vibration, for feedback on a press (the Android platform implements it).
    /// </summary>
    public interface IHapticFeedbackService : IService
    {
        void Vibrate();
    }
}
