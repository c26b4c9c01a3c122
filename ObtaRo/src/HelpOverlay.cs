/*
 * Shows a help card over a RelativeLayout. Open, the only way to build one, adds the overlay so it
 * fills the target and makes the target visible. A translucent full-size button closes the overlay
 * on any tap, while a dark frame at the given point holds the title, the message and an optional
 * icon. The static Point helpers derive that point from a view's absolute position, using the
 * card's HelpWidth and BorderPadding. Close undoes what Open did and raises Closed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GC_XamarinLib;


namespace ObtaRo
{
	public class HelpOverlay : RelativeLayout
	{
		Button underlay;
		RelativeLayout content, outerContent;

		LabelPlus titleLabel, messageLabel;
		Image iconImage;

		View targetView;

		BoxView box;

		public event Action Closed;

		/// <summary>
		/// Card size follows the usable screen, truncated to int. Non-phone devices get 40% of the
		/// width and 33% of the height, and phones get 70% and 60%. For example, a non-phone 1000
		/// wide gives a card 400 wide.
		/// </summary>
		static int HelpWidth { get { return AppGeneral.Instance.Device != AppGeneral.DeviceType.Phone ? (int)(AppGeneral.Instance.UsableWidth * 0.4) : (int)(AppGeneral.Instance.UsableWidth * 0.7); } }
		static int HelpHeight { get { return AppGeneral.Instance.Device != AppGeneral.DeviceType.Phone ? (int)(AppGeneral.Instance.UsableHeight * 0.33) : (int)(AppGeneral.Instance.UsableHeight * 0.6); } }


		public const double BorderPadding = 20;


		/// <summary>
		/// Adds nothing and returns null when message or target is null. A null title or icon is
		/// accepted.
		/// </summary>
		public static HelpOverlay Open(Point location, string title, string message, RelativeLayout target, double controlSize, string icon = null)
		{


			if (message != null && target != null)
            {
                var overlay = new HelpOverlay(location, title, message, target, controlSize, icon);
                target.Children.Add(overlay, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());


			
				// The target is made visible and transparent, then a layout pass is forced so the
				// new child is placed straight away.
				target.IsVisible = true;
				target.BackgroundColor = Color.Transparent;

				target.ForceLayout();

                return overlay;
            }

			return null;
		}


		/// <summary>
		/// Places the card to the right of the view with a BorderPadding gap, aligned to the view's
		/// top. For example, a view at x 100 that is 50 wide gives x 170.
		/// </summary>
		public static Point PointFromTopLeft(View view) { var point = GetAbsoluteLocation(view); return new Point(point.X + view.Width + BorderPadding, point.Y); }
		/// <summary>
		/// Places the card to the left of the view so that it ends BorderPadding before it. A view
		/// at x 600 with HelpWidth 400 gives 600 - 420 = 180. The Bottom variants move y down by
		/// the view's height.
		/// </summary>
		public static Point PointFromTopRight(View view) { var point = GetAbsoluteLocation(view); return new Point(point.X - (BorderPadding + HelpWidth), point.Y); }

		public static Point PointFromBottomRight(View view) { var point = GetAbsoluteLocation(view); return new Point(point.X - (BorderPadding + HelpWidth), point.Y + view.Height); }
		public static Point PointFromBottomLeft(View view) { var point = GetAbsoluteLocation(view); return new Point(point.X + view.Width + BorderPadding, point.Y + view.Height); }

		public static Point PointCentred() { return new Point((AppGeneral.Instance.UsableWidth - HelpWidth) / 2, (AppGeneral.Instance.UsableHeight - HelpHeight) / 2); }


		/// <summary>
		/// Adds each ancestor's X and Y for as long as the parent is a VisualElement. For example,
		/// a view at (10, 5) inside a parent at (100, 50), whose own parent is not a VisualElement,
		/// gives (110, 55).
		/// </summary>
		public static Point GetAbsoluteLocation(VisualElement view)
		{
			var point = new Point(view.X, view.Y);

			while (view.Parent != null && view.Parent is VisualElement)
			{
				view = (VisualElement)view.Parent;
				point = new Point(view.X + point.X, view.Y + point.Y);
			}

			return point;
		}


		HelpOverlay(Point location, string title, string message, RelativeLayout target, double controlSize, string icon = null)
		{
			targetView = target;

			var padding = 8;

			// The title is 1.4 times controlSize, and the icon is a square of that size truncated
			// to int, so 20 gives 28.
			var titleFontSize = controlSize * 1.4;
			var iconSize = (int)titleFontSize;

			BackgroundColor = Color.Transparent;

			underlay = new Button()
			{
				BackgroundColor = AppGeneral.HomeBackgroundGrey,
				Opacity = 0.8
			};

			underlay.Clicked += (sender, e) => Close();


			outerContent = new RelativeLayout()
			{
				BackgroundColor = AppGeneral.PracticallyBlack,
			};


			content = new RelativeLayout()
			{
				BackgroundColor = AppGeneral.HomeBackgroundGrey
			};


			// Children are drawn in the order they are added, so this near-transparent box sits
			// beneath the underlay and the card, which is added last, stays on top.
			if (AppGeneral.Instance.AlphaOn)
			{
				box = new BoxView()
				{
					BackgroundColor = Color.Black,
					Opacity = 0.01
				};

				Children.Add(box, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());	
			}


			Children.Add(underlay, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
			// The frame is the card size plus padding on every side, and content is inset by that
			// padding, which leaves an 8-unit dark border.
			Children.Add(outerContent, Constraint.Constant(location.X), Constraint.Constant(location.Y), Constraint.Constant(HelpWidth + padding * 2), Constraint.Constant(HelpHeight + padding * 2));


			outerContent.Children.Add(content, Constraint.Constant(padding), Constraint.Constant(padding), Constraint.Constant(HelpWidth), Constraint.Constant(HelpHeight));


			titleLabel = new LabelPlus()
			{
				FontFamily = "MuseoSans-700",
				FontSize = titleFontSize,
				Text = title,
				TextColor = Color.White
			};

			content.Children.Add(titleLabel, Constraint.Constant(BorderPadding), Constraint.Constant(BorderPadding), RelativeConstraint.layout_match_parent_width(40), null);


			messageLabel = new LabelPlus()
			{
				FontFamily = "MuseoSans-500",
				FontSize = 16,
				Text = message + GC_XamarinLib.i18n.Translate("tips.dismiss"),
				TextColor = Color.White
			};

			content.Children.Add(messageLabel, Constraint.Constant(BorderPadding), RelativeConstraint.layout_below(titleLabel, BorderPadding), RelativeConstraint.layout_match_parent_width(40), null);


			if (icon != null)
			{
				iconImage = new Image()
				{
					Source = icon
				};

				content.Children.Add(iconImage, RelativeConstraint.layout_align_parent_right(iconSize, BorderPadding), RelativeConstraint.layout_alignTop(titleLabel), Constraint.Constant(iconSize), Constraint.Constant(iconSize));
			}
		}


		public void Close()
		{
			// Casts Parent to RelativeLayout, which holds for an overlay added by Open. The target
			// is hidden before Closed handlers run.
			targetView.IsVisible = false;
			((RelativeLayout)Parent).Children.Remove(this);

			if (Closed != null) { Closed(); }

			GC.Collect();
		}
	}
}
