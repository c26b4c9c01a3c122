// Stand-in for Xamarin.Forms.Platform.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls.
// Renderers get their element, its property changes and its size in pixels; nothing is drawn.
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable
	{
		VisualElement Element { get; }

		AView View { get; }

		void SetElement (VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs (TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
	{
		public VisualElementChangedEventArgs (VisualElement oldElement, VisualElement newElement) : base (oldElement, newElement) { }
	}

	/// <summary>Links a renderer to its element: property changes, and the element's bounds as the view's (in pixels).</summary>
	class Link
	{
		readonly AView view;
		readonly Action<object, PropertyChangedEventArgs> changed;
		VisualElement element;

		public Link (AView view, Action<object, PropertyChangedEventArgs> changed)
		{
			this.view = view;
			this.changed = changed;
		}

		public void Set (VisualElement e)
		{
			if (element != null)
				element.PropertyChanged -= OnChanged;
			element = e;
			if (e != null) {
				e.PropertyChanged += OnChanged;
				Platform.SetRenderer (e, (IVisualElementRenderer)view);
				e.IsPlatformEnabled = true;
			}
		}

		public void Bounds ()
		{
			if (element == null)
				return;
			double d = view.Resources.DisplayMetrics.Density;
			view.Enabled = element.IsEnabled;
			view.Visibility = element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
			view.Layout ((int)(element.X * d), (int)(element.Y * d), (int)((element.X + Math.Max (0, element.Width)) * d), (int)((element.Y + Math.Max (0, element.Height)) * d));
		}

		void OnChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Width" || e.PropertyName == "Height" || e.PropertyName == "X" || e.PropertyName == "Y"
				|| e.PropertyName == VisualElement.IsEnabledProperty.PropertyName || e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
				Bounds ();
			changed (sender, e);
		}
	}

	public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		readonly Link link;

		protected VisualElementRenderer () : base (Forms.Context)
		{
			link = new Link (this, (s, e) => OnElementPropertyChanged (s, e));
		}

		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public AView View => this;

		public void SetElement (VisualElement element)
		{
			var old = Element;
			Element = (TElement)element;
			link.Set (element);
			OnElementChanged (new ElementChangedEventArgs<TElement> (old, Element));
			link.Bounds ();
		}

		protected virtual void OnElementChanged (ElementChangedEventArgs<TElement> e) { }

		protected virtual void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) { }
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		public TNativeView Control { get; private set; }

		protected void SetNativeControl (TNativeView control)
		{
			Control = control;
			RemoveAllViews ();
			AddView (control);
			control.Layout (0, 0, Width, Height);
			control.Enabled = Element.IsEnabled;
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh) => Control?.Layout (0, 0, w, h);

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (Control != null && e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
				Control.Enabled = Element.IsEnabled;
		}
	}

	public class ViewRenderer : ViewRenderer<View, AView>
	{
	}

	/// <summary>For views with no registered renderer.</summary>
	public class DefaultRenderer : VisualElementRenderer<VisualElement>
	{
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (new global::Android.Widget.TextView (Context));
			UpdateText ();
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName
				|| e.PropertyName == Label.TextColorProperty.PropertyName || e.PropertyName == Label.FontSizeProperty.PropertyName)
				UpdateText ();
		}

		void UpdateText ()
		{
			// Formatted text is flattened to its plain string here, whereas Xamarin.Forms keeps
			// each span's own font and colour.
			Control.Text = Element.FormattedText?.ToString () ?? Element.Text;
			Control.SetTextSize (global::Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
			if (Element.TextColor != Color.Default)
				Control.SetTextColor (Element.TextColor.ToAndroid ());
		}
	}

	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null) {
				SetNativeControl (new global::Android.Widget.Button (Context));
				Control.Click += (s, a) => ((IButtonController)Element)?.SendClicked ();
			}
			Control.Text = Element.Text;
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (e.PropertyName == Button.TextProperty.PropertyName)
				Control.Text = Element.Text;
		}
	}

	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>, IWebViewDelegate
	{
		protected override void OnElementChanged (ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (new global::Android.Webkit.WebView (Context));
			Element.Source?.Load (this);
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (e.PropertyName == WebView.SourceProperty.PropertyName)
				Element.Source?.Load (this);
		}

		public void LoadHtml (string html, string baseUrl) => Control.LoadDataWithBaseURL (baseUrl, html, "text/html", "UTF-8", null);

		public void LoadUrl (string url) => Control.LoadUrl (url);
	}

	public class ScrollViewRenderer : AndroidX.Core.Widget.NestedScrollView, IVisualElementRenderer
	{
		readonly Link link;

		public ScrollViewRenderer () : base (Forms.Context)
		{
			link = new Link (this, (s, e) => { });
		}

		public VisualElement Element { get; private set; }

		public AView View => this;

		public void SetElement (VisualElement element)
		{
			var old = Element;
			if (old is IScrollViewController oldController)
				oldController.ScrollToRequested -= OnScrollToRequested;
			Element = element;
			link.Set (element);
			if (element is IScrollViewController controller)
				controller.ScrollToRequested += OnScrollToRequested;
			OnElementChanged (new VisualElementChangedEventArgs (old, element));
			link.Bounds ();
		}

		protected virtual void OnElementChanged (VisualElementChangedEventArgs e) { }

		/// <summary>
		/// The animation flag of the request is not read here: the view always jumps to the spot
		/// and scroll finished is sent at once, whereas Xamarin.Forms can animate the scroll first.
		/// </summary>
		void OnScrollToRequested (object sender, ScrollToRequestedEventArgs e)
		{
			var controller = (IScrollViewController)Element;
			var p = e.Mode == ScrollToMode.Element ? controller.GetScrollPositionForElement ((VisualElement)e.Element, e.Position) : new Point (e.ScrollX, e.ScrollY);
			double d = Resources.DisplayMetrics.Density;
			ScrollTo ((int)(p.X * d), (int)(p.Y * d));
			controller.SetScrolledPosition (p.X, p.Y);
			controller.SendScrollFinished ();
		}
	}

	/// <summary>Creates renderers for elements: at SetPage for the whole page and for every element added later.</summary>
	public static class Platform
	{
		public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached ("Renderer", typeof (IVisualElementRenderer), typeof (Platform), null);

		public static IVisualElementRenderer GetRenderer (VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue (RendererProperty);

		public static void SetRenderer (VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue (RendererProperty, value);

		public static IVisualElementRenderer CreateRendererWithContext (VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer> (element) ?? new DefaultRenderer ();
			renderer.SetElement (element);
			return renderer;
		}

		/// <summary>Gives root and all below it a renderer, now and whenever an element is added.</summary>
		internal static void Attach (VisualElement root)
		{
			root.DescendantAdded += (s, e) => Fill (e.Element as VisualElement);
			Fill (root);
		}

		/// <summary>After the element's measure is invalidated, runs relayout once on the loop, however often it was invalidated meanwhile.</summary>
		internal static void RelayoutWhenInvalidated (VisualElement view, Action relayout)
		{
			bool pending = false;
			view.MeasureInvalidated += (s, e) => {
				if (pending)
					return;
				pending = true;
				UiLoop.Main.Post (() => {
					pending = false;
					relayout ();
				});
			};
		}

		static void Fill (VisualElement root)
		{
			if (root == null)
				return;
			foreach (var e in new Element [] { root }.Concat (root.Descendants ()).OfType<VisualElement> ().ToList ())
				if (GetRenderer (e) == null)
					CreateRendererWithContext (e, Forms.Context);
		}
	}

	public static class RendererFactory
	{
		/// <summary>A renderer for a view hosted by native code: laid out at the size it asks for.</summary>
		public static IVisualElementRenderer GetRenderer (VisualElement view)
		{
			Platform.Attach (view);
			Platform.RelayoutWhenInvalidated (view, () => LayOut (view));
			LayOut (view);
			return Platform.GetRenderer (view);
		}

		static void LayOut (VisualElement view)
		{
			var size = view.Measure (view.WidthRequest >= 0 ? view.WidthRequest : double.PositiveInfinity, view.HeightRequest >= 0 ? view.HeightRequest : double.PositiveInfinity).Request;
			view.Layout (new Rectangle (0, 0, size.Width, size.Height));
		}
	}

	/// <summary>Images are blank placeholders.</summary>
	public class FileImageSourceHandler
	{
		/// <summary>
		/// The image source, context and token are ignored here and a 32x32 bitmap comes back at
		/// once, whereas Xamarin.Forms decodes the file the source names.
		/// </summary>
		public Task<global::Android.Graphics.Bitmap> LoadImageAsync (ImageSource imagesource, Context context, CancellationToken cancelationToken = default (CancellationToken)) =>
			Task.FromResult (global::Android.Graphics.Bitmap.CreateBitmap (32, 32, global::Android.Graphics.Bitmap.Config.Argb8888));
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		/// <summary>Makes page the app's main page, lays it out at the screen size in dp and gives every element its renderer.</summary>
		public void SetPage (Page page)
		{
			Console.WriteLine ("[android] page set: " + page.GetType ().FullName);
			new Xamarin.Forms.Application { MainPage = page };
			var dm = Resources.DisplayMetrics;
			var bounds = new Rectangle (0, 0, dm.WidthPixels / dm.Density, dm.HeightPixels / dm.Density);
			Platform.Attach (page);
			page.Layout (bounds);
			Platform.RelayoutWhenInvalidated (page, page.ForceLayout);
			((IPageController)page).SendAppearing ();
		}
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid (this Color self) =>
			self.IsDefault ? global::Android.Graphics.Color.Transparent : global::Android.Graphics.Color.Argb ((int)(255 * self.A), (int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B));
	}

	public static class FontExtensions
	{
		/// <summary>
		/// Font attributes such as bold or italic are ignored here, whereas Xamarin.Forms builds
		/// the typeface with that style.
		/// </summary>
		public static global::Android.Graphics.Typeface ToTypeface (this Font self) =>
			string.IsNullOrEmpty (self.FontFamily) ? global::Android.Graphics.Typeface.SansSerif : global::Android.Graphics.Typeface.CreateFromAsset (Forms.Context.Assets, self.FontFamily);

		public static float ToScaledPixel (this Font self) =>
			(float)(self.UseNamedSize ? Device.GetNamedSize (self.NamedSize, typeof (Label)) : self.FontSize);
	}
}
