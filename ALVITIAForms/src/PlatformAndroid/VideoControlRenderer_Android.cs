/*
 * Hosts an Android VideoView inside a RelativeLayout and bridges it to a Forms VideoControl. Play,
 * pause and stop requests from the element are forwarded to the view, and property changes reapply
 * transport controls, the source or a seek. A background thread per attached element posts a
 * status refresh to the main thread every 100 ms, copying the playing state and position back onto
 * the element. A static generation counter, shared by all instances under generation_lock, decides
 * which polling thread keeps running.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Android.Content;
using Android.Widget;
using ALVITIA.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace ALVITIA.PlatformAndroid
{
    public class VideoControlRenderer_Android : ViewRenderer<VideoControl, RelativeLayout>
    {
        /// <summary>
        /// Highest generation handed out across all instances; a polling thread loops only while
        /// its own generation equals this value.
        /// </summary>
        private static int _generation_latest = 0;
        private static readonly object generation_lock = new object();

        private VideoView _video_view;
        private bool _is_prepared;
        /// <summary>
        /// Generation of this renderer's latest polling thread, compared with the shared counter on
        /// dispose.
        /// </summary>
        private int _generation_own;
        private MediaController _media_controller;

        public VideoControlRenderer_Android(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<VideoControl> args)
        {
            base.OnElementChanged(args);

            if (args.NewElement != null)
            {
                // The layout and video view are built once; a later element reuses them and only
                // reapplies the controls and the source.
                if (this.Control == null)
                {
                    this._video_view = new VideoView(this.Context);

                    RelativeLayout layout = new RelativeLayout(this.Context);
                    layout.AddView(this._video_view);
                    // A value of -1 for both sizes is MATCH_PARENT, so the video view fills the
                    // layout and is centered in it.
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(-1, -1);
                    layoutParams.AddRule(LayoutRules.CenterInParent);
                    this._video_view.LayoutParameters = layoutParams;

                    this._video_view.Prepared += this.OnVideoViewPrepared;

                    this.SetNativeControl(layout);
                }

                this.SetAreTransportControlsEnabled();
                this.SetSource();

                // Handlers are added for the new element here and removed from the old one below,
                // so each element drives the view only while attached.
                args.NewElement.PlayRequested += this.OnPlayRequested;
                args.NewElement.PauseRequested += this.OnPauseRequested;
                args.NewElement.StopRequested += this.OnStopRequested;

                int generation_here;

                lock (VideoControlRenderer_Android.generation_lock)
                {
                    // Incrementing under the lock gives this element a unique generation. Because
                    // the counter is shared, this also ends every earlier polling thread in any
                    // instance after its current sleep.
                    generation_here = ++VideoControlRenderer_Android._generation_latest;
                    this._generation_own = generation_here;
                }

                Thread thread = new Thread(() =>
                {
                    // The shared counter is read on each pass; a thread started at generation 4
                    // stops at its first check after another attach raises the counter to 5.
                    while (generation_here == VideoControlRenderer_Android._generation_latest)
                    {
                        // Status and position are read and written on the main thread, where the
                        // view and the element are used.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this._handleUpdateStatus();
                        });
                        Thread.Sleep(100);
                    }
                });

                thread.Start();
            }

            if (args.OldElement != null)
            {
                lock (VideoControlRenderer_Android.generation_lock)
                {
                    // Bumping the generation stops the old element's polling thread after its
                    // current sleep; a new element's own bump above already does so.
                    if (args.NewElement == null)
                    {
                        VideoControlRenderer_Android._generation_latest++;
                    }
                }

                args.OldElement.PlayRequested -= this.OnPlayRequested;
                args.OldElement.PauseRequested -= this.OnPauseRequested;
                args.OldElement.StopRequested -= this.OnStopRequested;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (this.Control != null && this._video_view != null)
            {
                this._video_view.Prepared -= this.OnVideoViewPrepared;
            }

            lock (VideoControlRenderer_Android.generation_lock)
            {
                // Bumping only when this renderer owns the latest generation stops its own thread
                // without ending a newer renderer's thread.
                if (this._generation_own == VideoControlRenderer_Android._generation_latest)
                {
                    VideoControlRenderer_Android._generation_latest++;
                }
            }

            base.Dispose(disposing);
        }

        private void OnVideoViewPrepared(object sender, EventArgs args)
        {
            // Until Prepared fires, polling reports NotReady. Here the view's duration, in
            // milliseconds, is passed to the element.
            this._is_prepared = true;
            ((IVideoControlController) this.Element).Duration = TimeSpan.FromMilliseconds(this._video_view.Duration);
        }

        protected override void OnElementPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);

            if (args.PropertyName == VideoControl.AreTransportControlsEnabledProperty.PropertyName)
            {
                this.SetAreTransportControlsEnabled();
            }
            else if (args.PropertyName == VideoControl.SourceProperty.PropertyName)
            {
                this.SetSource();
            }
            else if (args.PropertyName == VideoControl.PositionProperty.PropertyName)
            {
                // Polling writes Position every 100 ms from the view itself, so only a gap of more
                // than one second seeks. With the view at 5000 ms, an element value of 5400 ms
                // does nothing, but 12000 ms seeks there.
                if (Math.Abs(this._video_view.CurrentPosition - this.Element.Position.TotalMilliseconds) > 1000)
                {
                    this._video_view.SeekTo((int) this.Element.Position.TotalMilliseconds);
                }
            }
        }

        private void SetAreTransportControlsEnabled()
        {
            // Enabling builds a fresh MediaController bound both ways to the view; disabling
            // unbinds both sides and drops the reference.
            if (this.Element.AreTransportControlsEnabled)
            {
                this._media_controller = new MediaController(this.Context);
                this._media_controller.SetMediaPlayer(this._video_view);
                this._video_view.SetMediaController(this._media_controller);
            }
            else
            {
                this._video_view.SetMediaController(null);

                if (this._media_controller != null)
                {
                    this._media_controller.SetMediaPlayer(null);
                    this._media_controller = null;
                }
            }
        }

        private void SetSource()
        {
            // Preparation is reset first, so polling reports NotReady until the new source fires
            // Prepared.
            this._is_prepared = false;
            Boolean gotSource = false;

            String source = this.Element.Source;
            // A null, empty or whitespace source leaves the view's current path in place and does
            // not start playback.
            if (source != null && !String.IsNullOrWhiteSpace(source))
            {
                this._video_view.SetVideoPath(source);
                gotSource = true;
            }

            if (gotSource && this.Element.AutoPlay)
            {
                this._video_view.Start();
            }
        }

        private void _handleUpdateStatus()
        {
            VideoControl view = this.Element;
            if (view != null)
            {
                // Playing or Paused is reported only after preparation; before that the view's
                // playing state is not consulted.
                VideoStatus status = VideoStatus.NotReady;
                if (this._is_prepared)
                {
                    status = this._video_view.IsPlaying ? VideoStatus.Playing : VideoStatus.Paused;
                }

                ((IVideoControlController) view).Status = status;

                // The position written here returns as a Position change that matches the view's
                // own position, so it stays below the one-second seek threshold.
                TimeSpan position = TimeSpan.FromMilliseconds(this._video_view.CurrentPosition);
                ((IElementController)view).SetValueFromRenderer(VideoControl.PositionProperty, position);
            }
        }

        /// <summary>
        /// Each request handler passes straight to the view, with no preparation check.
        /// </summary>
        private void OnPlayRequested(object sender, EventArgs args)
        {
            this._video_view.Start();
        }

        private void OnPauseRequested(object sender, EventArgs args)
        {
            this._video_view.Pause();
        }

        private void OnStopRequested(object sender, EventArgs args)
        {
            this._video_view.StopPlayback();
        }
    }
}
