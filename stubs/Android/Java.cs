// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		object value;

		public Object () { }

		Object (object value) { this.value = value; }

		public static implicit operator Object (int value) => new Object (value);

		public static explicit operator int (Object value) => (int)value.value;

		public void Dispose () { Dispose (true); }

		protected virtual void Dispose (bool disposing) { }

		public override string ToString () => value?.ToString () ?? base.ToString ();
	}

	public class Class : Object
	{
		public Type Type { get; private set; }

		public static Class FromType (Type type) => new Class { Type = type };
	}

	/// <summary>As Android throws for a span or index outside the text (e.g. SetSpan with a negative start).</summary>
	public class IndexOutOfBoundsException : System.Exception
	{
		public IndexOutOfBoundsException (string message) : base (message) { }
	}

	public static class JavaSystem
	{
		/// <summary>Milliseconds of the stand-in's clock (virtual time, see Android.StandIn.UiLoop).</summary>
		public static long CurrentTimeMillis () => 1700000000000L + Android.StandIn.UiLoop.Main.Now;

		/// <summary>Ends the run: the UI loop stops (the process is left alone).</summary>
		public static void Exit (int status)
		{
			Console.WriteLine ("[android] JavaSystem.Exit(" + status + ")");
			Android.StandIn.UiLoop.Main.Quit ();
		}
	}
}

namespace Java.Lang
{
	public interface ICharSequence
	{
		int Length ();
	}

	public class String : Object, ICharSequence
	{
		readonly string value;

		public String (string value) { this.value = value; }

		public int Length () => value.Length;

		public override string ToString () => value;
	}
}
