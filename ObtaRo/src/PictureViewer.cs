/*
 * Shows an image full screen over a given RelativeLayout. The static entry point may first show a
 * network warning and then builds a viewer with a loading spinner, the image loaded without
 * caching from a resized-image URL, and a close cross. The cross and the app-wide back action both
 * run the same close routine. It cancels the load, raises Closed so the target is hidden, and
 * removes the viewer from its parent. Opening an image and closing the viewer both record page
 * views in analytics.
 */
using System;
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
    public class PictureViewer : RelativeLayout
    {
        public const double BorderPadding = 20;

		private Image picture;

		public static void OpenPictureViewer (string picture, RelativeLayout target, double controlSize, 
			AppGeneral.ImageSize size = AppGeneral.ImageSize.Small)
		{
			// On iOS a Small request is raised to Original; other sizes, and all sizes on other
			// platforms, pass through unchanged.
			if (size == AppGeneral.ImageSize.Small && Device.OS == TargetPlatform.iOS) {
				size = AppGeneral.ImageSize.Original;
			}

			// Until the network warning has been shown, the viewer opens only if the user confirms
			// it. If the user declines, nothing opens and nothing is tracked.
			if (!UserSettings.Instance.NetworkWarningShown) {
				NetworkWarning.Open (i18n.Translate ("warn.picture"), target, controlSize).Closed += (bool ok) => {
					if (ok) {
						_OpenPictureViewer (picture, target, controlSize, size);
					}
				};
			} else {
				_OpenPictureViewer (picture, target, controlSize, size);
			}
		}

		private static void _OpenPictureViewer(string picture, RelativeLayout target, double controlSize,
			AppGeneral.ImageSize size)
		{
			// With a null picture or target no viewer is built, but the analytics step below still
			// runs when picture has text. The target is made visible here and hidden again through
			// the viewer's Closed event.
			if (picture != null && target != null) {
				PictureViewer view = new PictureViewer (controlSize, 
										new Uri(AppGeneral.ResizedImageURL (picture, size)));
				target.Children.Add (view,
					Constraint.Constant (0),
					Constraint.Constant (0),
					RelativeConstraint.layout_match_parent_width (), 
					RelativeConstraint.layout_match_parent_height ());
				target.IsVisible = true;
				target.ForceLayout ();

				view.Closed += () => {
					target.IsVisible = false;
				};
			}

            // track analytics
            if (!String.IsNullOrWhiteSpace(picture)) 
            {
                // The tracked name is the last path segment; for example, "images/gold.jpg" gives
                // "gold.jpg".
                var arr = picture.Split('/');
                if (arr.Length>0) 
                {
                    var name = arr[arr.Length-1];

                    // The details-view flag is cleared while the image page view is recorded, then
                    // restored, so the flag keeps its earlier value.
                    var wasDetailsView = AnalyticsHelper.Instance.IsDetailsView();
                    if (wasDetailsView) 
                    {
                        AnalyticsHelper.Instance.IsDetailsView(false);
                    }
                    
                    AnalyticsHelper.Instance.TrackItem("Image " + name, AnalyticsHelper.AnalyticsType.ViewPage);

                    if (wasDetailsView) 
                    {
                        AnalyticsHelper.Instance.IsDetailsView(true);
                    }
                }
            }
		}

        public event SlideInMenu.ClosedHandler Closed;

        private PictureViewer(double controlSize, Uri imageUri)
        {
            // All control sizes come from controlSize. For example, 30 gives a cross of 42, a
            // spinner of 84 and a close button of 54.6.
            double crossSideLength = controlSize * 1.4;

            // Put grey behind
            BackgroundColor = AppGeneral.HomeBackgroundGrey;

            // Put a spinnner just in case needed
            ActivityIndicator spinner = new ActivityIndicator
            {
                Color = Color.White,
                IsRunning = true,
            };
            spinner.IsEnabled = true;
            double spinSize = crossSideLength * 2.0;
            Children.Add (spinner, 
                RelativeConstraint.layout_centerInParentWidth (spinSize), 
                RelativeConstraint.layout_centerInParentHeight (spinSize),
                Constraint.Constant (spinSize), Constraint.Constant (spinSize));

            // Put image in
            picture = new Image();
            picture.BackgroundColor = Color.Transparent;
            picture.Source = new UriImageSource {
                Uri = imageUri,
                CachingEnabled = false,
            };
            // The image is inset by BorderPadding on every side. The spinner added earlier sits
            // behind it in the centre while the image loads.
            Children.Add (new GestureContainer { Content = picture },
                    Constraint.Constant (BorderPadding), 
                    Constraint.Constant (BorderPadding), 
                    RelativeConstraint.layout_match_parent_width (BorderPadding*2), 
                    RelativeConstraint.layout_match_parent_height (BorderPadding*2));

            // Put home button in
            SelectorButton close = new SelectorButton ("crossWithDropShadow", crossSideLength);
            close.A11y = i18n.Translate ("buttons.cross");
            close.BackgroundColor = Color.Transparent;
            Children.Add(close, RelativeConstraint.layout_align_parent_right(crossSideLength*1.3, BorderPadding), 
                Constraint.Constant (BorderPadding),
                Constraint.Constant (crossSideLength*1.3), Constraint.Constant (crossSideLength*1.3));
            // onBackPressed does not remove itself from the back list, so the cross removes it
            // here after closing.
            close.Clicked += (sender, e) => {
                onBackPressed ();
                AppGeneral.Instance.BackActionList.Remove(onBackPressed);
            };

            // Enable closing on back button
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
        }

        private void onBackPressed() 
        {
            // The pending download is cancelled before the source is cleared, so a late load does
            // not arrive for a viewer that is being removed.
            if (picture.Source != null) {
                picture.Source.Cancel ();
                picture.Source = null;
            }
            // Raising Closed lets the opener hide the target layout before the viewer removes
            // itself from its parent.
            if (Closed != null) {
                Closed ();
            }
            if (Parent != null) {
                ((RelativeLayout)Parent).Children.Remove (this);
            }

            // track analytics
            AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
            // Runs after the main page view is recorded, so the details-view flag ends up cleared
            // no matter what state it had before.
            AnalyticsHelper.Instance.IsDetailsView(false);
        }

    }
}
