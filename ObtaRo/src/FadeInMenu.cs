/*
 * Shows content centred over a full-size overlay inside a given RelativeLayout, switching
 * visibility instead of animating. SetContent must run before OpenFirstTime, and OpenFirstTime
 * before OpenAgain or Close, since each reads what the earlier call stored.
 */
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	public class FadeInMenu : RelativeLayout
	{
		View Content;
		SelectorButton BackgroundButton;
		View topView;

		bool HideBackground;

		public float Width;

		public FadeInMenu ()
		{	
		}

		public void SetContent(View content, double width)
		{
			Content = content;

			// width is a fraction of the parent: 0.6 on a 1000-wide parent gives x 200 and width
			// 600.
			Children.Add (Content,
				Constraint.RelativeToParent((parent)=>{return (1 - width) * parent.Width / 2.0;}),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent)=>{return width * parent.Width;}),
				RelativeConstraint.layout_match_parent_height ()
			);
		}

		public void OpenAgain()
		{
			topView.IsVisible = true;
			IsVisible = true;
			IsEnabled = true;
		}

		public void OpenFirstTime(RelativeLayout top, bool hideBackground = true)
		{
			topView = top;

			HideBackground = hideBackground;

			top.IsVisible = true;

			top.Children.Add (this, Constraint.Constant(0),Constraint.Constant(0),  
				RelativeConstraint.layout_match_parent_width(),
				RelativeConstraint.layout_match_parent_height ()
			);
			top.RaiseChild (this);
			top.ForceLayout ();

			Content.Opacity = 1.0;
		}

		/// <summary>
		/// animated is ignored; the menu and the top view are hidden at once.
		/// </summary>
		public void Close(bool animated = true)
		{
			this.IsVisible = false;
			this.IsEnabled = false;
			topView.IsVisible = false;
		}
	}
}
