/*
 * Keeps one process-wide list of running SkiaAnimation objects and drives them from a single
 * background loop. Each SkiaAnimation adds itself and calls EnsureStarted from its constructor,
 * and removes itself when it stops. Add and Remove replace the whole immutable list under _lock,
 * while Loop reads the current list without locking, so changes made during a pass only show up in
 * the next pass.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Skia {

    /// <summary>
    /// Background loop that ticks all registered animations every 16ms,
    /// so running animations do not depend on the GUI thread.
    /// </summary>
    public static class SkiaAnimationThread {

        private static readonly object _lock = new object();
        /// <summary>
        /// Only ever set to true, and only inside the lock, so Task.Run runs Loop at most once per
        /// process.
        /// </summary>
        private static bool is_running = false;

        private static ImmutableList<SkiaAnimation> _animations = ImmutableList<SkiaAnimation>.Empty;

        ///
        public static void EnsureStarted() {
            // Checked once without the lock for a cheap fast path, then again inside it so two
            // threads cannot both start a loop.
            if ( !is_running ) {
                lock ( _lock ) {
                    if ( !is_running ) {
                        is_running = true;
                        Task.Run( () => {
                            Loop();
                        } ).Forget();
                    }
                }
            }
        }

        ///
        public static void AddAnimation( SkiaAnimation animation ) {
            lock ( _lock ) {
                _animations = _animations.Add( animation );
            }
        }

        ///
        public static void RemoveAnimation( SkiaAnimation animation ) {
            lock ( _lock ) {
                _animations = _animations.Remove( animation );
            }
        }

        private static async void Loop() {
            while ( true ) {
                // Snapshot: an animation whose Tick stops it calls RemoveAnimation, which builds a
                // new list, so this foreach still finishes over the old one.
                var animations = _animations;
                if ( animations.Count > 0 ) {
                    foreach ( var animation in animations ) {
                        try {
                            animation.Tick();
                        } catch ( Exception ex ) {
                            // A failing animation is logged and must not end the loop for the others.
                            Log.Fatal( ex );
                        }
                    }
                }
                // The delay is at least 16 ms, so there are at most about 62 passes per second,
                // fewer when ticks take time.
                await Task.Delay( 16 );
            }
        }
    }

}
