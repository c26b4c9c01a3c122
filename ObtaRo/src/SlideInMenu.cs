/*
 * Slides a content view into a RelativeLayout from the right or from the top, over a clickable
 * dark backdrop, and slides it back out on close. Open stores the direction, animation and
 * lifetime choices that Close reuses, and adds the menu to the top layout once. It then drives
 * UpdateForHorizontalAnimation or UpdateForVerticalAnimation from 0 to 1. OnSizeAllocated sets the
 * content's resting rectangle, which both update methods offset from. Opened and Closed fire after
 * the matching animation ends, or at once when not animated.
 */
using System;
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	public class SlideInMenu : AbsoluteLayout
	{
		public enum AnimationDirection{Top, Right};

		public delegate void ClosedHandler ();
		public event ClosedHandler Closed;

		public delegate void OpenedHandler ();
		public event OpenedHandler Opened;

		public bool PermitBackgroundClickClose {
			get;
			set;
		} = true;

		private SelectorButton HideBackgroundView;

		public View Content;
		private double? MaxContentWidthProportion;
		private double? MaxContentHeightProportion;
		private AnimationDirection Direction;

		private BoxView box;

		private bool WhenClosedLeaveAlive;
		private bool IsAnimated;
		private bool HideBackground;

		public SlideInMenu ()
		{
			Init ();
		}

		public SlideInMenu(View content, double? maxContentWidthProportion = null, double? maxContentHeightProportion = null) 
		{
			if (Device.OS == TargetPlatform.Android) 
			{
				content.GestureRecognizers.Add (new TapGestureRecognizer () 
					{ 
						NumberOfTapsRequired = 1, 
						Command = new Command (image =>
						{
						})
					}
				);
			} 

			this.Content = content;
			this.MaxContentWidthProportion = maxContentWidthProportion;
			this.MaxContentHeightProportion = maxContentHeightProportion;

			Init ();
		}

		/// <summary>
		/// Children are added bottom to top: faint box, backdrop button, then content (none for
		/// the parameterless constructor, which leaves it null).
		/// </summary>
		void Init()
		{
			// Clipping hides the content while it sits offset outside the menu during a slide.
			this.IsClippedToBounds = true; 

			if (AppGeneral.Instance.AlphaOn) 
			{
				box = new BoxView(){BackgroundColor = Color.Black, Opacity = 0.05};
				Children.Add (box, new Rectangle(0,0,AppGeneral.Instance.Width, AppGeneral.Instance.Height),AbsoluteLayoutFlags.None);
			}

			HideBackgroundView = new SelectorButton{ BackgroundColor = Color.Black, Opacity = 1, A11yDefault = false };
			Children.Add (HideBackgroundView, new Rectangle(0,0,AppGeneral.Instance.Width, AppGeneral.Instance.Height),AbsoluteLayoutFlags.None);
			// The backdrop still takes clicks when Open makes it transparent, so a click outside
			// the content closes the menu while PermitBackgroundClickClose is true.
			HideBackgroundView.Clicked += (sender, e) => 
			{
				if (PermitBackgroundClickClose) {
					Close ();
				}
			};

			if (Content != null) {
				Content.BackgroundColor = AppGeneral.HomeBackgroundGrey;
				Children.Add (Content);
			}
		}

		bool AlreadyAddedToParent()
		{
			if (Parent != null) {
				return true;
			} else {
				return false;
			}
		}

		void AddToTop(RelativeLayout top, AnimationDirection direction, double padding)
		{
			// Opening again while still attached skips the add, so the menu is never inserted
			// twice.
			if (AlreadyAddedToParent ()) {
				return;
			}

			// Right gives full height with the width reduced by padding; Top gives full width,
			// moved down by padding.
			if (direction == AnimationDirection.Right) {
				top.Children.Add (this, Constraint.Constant (0), Constraint.Constant (0),
					Constraint.RelativeToParent ((parent) => {
						return parent.Width - padding;
					}),
					RelativeConstraint.layout_match_parent_height ()
				);
				top.RaiseChild (this);
				top.ForceLayout ();
			} else {
				top.Children.Add (this, Constraint.Constant (0), Constraint.Constant (padding), 
					RelativeConstraint.layout_match_parent_width(),
					RelativeConstraint.layout_match_parent_height (padding)
				);
				top.RaiseChild (this);
				top.ForceLayout ();
			}
		}

		public void Open(RelativeLayout top, AnimationDirection direction, double padding = 0, bool whenClosedLeaveAlive = false, bool animated = true, bool hideBackground = true)
		{

			Direction = direction;
			WhenClosedLeaveAlive = whenClosedLeaveAlive;
			IsVisible = true;
			IsEnabled = true;
			IsAnimated = animated;
			HideBackground = hideBackground;
			HideBackgroundView.BackgroundColor = hideBackground ? Color.Black : Color.Transparent;

			AddToTop (top,direction, padding);

			// Without animation the content jumps straight to its resting place, and Opened fires
			// before Open returns.
			if (!animated) {
				if (direction == AnimationDirection.Right) {
					UpdateForHorizontalAnimation (1);
				} else {
					UpdateForVerticalAnimation (1);
				}
				if (Opened != null) Opened ();
			} else {
				// Animated opening runs for 350 ms at 16 ms ticks with SinIn, and Opened fires in
				// the finished callback.
				if (direction == AnimationDirection.Right) {
					this.Animate ("SlideIn", 
						new Animation ((x) => {
							UpdateForHorizontalAnimation (x);
						}, 0, 1, Easing.SinIn),16,350, null, (f, g) => {
							if (Opened != null) Opened ();
						}, null);
				} else {
					Direction = AnimationDirection.Top;
					this.Animate ("SlideIn", 
						new Animation ((x) => {
							UpdateForVerticalAnimation (x);
						}, 0, 1, Easing.SinIn),16,350, null, (f, g) => {
							if (Opened != null) Opened ();
						}, null);
				}
			}
		}

		public void Close()
		{
			// IsAnimated and Direction come from the last Open, so a menu that was never opened
			// closes at once.
			if (IsAnimated) {
				if (Direction == AnimationDirection.Right) {
					this.Animate ("Close", 
						new Animation ((x) => {
							UpdateForHorizontalAnimation (x);
						}, 1, 0, Easing.SinOut),16,350, null, (f, g) => {
							// Content is added only in Init, so after this removal a later Open
							// shows the menu without it.
							if (!WhenClosedLeaveAlive) 
							{
								try {
									Children.Remove (Content);
								} catch (Exception) {
								}

								// Parent is cast to RelativeLayout, the layout type AddToTop
								// inserts into.
								if (Parent != null) {
									((RelativeLayout)Parent).Children.Remove (this);
								}
							}
							OnClosed ();
					}, null);
				} else {
					this.Animate ("Close", 
						new Animation ((x) => {
							UpdateForVerticalAnimation (x);
						}, 1, 0, Easing.SinOut),16,350, null, (f, g) => {
						if (!WhenClosedLeaveAlive) {
							Children.Remove (Content);
							if (Parent != null) {
								((RelativeLayout)Parent).Children.Remove (this);
							}
						}
						OnClosed ();
					}, null);
				}
			} else {
				if (!WhenClosedLeaveAlive) {
					Children.Remove (Content);
					if (Parent != null) {
						((RelativeLayout)Parent).Children.Remove (this);
					}
				}
				OnClosed ();
			}

		}

		/// <summary>
		/// Runs after any removal, so unless WhenClosedLeaveAlive is set, Closed handlers see the
		/// menu already detached.
		/// </summary>
		void OnClosed()
		{
			IsVisible = false;
			IsEnabled = false;
			if (Closed != null) {
				Closed ();
			}
		}

		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);

			var actualSize = new Rectangle (0.0, 0.0, width, height);

			// A proportion anchors the content to the right or bottom edge: width 1000 with 0.4
			// gives x 600 and width 400. Without a proportion the content fills the menu.
			if (MaxContentWidthProportion != null) {
				actualSize.X = width - (double)MaxContentWidthProportion * width;
				actualSize.Width = (double)MaxContentWidthProportion * width;
			}

			if (MaxContentHeightProportion != null) {
				actualSize.Y = height - (double)MaxContentHeightProportion * height;
				actualSize.Height = (double)MaxContentHeightProportion * height;
			}

			SetLayoutBounds (Content, actualSize);
			// Saved as the resting position that both slide methods offset from.
			ContentOriginalX = actualSize.X;
			ContentOriginalY = actualSize.Y;
		}

		void UpdateForHorizontalAnimation(double animationPosition)
		{
			var bounds = Content.Bounds;

			// Position 0 places the content one full width right of its slot, and 1 places it at
			// rest: X 600, width 400 and position 0.5 give X 800. The backdrop fades from 0 to 0.8
			// opacity.
			bounds.X = ContentOriginalX + (1.0 - animationPosition) * bounds.Width;
			bounds.Y = ContentOriginalY;
			SetLayoutBounds (Content, bounds);
			if (HideBackground) {
				HideBackgroundView.Opacity = animationPosition * 0.8;
			}
		}

		void UpdateForVerticalAnimation(double animationPosition)
		{
			var bounds = Content.Bounds;

			bounds.X = ContentOriginalX;
			// Position 0 lifts the content one full height above its slot, so it slides down into
			// place.
			bounds.Y = ContentOriginalY - (1.0 - animationPosition) * bounds.Height;
			SetLayoutBounds (Content, bounds);
			if (HideBackground) {
				HideBackgroundView.Opacity = animationPosition * 0.8;
			}
		}

		private double ContentOriginalX;
		private double ContentOriginalY;

	}
}
