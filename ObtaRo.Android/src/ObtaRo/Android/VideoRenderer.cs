/*
 * Shows a YouTube video's thumbnail image inside a web view and opens the video elsewhere when it
 * is tapped. OnElementChanged builds a white layout that holds a web view loaded with generated
 * HTML for the element's YouTubeID. It then lays a transparent button exactly over the web view. A
 * tap on that button reaches OnClick, which starts a view intent for the element's YouTubeUrl, so
 * the web view itself only displays the image.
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

//Specific for Android
using Android.Net;
using IxneZo;
using ViewIds = ObtaRo.Android.PodcastRenderer.ViewIds;

[assembly: ExportRenderer(typeof(ObtaRo.Video), typeof(ObtaRo.Android.VideoRenderer))]

namespace ObtaRo.Android
{
    /// <summary>
    /// Registered as the button's click listener rather than subscribing to the button's Click
    /// event.
    /// </summary>
    public class VideoRenderer : ViewRenderer, global::Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Holds the thumbnail page. Its id comes from PodcastRenderer's ViewIds, so the button's
        /// alignment rules can point to it.
        /// </summary>
        private global::Android.Webkit.WebView Thumbnail;  

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            var source = (Video)Element;

            // Views are built only when an element is attached. OnClick later relies on that
            // element to read YouTubeUrl.
            if (source != null)
            {
                var layout = new global::Android.Widget.RelativeLayout(Context);
                SetNativeControl(layout);

                layout.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());

                Thumbnail = new global::Android.Webkit.WebView(Context);
                Thumbnail.SetBackgroundColor(Xamarin.Forms.Color.Black.ToAndroid());
                Thumbnail.Id = (int)ViewIds.VideoThumbnail;

                global::Android.Widget.RelativeLayout.LayoutParams thumbnailParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    global::Android.Widget.LinearLayout.LayoutParams.MatchParent,
                    global::Android.Widget.LinearLayout.LayoutParams.MatchParent);

                // The white layout shows through the 2-pixel margin around the thumbnail, which
                // forms a thin frame.
                thumbnailParams.SetMargins(2, 2, 2, 2);
                thumbnailParams.AddRule(LayoutRules.AlignParentTop);
                thumbnailParams.AddRule(LayoutRules.AlignParentLeft);
                Thumbnail.LayoutParameters = thumbnailParams;
                layout.AddView(Thumbnail);

                // Plugins and JavaScript are switched on, and the wide viewport with overview mode
                // scales the page to the view's width.
                WebSettings webSettings = Thumbnail.Settings;
                webSettings.SetPluginState(WebSettings.PluginState.On);
                webSettings.JavaScriptEnabled = true;
                webSettings.UseWideViewPort = true;
                webSettings.LoadWithOverviewMode = true;

                //Set the client
                WebChromeClient client = new WebChromeClient();
                Thumbnail.SetWebChromeClient(client);

                // The page puts the thumbnail at full width inside an inline-block container. The
                // container's :before pseudo-element covers it completely at z-index 10, with an
                // embedded image drawn centered and unrepeated over the thumbnail. The element's
                // YouTubeID is inserted directly into the thumbnail's image path.
                string contentHTML = "<head>\n" +
                "<style>\n" +
                "  .youtube {\n" +
                "    position: relative;\n" +
                "    display: inline-block;\n" +
                "    width: 100%;\n" +
                "}\n" +
                ".youtube:before {\n" +
                "    content: \"\";\n" +
                "    position: absolute;\n" +
                "    width: 100%;\n" +
                "    height: 100%;\n" +
                "    z-index: 10;\n" +
                "    background: transparent \n" +
                "    url('data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAGAAAABgCAYAAADimHc4AAAABmJLR0QA/wD/AP+gvaeTAAAACXBIWXMAAAsSAAALEgHS3X78AAAAB3RJTUUH3gwJERAO7IaDZQAACYBJREFUeNrtnWuMVVcVx3/3OANMaAEDFZ2ZNlOosQgJ0qitpma0YwJCggoOHxpLS0GkqY+0+kFTW2pikyYaH0kDldZ37Ado8RWxNmGEhGAQpaWhpaFYbu0wzbSMMDBA53WXH/Y65nDncdd53XvunftPTpqSO/vs/V9n77322mv/d05EyCjmA0uBJcANQBvQAswD5gLTi34/CPQBZ4DTQB44CRwDjgK9WWxkLkMGaAZWAB3Ax5XwJJEHDgJ7gWeBnroBYAGwDugEbirzu48Au4CdwGtTyQCNwBpgM3BbRnpfF7AD2A0M16oBrgK2AF8HWjM673QDPwEeBwZqxQAzgHuAB3TyrAb0AY8A24F3qtkAa4EfpDChlgt54JvAM9VmgOu0G3+G2sBfdPj8T9IFeylUdiPwcg2Rj7blZW1bZnvALODnOuykhV6dKPuAy0C//vtsoEnnmFZdxKWFZ4C7gfNZMsBi4HfA+xNs6EvAAeCQrmSPK+kWNAGLdCV9M3Cr1jEpvAp8XutYcQMs1wXN1THLKQD7dGH0Z/3Sk0QrsEoXfp9MYPi9oAvIv8YqRUTiPBtEZETioVtEHhSR5ph1CfM06zu7Y9Z9RDmIXJc4jbg3ZuVPishdIjKtjMQXP9O0DidjtuXechsgDvlvichmEWmoIPHFT4PW6a1yGyHqsBMFBRHZLiKzM0R88TNb61iI2MYNaRtgecQx/3URac8w8cVPu9Y5ypywPMy7wnhBi4G/R/B2/gjcCZyrssXXHOBXwOoI3tHHrC6q1RWbpX5+WPIfBj43Dvm3qOuaB05pGLgDmJYhA5zTuj8c8u+uVq5mJemGPh2yKw6JyPoJyrpFRM6IyKh2Wf+5LCLPiciSDA5J67VNYfB0UnPAxgjkr56kvH9NMMmN6r9fFJEficjcjBlhdQQjbIxrgOtEZCBB8ikxiRcCPeN1EdkkIjOr2AgDymFkA+wJafH1hkYMGl3WUW3sYRH5tIg0Zmg4CoM9UQ2wNuSLthob0B9y7TAqIpdE5E8isjAjRtgakpu1YQ0wQ0ROhXjBH0QkF8IAhZBG8A1xTmM4cypsgJy22YpTyqnZAPeFXGSFISSsAcabH06IyB0i0lRBI8wJuVi7z7oQu0r9c8sGugCfAvaH8JP71VfORQ3g6jMMHNYsixc0nF1utAN/M7alT/fGB0otxLaEyF74aUjyE9lE0no34jLoDgDbEtiPiIL9yoEFc5XbSTdkGnFZYpa8nbd1B6w/ZKXj9oDi3uD/9yzwXQ0fnC+jEWbrDtk1ht9247IBhyfqAWuwJU19JwL5afQG/3k38ENc/ucqoKFMdehXLqy7cmsm6wF7saUL/hu4ERiJWOGkesBk88NzwP1a17SzzxqAV4CFht92adxrTA9YgD1X83sRyS9Xj2jUXnAU+DEupT1NjCgnFtymXI8xwDpjAaeBpzIcRvYn6RwuLfIr6iVtSjna+pRyY8G68QzQGcLzGaqCeH7QEO9TT2m/ek7vSuF9QyE8os7iOaDZaL0CcC3xDjekOQeUqrs/P3QBXyX5cwHNwBvGfZYWoMf/4QrjC/aRkZMlEeDplz8dl2r4ArAVl8SVFHqUIwtWBIegDuMf7aT64fe8mcCDOlF/VifuJGDlqCM4BJ3ClkJ+LfEz1io1BE3mto7gjizdD/wDGI1RZqsOQ6WQB673cImsFvJfIvl0wSy5rR/VddAOrPu5E692LRvybcB8D5fAasEBahPB1fQM4C4NLWzS/48CK1dLPdw5XAsOUdsIGmIe7njSYQ0dhDWElaslHu4QtAVHmRrIBTymD+oCa7eGXnIJc3WDh/381nGmFoJh7+XAP4FH1XtKiqs2TxcEpdCL/XBErcFfTTfhDuy9AtxRwm29jE0aocXDFqjqZmojGNZoBp4EHithBAtn8zxsu1991FE8LN0JbIjJ2VyPsaojE3WpOq40RCPjbDGG5Gy6NTm3v875GBSA98blzKvzGKsXvJ3EDG/B7DrfV8APaz8WlzMPpzRVCk11zv9PfAG3+bINeCImZ4OedbauE09Bnx4NT3wjAc76PJzGWim01onnAk755UZgT0KcnfGwbUXOn4LDkL9XMAj8HlgGfAu4aByyLXoVpz3cxoAFi6bgV/8iLvf1C7hNKxLmKu/hpB0tWDoFyPeJ/68uspYRLQxv5eqkh9PVtODmGv/iR3V42YbLeX0yRplWro41YI9d31qj5KM+/T7ga8CJBMq1cnXUw4VNLfPA4hryhoLj/GvASlyaSBLkt2LTJsoDvf5K+KCx8FU1NM73A9/G7Qh2JVi+laODwVDEXuMfraviL150nL8E/Fb9+e+n8C4rR3thaqQmBsk/pOP88ym9K3JqYg8uMakUPFJQDizDOP8mTuPtEymSj3JjIf+I/xEHf7zL+JIvky1RjcmIH9DwwfU4Hbo0MU25sWBX8Iv2Yc1pbAFuzzj5fvjgQxo+KIcg9+3YEhyu4LpWjihJ4HkedyijnIlkiRxRApcXacFCnHhpVr540fDBF4GPUP4svruN5I/huFqPqQa/+EvAL4GHqIwqV6LHVIdx+vkWXIPLFKtU+GAIdxXJh9W1rJQk2qNG8lFuhyfrAZBdqYLgV/8q8CUqn7GdilTBAO7yAgtywK9xAnflCB+c0/DBogyQP0fbbv2QHmG8WzkyLldTUHWUCyLyhIi8JyN6QanL1aQt2FQwagQNiUhXBoX8UhdsSlOy7Kzq/pTSBHpDRFZlVEGxLJJlaYn2HZjAAD7xZ0XkoQxpxFVUtC8N2coPiMibSvawPkMicl5EfiMiLRmVM66IbGUawq2+EX4hIsdF5EUR2SEiyzKsJV1R4VZEZJbqtEmEiTkn1SPaPZ63szVCu08oZ3Xx7ph+fmbEu9ECOwl/inw1LvOivYrIb9c6hyV/VDmyX+5Tv8Chui5wqF9hkoErTOqX+GTgEp/6NVYJXWNVv8gtOhK5yK1+lWE0ZOoqQx/1yzwrbAAfG3XrbSa1hYs4ofCfJVlo/UJnG6rqQme0oitxR3vyVUx8XtuwMg3y0+wBQcwA7gEeoHqOu/bpHu524J00X1QOAwSzLbboOJrVgx7dOn89Pu4GepUbwEcj7qDzZuxi4WmjC5extpvy5JFW1ABBLNCFUSdwU5nffUQXkDtJXsK4agwQRDPunFYHTmC7LYUJ9SAuAflZMiLBnCUDFGO+rmSX4M5xteHSv+fpZF4sNDWok+cZ3GmfPO4M9DFdSfdmsZH/A+JlCT6ozqvKAAAAAElFTkSuQmCC')\n" +
                "\n" +
                "    center \n" +
                "    center \n" +
                "    no-repeat;\n" +
                "}\n" +
                "\n" +
                ".youtube img\n" +
                "{\n" +
                "  width: 100%;\n" +
                "}\n" +
                "\n" +
                "</style>\n" +
                "</head>\n" +
                "<div class=\"youtube\">\n" +
                "    <img src=\"http://img.youtube.com/vi/" + source.YouTubeID + "/hqdefault.jpg\" />\n" +
                "</div>";


                // Loads the generated markup directly as text/html, with no encoding argument.
                Thumbnail.LoadData(contentHTML, "text/html", null);

                // A transparent button placed over the thumbnail, so the button receives taps
                // instead of the web view.
                var button = new global::Android.Widget.Button(Context);
                button.SetBackgroundColor( Xamarin.Forms.Color.Transparent.ToAndroid());

                global::Android.Widget.RelativeLayout.LayoutParams buttonParams = new global::Android.Widget.RelativeLayout.LayoutParams(
                    global::Android.Widget.LinearLayout.LayoutParams.MatchParent,
                    global::Android.Widget.LinearLayout.LayoutParams.MatchParent);

                // Aligning all four edges to the thumbnail's id makes the button cover exactly the
                // thumbnail's area inside its margins.
                buttonParams.AddRule(LayoutRules.AlignLeft, (int)ViewIds.VideoThumbnail);
                buttonParams.AddRule(LayoutRules.AlignBottom, (int)ViewIds.VideoThumbnail);
                buttonParams.AddRule(LayoutRules.AlignRight, (int)ViewIds.VideoThumbnail);
                buttonParams.AddRule(LayoutRules.AlignTop, (int)ViewIds.VideoThumbnail);
                button.LayoutParameters = buttonParams;

                layout.AddView(button);

                button.Clickable = true;
                button.Enabled = true;
                button.SetOnClickListener(this);

            }
        }

        /// <summary>
        /// Builds a view intent for the element's YouTubeUrl, so whatever activity handles that URI
        /// opens the video. The force_fullscreen boolean extra is passed along for the receiving
        /// activity to read.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            var source = (Video)Element;
            var intent = new Intent(Intent.ActionView,global::Android.Net.Uri.Parse(source.YouTubeUrl));
            intent.PutExtra("force_fullscreen",true);
            Context.StartActivity(intent);
        }
    }
}
