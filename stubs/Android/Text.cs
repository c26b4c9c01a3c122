// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls. Spanned text is a
// string with a list of spans; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
	public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18 }

	public interface ISpanned : ICharSequence
	{
	}

	public class SpannableStringBuilder : Java.Lang.Object, ISpanned
	{
		internal class Span { public Java.Lang.Object What; public int Start, End; public SpanTypes Flags; }

		internal readonly string Text;
		internal readonly List<Span> Spans = new List<Span> ();

		internal SpannableStringBuilder (string text) { Text = text; }

		public SpannableStringBuilder (ICharSequence text)
		{
			Text = text.ToString ();
			if (text is SpannableStringBuilder s)
				Spans.AddRange (s.Spans.Select (p => new Span { What = p.What, Start = p.Start, End = p.End, Flags = p.Flags }));
		}

		public int Length () => Text.Length;

		/// <summary>Like Android's: a start or end outside 0..Length, or an end before the start, throws.</summary>
		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end < 0 || start > Text.Length || end > Text.Length || end < start)
				throw new IndexOutOfBoundsException ("setSpan (" + start + " ... " + end + ") " + (end < start ? "has end before start" : start < 0 || end < 0 ? "starts before 0" : "ends beyond length " + Text.Length));
			Spans.RemoveAll (p => p.What == what);
			Spans.Add (new Span { What = what, Start = start, End = end, Flags = flags });
		}

		public Java.Lang.Object [] GetSpans (int start, int end, Class type) =>
			Spans.Where (p => p.End >= start && p.Start <= end && type.Type.IsInstanceOfType (p.What)).Select (p => p.What).ToArray ();

		public int GetSpanStart (Java.Lang.Object what) => Spans.FirstOrDefault (p => p.What == what)?.Start ?? -1;

		public int GetSpanEnd (Java.Lang.Object what) => Spans.FirstOrDefault (p => p.What == what)?.End ?? -1;

		public SpanTypes GetSpanFlags (Java.Lang.Object what) => Spans.FirstOrDefault (p => p.What == what)?.Flags ?? 0;

		public override string ToString () => Text;
	}

	public static class Html
	{
		/// <summary>Plain text of the HTML (tags dropped, breaks as new lines) with sub/sup spans.</summary>
		public static ISpanned FromHtml (string source)
		{
			// Only br, closing p and div, sub and sup are handled; other tags, such as b, i or a,
			// add no span, whereas Android styles them.
			var text = new StringBuilder ();
			var open = new Stack<(string, int)> ();
			var spans = new List<(Java.Lang.Object, int, int)> ();
			foreach (Match m in Regex.Matches (source ?? "", "<(/?)([a-zA-Z0-9]+)[^>]*>|[^<]+|<")) {
				if (!m.Groups [2].Success) {
					text.Append (WebUtility.HtmlDecode (m.Value));
					continue;
				}
				var tag = m.Groups [2].Value.ToLowerInvariant ();
				if (tag == "br" || (m.Groups [1].Value == "/" && (tag == "p" || tag == "div")))
					text.Append ('\n');
				else if (tag == "sub" || tag == "sup") {
					if (m.Groups [1].Value == "")
						open.Push ((tag, text.Length));
					else if (open.Count > 0) {
						var (t, start) = open.Pop ();
						spans.Add ((t == "sub" ? new Style.SubscriptSpan () : new Style.SuperscriptSpan (), start, text.Length));
					}
				}
			}
			var result = new SpannableStringBuilder (text.ToString ().TrimEnd ('\n'));
			foreach (var (what, start, end) in spans)
				result.SetSpan (what, System.Math.Min (start, result.Length ()), System.Math.Min (end, result.Length ()), SpanTypes.InclusiveExclusive);
			return result;
		}
	}

	public class TextPaint : Android.Graphics.Paint
	{
		public int LinkColor { get; set; }
		public bool UnderlineText { get; set; }
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public abstract class ClickableSpan : CharacterStyle
	{
		public abstract void OnClick (Android.Views.View widget);

		/// <summary>
		/// Empty here, whereas Android's sets the paint to its link colour and underlines the text.
		/// </summary>
		public virtual void UpdateDrawState (TextPaint ds) { }
	}

	public class SubscriptSpan : CharacterStyle
	{
	}

	public class SuperscriptSpan : CharacterStyle
	{
	}

	public class RelativeSizeSpan : CharacterStyle
	{
		public RelativeSizeSpan (float proportion) { SizeChange = proportion; }

		public float SizeChange { get; }
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod
	{
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod ();
	}
}
