// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls. The player plays
// nothing; it keeps position, duration and playing state on the UI loop's clock.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.Media
{
	public enum Stream { Music = 3 }

	public enum MediaError { Unknown = 1 }

	public class MediaPlayer : Java.Lang.Object
	{
		public interface IOnBufferingUpdateListener { void OnBufferingUpdate (MediaPlayer mp, int percent); }
		public interface IOnPreparedListener { void OnPrepared (MediaPlayer mp); }
		public interface IOnErrorListener { bool OnError (MediaPlayer mp, MediaError what, int extra); }
		public interface IOnCompletionListener { void OnCompletion (MediaPlayer mp); }

		/// <summary>Stand-in: length given to every source, and the sources set (a test reads them).</summary>
		public static int SourceDuration = 180000;
		public static readonly List<string> DataSources = new List<string> ();

		IOnBufferingUpdateListener buffering;
		IOnPreparedListener prepared;
		int position;
		long startedAt;
		bool released;

		public bool IsPlaying { get; private set; }

		public int Duration { get; private set; }

		public int CurrentPosition => IsPlaying ? (int)Math.Min (Duration, position + UiLoop.Main.Now - startedAt) : position;

		public void SetOnPreparedListener (IOnPreparedListener listener) => prepared = listener;
		public void SetOnErrorListener (IOnErrorListener listener) { }
		public void SetOnCompletionListener (IOnCompletionListener listener) { }
		public void SetOnBufferingUpdateListener (IOnBufferingUpdateListener listener) => buffering = listener;
		public void SetAudioStreamType (Stream streamtype) { }

		public void SetDataSource (Android.Content.Context context, Android.Net.Uri uri)
		{
			DataSources.Add (uri.ToString ());
			Console.WriteLine ("[android] media source: " + uri);
		}

		public void PrepareAsync ()
		{
			UiLoop.Main.Post (() => {
				if (released)
					return;
				Duration = SourceDuration;
				buffering?.OnBufferingUpdate (this, 100);
				prepared?.OnPrepared (this);
			});
		}

		public void Start ()
		{
			if (!IsPlaying) {
				startedAt = UiLoop.Main.Now;
				IsPlaying = true;
			}
		}

		public void Pause ()
		{
			position = CurrentPosition;
			IsPlaying = false;
		}

		public void Stop () => Pause ();

		public void Release ()
		{
			Pause ();
			released = true;
		}
	}
}
