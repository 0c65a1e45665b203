/*
 * Computes a blink intensity between 0 and 1 for a text cursor from a stopwatch that every
 * instance shares. Start restarts that stopwatch and replaces any running SkiaAnimation with one
 * whose per-tick callback recomputes the intensity and runs PulseChangedCommand. Stop drops the
 * animation, and PulseIntensity then reports full intensity. RestartStopwatch resets the phase
 * without touching the animation.
 */
using System.Diagnostics;

namespace ALVITIA.Skia
{
    public sealed class SkiaCursorPulseAnimation
    {
        /// <summary>
        /// Static, so restarting it from any instance resets the blink phase of all instances.
        /// </summary>
        private static readonly Stopwatch _pulse_stopwatch = new Stopwatch();
        private SkiaAnimation _pulse_animation;
        private double _pulse_intensity;

        /// <summary>
        /// With no animation the cursor reports full intensity, so a stopped cursor stays fully
        /// visible.
        /// </summary>
        public double PulseIntensity => _pulse_animation == null ? 1.0 : _pulse_intensity;
        public Xamarin.Forms.Command PulseChangedCommand;

        public SkiaCursorPulseAnimation()
        {
        }

        public void Start()
        {
            _pulse_stopwatch.Restart();
            // The old animation is stopped before it is replaced, so only one callback keeps
            // writing the intensity.
            _pulse_animation?.Stop(false);
            _pulse_animation = new SkiaAnimation
            {
                Runtime = 600000,
                ValueOrigin = 1.0,
                ExecuteWhileRunning = args =>
                {
                    var diff = _pulse_stopwatch.ElapsedMilliseconds;
                    _pulse_intensity = _toPulse(diff);
                    PulseChangedCommand?.Execute(this);
                },
            };
        }

        public void Stop()
        {
            _pulse_animation?.Stop(false);
            _pulse_animation = null;
        }

        /// <summary>
        /// Worked values: 500 ms gives 1.0; 1250 becomes 250 and gives 1.0; 1550 becomes 550 and
        /// gives (100 - 50) / 100 = 0.5; 1700 gives 0.0; from 900 to 999 the result is 0.0 until
        /// the ramp at 1000.
        /// </summary>
        private double _toPulse(long milliseconds)
        {
            if (milliseconds < 900)
            {
                // still display cursor for a while in a row
                return 1.0;
            }
            milliseconds %= 1000;
            // 1000-ms cycle
            if (milliseconds < 100)
            {
                // rising 100-ms ramp (from 0 to 1 intensity)
                return milliseconds % 100 / 100.0;
            }
            else if (milliseconds < 500)
            {
                // 400-ms maximum
                return 1.0;
            }
            else if (milliseconds < 600)
            {
                // falling 100-ms ramp (from 1 to 0 intensity)
                return (100 - milliseconds % 100) / 100.0;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Because the stopwatch is static, this resets the phase for every instance, and the next
        /// 900 ms again return full intensity.
        /// </summary>
        internal void RestartStopwatch()
        {
            _pulse_stopwatch.Restart();
        }
    }
}
