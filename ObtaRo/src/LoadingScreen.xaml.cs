/*
 * Builds a loading page that fills TopContainer with a splash image and a centred white caption,
 * chosen by platform and device. Android and tablets each use their own image and return early.
 * Other devices pick an image by usable width and turn it a quarter turn to fill the screen.
 */
using Xamarin.Forms;

using GC_XamarinLib;

namespace ObtaRo
{
	public partial class LoadingScreen : ContentPage
	{
		public LoadingScreen()
		{
			InitializeComponent ();

			Image loadingImage = new Image ()
			{
				Aspect = Aspect.AspectFill
			};

			Label label = new Label ()
			{
				Text = "Loading, please wait...",
				XAlign = TextAlignment.Center,
				TextColor = Color.White
			};

			// Android is tested first, so an Android tablet takes this branch rather than the
			// tablet one.
			if (Device.OS == TargetPlatform.Android)
			{
				loadingImage.Source = "loading";
				TopContainer.Children.Add (loadingImage, Constraint.Constant (0), Constraint.Constant (0),
					RelativeConstraint.layout_match_parent_width (-26), RelativeConstraint.layout_match_parent_height ());

				label.FontSize = 20;
				TopContainer.Children.Add (label, Constraint.Constant (0), Constraint.RelativeToParent (parent => parent.Height * 0.9), RelativeConstraint.layout_match_parent_width (), null);
				return;
			}

			if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
			{
				loadingImage.Source = "Default-Landscape@2x~ipad";
				TopContainer.Children.Add (loadingImage, Constraint.Constant (0), Constraint.Constant (0),
					RelativeConstraint.layout_match_parent_width (-26), RelativeConstraint.layout_match_parent_height ());

				label.FontSize = 20;
				TopContainer.Children.Add (label, Constraint.Constant (0), Constraint.RelativeToParent (parent => parent.Height * 0.8), RelativeConstraint.layout_match_parent_width (), null);
				return;
			}

			double height = AppGeneral.Instance.UsableHeight;
			double width = AppGeneral.Instance.UsableWidth;

			// Only exact widths of 480 and 960 select their own images; any other width falls back
			// to the last one.
			if (width == 480) { loadingImage.Source = "Default"; }
			else if (width == 960) { loadingImage.Source = "Default@2x"; }
			else { loadingImage.Source = "Default-568h@2x"; }
			loadingImage.Rotation = 90;
			// The image is laid out with width and height swapped, then shifted so its centre
			// matches the parent's. With width 960, height 640 and a parent of that size, it sits
			// at x 160, y -160 as a 640 by 960 box centred at 480, 320, so once rotated it covers
			// the screen.
			TopContainer.Children.Add (loadingImage,
				Constraint.RelativeToParent (parent => parent.Width * ((width - height) / (2 * width))),
				Constraint.RelativeToParent (parent => -parent.Height * ((width - height) / (2 * height))), 
				RelativeConstraint.layout_match_parent_height (), RelativeConstraint.layout_match_parent_width ());

			label.FontSize = 10;
			TopContainer.Children.Add (label, Constraint.Constant (0), RelativeConstraint.layout_match_parent_height (label.FontSize + 10), RelativeConstraint.layout_match_parent_width (), null);
		}
	}
}
