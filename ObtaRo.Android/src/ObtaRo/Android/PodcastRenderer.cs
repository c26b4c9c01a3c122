/*
 * Plays an audio stream from the element's Url in an Android MediaPlayer and draws a native
 * control row for it: a play/pause button, a buffering spinner, elapsed-time and duration text,
 * and a seek bar that only displays progress. OnElementChanged builds the views, starts loading
 * the stream through Play, and starts a 500 ms timer that calls UpdateProgress until it returns
 * false. The MediaPlayer callbacks fill shared fields (BufferedAmount, ErrorOccurred) that
 * UpdateProgress reads to set the bar, labels, spinner and button. The element's Cancel event
 * stops the player under the same lock UpdateProgress takes, so a tick and the release do not
 * overlap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ObtaRo;

using Android.Content;
using Android.Widget;
using Android.Webkit;
using Android.Views;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Graphics.Drawables;
using System.IO;

//Specific for Android
using Android.Net;
using IxneZo;

[assembly: ExportRenderer(typeof(ObtaRo.Podcast), typeof(ObtaRo.Android.PodcastRenderer))]

namespace ObtaRo.Android
{
    /// <summary>
    /// Acts as its own MediaPlayer listener for prepared, error, completion and buffering events,
    /// so Play registers this instance on each new player it creates.
    /// </summary>
    public class PodcastRenderer : ViewRenderer, global::Android.Views.View.IOnClickListener, MediaPlayer.IOnBufferingUpdateListener, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnErrorListener, MediaPlayer.IOnCompletionListener
    {
        /// <summary>
        /// Native child views created in OnElementChanged. UpdateProgress looks them up again by
        /// their ViewIds rather than through these fields.
        /// </summary>
        private global::Android.Widget.ImageButton AudioPlayerPlayPause;
        private SeekBar AudioPlayerProgress;
        private global::Android.Widget.ProgressBar AudioPlayerSpinner;
        private TextView AudioPlayerCurrentTime;
        private TextView AudioPlayerDuration;

        /// <summary>
        /// Set by the element's Cancel event. Once it is true, the next UpdateProgress tick returns
        /// false, which stops the timer.
        /// </summary>
        private bool exit;

        /// <summary>
        /// Set when Play's setup throws or when the player reports an error other than -38. It
        /// keeps the spinner hidden in UpdateProgress, and Play clears it for each new stream.
        /// </summary>
        private bool ErrorOccurred;

        // Internal MediaPlayer object
        private MediaPlayer Player;

        /// <summary>
        /// Address of the current stream. Play sets it, Stop clears it, and getUrl returns it.
        /// </summary>
        private string Url;

        /// <summary>
        /// Buffered fraction from 0 to 1, written by OnBufferingUpdate and read by UpdateProgress.
        /// </summary>
        private float BufferedAmount;

        /// <summary>
        /// Sentinel in milliseconds. GetCurrentTime and GetDuration show "--:--" for any value at
        /// or above it, and they start from it so that a read which throws also ends up as "--:--".
        /// </summary>
        private const int CrazyTimeValue = 86400000;

        /// <summary>
        /// Android view ids for the child views. RelativeLayout rules refer to sibling views by
        /// these ids, and VideoRenderer reuses VideoThumbnail.
        /// </summary>
        internal enum ViewIds
        {
            AudioPlayerPlayPause = 10,
            AudioPlayerProgress = 11,
            AudioPlayerSpinner = 12,
            AudioPlayerCurrentTime = 13,
            AudioPlayerDuration = 14,
            VideoThumbnail = 15,
        }

        private Handler CallProgress;

        /// <summary>
        /// Runs when a Forms element is attached. With a non-null element it builds the player row,
        /// starts the stream and the timer, and subscribes to Cancel.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            var source = (Podcast)Element;

            if (source != null)
            {
                var layout = new global::Android.Widget.RelativeLayout(Context);

                // Cleared for each new element so that the timer started below keeps ticking.
                exit = false;

                SetNativeControl(layout);

                // Create buttons, apply styles and add tap event listeners
                int controlSize = (int)TypedValue.ApplyDimension(
                    ComplexUnitType.Sp,
                    40,
                    Context.Resources.DisplayMetrics);

                // Every fixed-size child is a square of 40 sp converted to pixels with the display
                // metrics, so the row follows the device's font scale.
                AudioPlayerPlayPause = new global::Android.Widget.ImageButton(Context);
                AudioPlayerPlayPause.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                AudioPlayerPlayPause.Id = (int)ViewIds.AudioPlayerPlayPause;
                AudioPlayerPlayPause.SetImageDrawable(Context.Resources.GetDrawable(global::ObtaRo.Android.Resource.Drawable.play));
                AudioPlayerPlayPause.SetScaleType(ImageView.ScaleType.FitCenter);
                // Zero minimum size and zero padding let the icon fill the whole square, scaled to
                // fit and centered.
                AudioPlayerPlayPause.SetMinimumWidth(0);
                AudioPlayerPlayPause.SetMinimumHeight(0);
                AudioPlayerPlayPause.SetPadding(0, 0, 0, 0);

                global::Android.Widget.RelativeLayout.LayoutParams playPauseParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    controlSize,
                    controlSize);

                // Play/pause sits at the left edge. The spinner and the current time chain
                // rightward from it, the duration is pinned to the right edge, and the seek bar
                // stretches between the current time and the duration.
                playPauseParams.AddRule(LayoutRules.CenterVertical);
                playPauseParams.AddRule(LayoutRules.AlignParentLeft);
                AudioPlayerPlayPause.LayoutParameters = playPauseParams;

                layout.AddView(AudioPlayerPlayPause);
                // Toggles between Pause and ResumePlay, depending on the player's current state.
                AudioPlayerPlayPause.Click += HandlePlayPauseClick;

                AudioPlayerSpinner = new global::Android.Widget.ProgressBar(Context);
                AudioPlayerSpinner.Id = (int)ViewIds.AudioPlayerSpinner;

                global::Android.Widget.RelativeLayout.LayoutParams spinnerParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    controlSize,
                    controlSize);

                spinnerParams.AddRule(LayoutRules.CenterVertical);
                spinnerParams.AddRule(LayoutRules.RightOf, (int)ViewIds.AudioPlayerPlayPause);
                AudioPlayerSpinner.LayoutParameters = spinnerParams;

                layout.AddView(AudioPlayerSpinner);

                AudioPlayerCurrentTime = new TextView(Context);
                AudioPlayerCurrentTime.Id = (int)ViewIds.AudioPlayerCurrentTime;
                AudioPlayerCurrentTime.Gravity = GravityFlags.Center;

                global::Android.Widget.RelativeLayout.LayoutParams currentParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    controlSize,
                    controlSize);

                currentParams.AddRule(LayoutRules.CenterVertical);
                currentParams.AddRule(LayoutRules.RightOf, (int)ViewIds.AudioPlayerSpinner);
                AudioPlayerCurrentTime.LayoutParameters = currentParams;

                layout.AddView(AudioPlayerCurrentTime);

                AudioPlayerDuration = new TextView(Context);
                AudioPlayerDuration.Id = (int)ViewIds.AudioPlayerDuration;
                AudioPlayerDuration.Gravity = GravityFlags.Center;

                global::Android.Widget.RelativeLayout.LayoutParams durationParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    controlSize,
                    controlSize);

                durationParams.AddRule(LayoutRules.CenterVertical);
                durationParams.AddRule(LayoutRules.AlignParentRight);
                AudioPlayerDuration.LayoutParameters = durationParams;

                layout.AddView(AudioPlayerDuration);

                AudioPlayerProgress = new SeekBar(Context);
                AudioPlayerProgress.Id = (int)ViewIds.AudioPlayerProgress;

                global::Android.Widget.RelativeLayout.LayoutParams progressParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    LinearLayout.LayoutParams.MatchParent,
                    LinearLayout.LayoutParams.WrapContent);

                progressParams.AddRule(LayoutRules.CenterVertical);
                progressParams.AddRule(LayoutRules.RightOf, (int)ViewIds.AudioPlayerCurrentTime);
                progressParams.AddRule(LayoutRules.LeftOf, (int)ViewIds.AudioPlayerDuration);
                AudioPlayerProgress.LayoutParameters = progressParams;

                layout.AddView(AudioPlayerProgress);
                // Disabled so the bar only shows position and buffering; the user cannot drag it
                // to seek.
                AudioPlayerProgress.Enabled = false;

                // Starts asynchronous preparation only. Playback begins later in OnPrepared, not
                // here.
                Play(Context, source.Url);

                // Every 500 ms UpdateProgress refreshes the controls. The timer stops the first
                // time it returns false.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(500), () => UpdateProgress());

                // Setting exit ends the timer, and the release happens under the lock that
                // UpdateProgress holds, so a tick never reads the player while it is being
                // released.
                source.Cancel += () =>
                {
                    exit = true;
                    lock (this)
                    {
                        Stop();
                    }
                };
            }
        }

        /// <summary>
        /// IsPlaying is false when there is no player or its state cannot be read. Those cases go
        /// to ResumePlay, which does nothing without a player.
        /// </summary>
        public void HandlePlayPauseClick(object sender, EventArgs e)
        {
            if (IsPlaying())
            {
                Pause();
            }
            else
            {
                ResumePlay();
            }
        }

        /// <summary>
        /// Replaces any current player, stopping and releasing the old one first. Returns true once
        /// asynchronous preparation has started, and false if parsing the url or configuring the
        /// player threw.
        /// </summary>
        public bool Play(Context context, string url)
        {
            if (Player != null)
            {
                Stop();
                Player = null;
            }

            try
            {
                global::Android.Net.Uri streamUri = global::Android.Net.Uri.Parse(url);
                Url = url;
                Player = new MediaPlayer();

                // Cleared before the new player's listeners are attached, so an error from an
                // earlier stream does not keep the spinner hidden.
                ErrorOccurred = false;

                Player.SetOnPreparedListener(this);
                Player.SetOnErrorListener(this);
                Player.SetOnCompletionListener(this);
                Player.SetOnBufferingUpdateListener(this);
                Player.SetAudioStreamType(global::Android.Media.Stream.Music);

                // Set the data source to the remote URL
                Player.SetDataSource(context, streamUri);

                // Give entirely to buffering. When done we handle what to do next
                Player.PrepareAsync();

                return true;
            }
            catch
            {
                // Shown as an error, so the spinner does not wait for a player that never starts.
                ErrorOccurred = true;
            }

            return false;
        }

        /// <summary>
        /// Converts the player's percent into a fraction from 0 to 1 (45 becomes 0.45). This
        /// matches the scale of GetProgress, so UpdateProgress can compare the two.
        /// </summary>
        public void OnBufferingUpdate(MediaPlayer mp, int percent)
        {
            BufferedAmount = percent / 100f;
        }

        /// <summary>
        /// Called when asynchronous preparation finishes; this is where playback actually starts.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {
            mp.Start();
        }

        /// <summary>
        /// Every error is reported as handled by returning true. An error code of -38 is the only
        /// one that does not set ErrorOccurred.
        /// </summary>
        public bool OnError(MediaPlayer mp, [GeneratedEnum] MediaError what, int extra)
        {
            if ((int)what != -38)
            {
                ErrorOccurred = true;
            }

            return true;
        }

        public bool HasErrorOccurred()
        {
            return ErrorOccurred;
        }

        /// <summary>
        /// No action is needed at completion, because UpdateProgress ends the timer itself once
        /// progress reaches 1.
        /// </summary>
        public void OnCompletion(MediaPlayer mp)
        {
        }

        /// <summary>
        /// Returns the playback position as a fraction of the duration; for example, 30000 ms of
        /// 120000 ms gives 0.25. It returns 0 when there is no player, when the duration is not
        /// positive, or when reading the player throws, since both values then stay at 0.
        /// </summary>
        public float GetProgress()
        {
            if (Player != null)
            {
                int currentPosition = 0;
                int duration = 0;

                try
                {
                    currentPosition = Player.CurrentPosition;
                    duration = Player.Duration;
                }
                catch
                {
                }

                if (duration > 0)
                {
                    return (float)currentPosition / duration;
                }
            }

            return 0;
        }

        /// <summary>
        /// Formats the position as minutes and seconds: 125400 ms becomes 125 s and then "2:05".
        /// With no player the result is "0:00"; a read that throws keeps the sentinel and gives
        /// "--:--".
        /// </summary>
        public string GetCurrentTime()
        {
            int currentPosition = CrazyTimeValue;

            try
            {
                currentPosition = Player == null ? 0 : Player.CurrentPosition;
            }
            catch
            {
            }

            if (currentPosition < CrazyTimeValue)
            {
                int elapsed = currentPosition / 1000;
                return String.Format("{0}:{1:00}", elapsed / 60, elapsed % 60);
            }
            else
            {
                return "--:--";
            }
        }

        /// <summary>
        /// Uses the same formatting for the total length, with minutes never split into hours:
        /// 3600000 ms becomes 3600 s and then "60:00".
        /// </summary>
        public string GetDuration()
        {
            int duration = CrazyTimeValue;

            try
            {
                duration = Player == null ? 0 : Player.Duration;
            }
            catch
            {
            }

            if (duration < CrazyTimeValue)
            {
                int seconds = duration / 1000;
                return String.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            }
            else
            {
                return "--:--";
            }
        }

        public float GetBufferedAmount()
        {
            return BufferedAmount;
        }

        /// <summary>
        /// False when there is no player or when querying its state throws.
        /// </summary>
        public bool IsPlaying()
        {
            if (Player != null)
            {
                try
                {
                    return Player.IsPlaying;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// True whenever a player object exists, even if preparation has not finished or an error
        /// was reported.
        /// </summary>
        public bool HasContent()
        {
            return (Player != null);
        }

        /// <summary>
        /// The pause event is tracked only if Pause returned without throwing. Any exception,
        /// including one from the tracking call, is swallowed.
        /// </summary>
        public void Pause()
        {
            if (Player != null)
            {
                try
                {
                    Player.Pause();
                    AnalyticsHelper.Instance.TrackItem("Pause", AnalyticsHelper.AnalyticsType.Event, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Start resumes a paused player. As with Pause, the event is tracked only after Start
        /// succeeds.
        /// </summary>
        public void ResumePlay()
        {
            if (Player != null)
            {
                try
                {
                    Player.Start();
                    AnalyticsHelper.Instance.TrackItem("Resume/Play", AnalyticsHelper.AnalyticsType.Event, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Stop is guarded so that a throwing call still lets Release free the native player.
        /// Clearing Player and Url makes HasContent false and ends the next UpdateProgress tick.
        /// </summary>
        public void Stop()
        {
            if (Player != null)
            {
                try
                {
                    Player.Stop();
                }
                catch
                {
                }

                Player.Release();
                Player = null;
                Url = null;
            }
        }

        public string getUrl()
        {
            return Url;
        }

        /// <summary>
        /// Timer callback that returns true to keep ticking and false to stop. It stops on exit,
        /// when no player exists, or once progress reaches 1.
        /// </summary>
        public bool UpdateProgress()
        {
            if (exit)
            {
                return false;
            }

            lock (this)
            {
                if (Player == null)
                {
                    return false;
                }

                // Each child view is found by its ViewIds value within the renderer's view tree.
                global::Android.Widget.ProgressBar bar = FindViewById<SeekBar>((int)ViewIds.AudioPlayerProgress);

                float progress = GetProgress();
                float buffered = GetBufferedAmount();

                // Update progress bar position and buffered percentage
                bar.Max = 1000;
                // Both values use a 0 to 1000 scale. Progress 0.25 and buffered 0.45 give 250 and
                // 450, so the buffered part is drawn ahead of the position.
                bar.Progress = (int)(progress * 1000d);
                bar.SecondaryProgress = (int)(buffered * 1000d);

                // Update control text fields
                FindViewById<TextView>((int)ViewIds.AudioPlayerCurrentTime).SetText(GetCurrentTime(), TextView.BufferType.Normal);
                FindViewById<TextView>((int)ViewIds.AudioPlayerDuration).SetText(GetDuration(), TextView.BufferType.Normal);

                // Check if we're buffered or not and change control states accordingly
                global::Android.Widget.ProgressBar spinner = FindViewById<global::Android.Widget.ProgressBar>((int)ViewIds.AudioPlayerSpinner);
                global::Android.Widget.ImageButton playPause = FindViewById<global::Android.Widget.ImageButton>((int)ViewIds.AudioPlayerPlayPause);

                // When buffered data lies ahead of the position, playback can continue, so the
                // spinner is hidden and play/pause is enabled. Otherwise the button is disabled
                // and the spinner is shown, unless an error has been recorded.
                if (buffered > progress)
                {
                    spinner.Visibility = ViewStates.Invisible;
                    playPause.Enabled = true;
                }
                else
                {
                    spinner.Visibility = HasErrorOccurred() == true ? ViewStates.Invisible : ViewStates.Visible;
                    playPause.Enabled = false;
                }

                // Change play/pause icon states
                if (IsPlaying())
                {
                    playPause.SetImageDrawable(Context.Resources.GetDrawable(global::ObtaRo.Android.Resource.Drawable.pause));
                }
                else
                {
                    playPause.SetImageDrawable(Context.Resources.GetDrawable(global::ObtaRo.Android.Resource.Drawable.play));
                }

                playPause.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());

                // If we're done, don't tick again
                if (progress >= 1.0f)
                {
                    return false;
                }

                return true;
            }
        }

        public void OnClick(global::Android.Views.View v)
        {
        }
    }
}
