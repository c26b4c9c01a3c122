/*
 * Fills a web view with HTML read from an app asset. When an element is attached, the file named
 * by its ResourceFileName is opened from the app's assets, read whole into a string, and assigned
 * as the element's HTML source.
 */
using Android.Content;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using ObtaRo;
using System.IO;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ObtaRo.WebViewFromResource), typeof(ObtaRo.Android.WebViewFromResourceRenderer))]

namespace ObtaRo.Android
{
    public class WebViewFromResourceRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            var element = (WebViewFromResource)Element;

            if (element != null)
            {
                // Open throws if no asset has this name. Disposing the StreamReader below also
                // closes this stream.
                var stream = Context.Assets.Open(element.ResourceFileName);

                string text;
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
                element.Source = new Xamarin.Forms.HtmlWebViewSource { Html = text };
            }
        }
    }
}
