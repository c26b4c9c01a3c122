/*
 * Gives both a relative and an absolute layout the same A11yEnabled flag, each backed by its own
 * BindableProperty. The flag can therefore be set through bindings or styles as well as directly,
 * and each class reads it back through GetValue.
 */
using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// These layouts add a bindable A11yEnabled flag that defaults to true.
	/// </summary>
	public class RelativeLayoutA11y : RelativeLayout
	{
		public static readonly BindableProperty A11yEnabledProperty = BindableProperty.Create<RelativeLayoutA11y, bool> (p => p.A11yEnabled, true);
		public bool A11yEnabled
		{
			get { return (bool)GetValue (A11yEnabledProperty); }
			set { SetValue (A11yEnabledProperty, value); }
		}

	}

	public class AbsoluteLayoutA11y : AbsoluteLayout
	{
		public static readonly BindableProperty A11yEnabledProperty = BindableProperty.Create<AbsoluteLayoutA11y, bool> (p => p.A11yEnabled, true);
		public bool A11yEnabled
		{
			get { return (bool)GetValue (A11yEnabledProperty); }
			set { SetValue (A11yEnabledProperty, value); }
		}
		
	}


}
