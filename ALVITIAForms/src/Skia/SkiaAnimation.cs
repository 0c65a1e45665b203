using System;
using System.Diagnostics;

namespace ALVITIA.Skia {

    /// <summary>
    /// Implements an animation
    /// </summary>
    public sealed class SkiaAnimation {

        private readonly Stopwatch _watch = new Stopwatch();

        /// <summary>
        /// Where the animation started
        /// </summary>
        public double ValueOrigin;

        /// <summary>
        /// Is the animation still running
        /// </summary>
        public bool IsRunning = true;

        /// <summary>
        /// Runtime in milli-seconds
        /// </summary>
        public double Runtime = 1000;

        /// <summary>
        /// Callback while running
        /// </summary>
        public Action<SkiaAnimationArgs> ExecuteWhileRunning = Events.Empty<SkiaAnimationArgs>;

        /// <summary>
        /// Callback when animation finished succesfully
        /// </summary>
        public Action ExecuteWhenSuccess = Events.Empty;

        /// <summary>
        /// Callback when animation stopped (successfully or not)
        /// </summary>
        public Action ExecuteWhenStopped = Events.Empty;

        ///
        public SkiaAnimation() {
            // Registering and starting happen before the stopwatch starts, so the first tick can
            // see an elapsed time of 0.
            SkiaAnimationThread.AddAnimation( this );
            SkiaAnimationThread.EnsureStarted();
            _watch.Start();
        }

        ///
        public void Tick() {
            if ( !IsRunning ) {
                return;
            }
            long elapsed = _watch.ElapsedMilliseconds;
            // stop?
            if ( elapsed >= Runtime  ) {
                _stop( true );
                return;
            }
            // animate
            SkiaAnimationArgs args = new SkiaAnimationArgs {
                ValueOrigin = ValueOrigin,
                Runtime = Runtime,
                RuntimeElapsed = elapsed,
                RuntimePending = Runtime - elapsed,
                PercentageElapsed = elapsed / Runtime,
                PercentagePending = ( Runtime - elapsed ) / Runtime
            };
            ExecuteWhileRunning?.Invoke( args );
        }

        /// <summary>
        /// The IsRunning guard means the callbacks fire at most once. ExecuteWhenStopped runs
        /// before ExecuteWhenSuccess.
        /// </summary>
        private void _stop( bool success ) {
            if ( !IsRunning ) {
                return;
            }
            IsRunning = false;
            _watch.Stop();
            SkiaAnimationThread.RemoveAnimation( this );
            ExecuteWhenStopped?.Invoke();
            if ( success ) {
                ExecuteWhenSuccess?.Invoke();
            }
        }

        /// <summary>
        /// A manual stop counts as failure unless success is passed.
        /// </summary>
        internal void Stop( bool success = false ) {
            _stop( success );
        }

    }

    /// <summary>
    /// Event arguments for <see cref="SkiaAnimation"/> class
    /// </summary>
    public class SkiaAnimationArgs {

        /// <summary>
        /// Where the animation started
        /// </summary>
        public double ValueOrigin;

        /// <summary>
        /// Current animated value
        /// </summary>
        public double ValueNow;

        /// <summary>
        /// Total runtime
        /// </summary>
        public double Runtime;

        /// <summary>
        /// Runtime elapsed
        /// </summary>
        public double RuntimeElapsed;

        /// <summary>
        /// Runtime pending
        /// </summary>
        public double RuntimePending;

        /// <summary>
        /// Percentage elapsed
        /// </summary>
        public double PercentageElapsed;

        /// <summary>
        /// Percentage pending
        /// </summary>
        public double PercentagePending;
    }

}
