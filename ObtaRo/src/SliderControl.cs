using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace ObtaRo
{
	public class SliderControl : RelativeLayout
	{
		/// <summary>
		/// The value bubble is lifted a further 20 on iOS and not at all on the other platforms.
		/// </summary>
		public double BalloonOffset = Device.OnPlatform(20, 0, 0);
		/// <summary>
		/// Slider height per platform; only iOS passes it as an explicit height constraint further
		/// down.
		/// </summary>
		public static double SliderHeight = Device.OnPlatform(16, 28, 20);
	
		private Slider TemperatureSlider;
		private AppGeneral.DeviceType DeviceType;
		private Label Title;
		private Label LowerLabel;
		private Label UpperLabel;
		private Font Regular;
		private RelativeLayout Overlays;
		private LabelPlus SliderValue;
		private CancellationTokenSource CTS = null;
		private bool AnimationsOn = true;
		public Mode Mode;
		private TempGroupHistory.Action? CurrentAction;

		//cheeky event so that the main tempGroupHistory panel can close if the slider closes (due to another tab being pressed)
		public event Action SliderHidden;

		/// <summary>
		/// Creates a control for adjusting the number shown by the tap menu
		/// </summary>
		/// <param name="heading">The font for the label to show the current mode</param>
		/// <param name="regular">Font to show if the user holds at an element</param>
		/// <param name="overlays">The overlays panel to magically disappear and reappear when the label is held</param>
		public SliderControl(Color textColour, Font heading, Font regular, RelativeLayout overlays)
		{
			Init(textColour, heading, regular, overlays);
		}
		/// <summary>
		/// Creates a control for adjusting the number shown by the tap menu
		/// </summary>
		/// <param name="heading">The font for the label to show the current mode</param>
		/// <param name="regular">Font to show if the user holds at an element</param>
		/// <param name="overlays">The overlays panel to magically disappear and reappear when the label is held</param>
		public SliderControl(Color textColour, Font heading, Font regular, AppGeneral.DeviceType deviceType, RelativeLayout overlays)
		{
			this.DeviceType = deviceType;
			Init(textColour, heading, regular, overlays);
		}

		void Init(Color textColour, Font heading, Font regular, RelativeLayout overlays)
		{
			this.Regular = regular;
			this.Overlays = overlays;

			// Fading is switched off on Android; without it the bubble and the panel are simply
			// shown or hidden.
			AnimationsOn = Device.OnPlatform(true, false, true);

			// Edge-label width is taken as five heading characters so the range labels fit beside
			// the slider.
			double labelWidth = heading.FontSize *5; //it'll scale when changed by the fontsize property change listener anyway
			
			//the slider itself
			TemperatureSlider = new TORRATIASlider(DeviceType);

			//the label
			Title = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("preview.temperature.temperature"),
				Font = heading,
				TextColor = textColour
			};
			
			LowerLabel = new LabelPlus
			{
				Text = "0k",
				Font = regular,
				TextColor = textColour,
				XAlign = TextAlignment.End,
				YAlign= TextAlignment.Center,
			};
			Children.Add(LowerLabel,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.Constant(labelWidth),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_height()
			);

			UpperLabel = new LabelPlus
			{
				Text = "6000k",
				Font = regular,
				TextColor = textColour,
				XAlign = TextAlignment.Start,
				YAlign= TextAlignment.Center
			};
			Children.Add(UpperLabel,
				GC_XamarinLib.RelativeConstraint.layout_align_parent_right(labelWidth),
				Constraint.Constant(0),
				Constraint.Constant(labelWidth),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_height()
			);

			if (Device.OS == TargetPlatform.iOS)
			{
				// The slider fills the space between the two edge labels: parent width minus both
				// label widths minus 10 for the 5-unit gaps on each side.
				Children.Add(TemperatureSlider,
			             GC_XamarinLib.RelativeConstraint.layout_toRightOf(LowerLabel, 5),
			             GC_XamarinLib.RelativeConstraint.layout_centerInParentHeight(SliderHeight),
						 Constraint.RelativeToParent(parent => {return parent.Width - 10 - 2*(labelWidth);}),
						 Constraint.Constant(SliderHeight)
			            );
			}
			else
			{
				Children.Add(TemperatureSlider,
			             GC_XamarinLib.RelativeConstraint.layout_toRightOf(LowerLabel, 5),
			             GC_XamarinLib.RelativeConstraint.layout_centerInParentHeight(SliderHeight),
						 Constraint.RelativeToParent(parent => {return parent.Width - 10 - 2*(labelWidth);})
			            );
			}
			Slider.ValueChanged += HandleSliderValueChanged;
			
			//Floaty thing above thumb
			SliderValue = new LabelPlus
			{
				TextColor = Color.White,
				Font = Regular.WithSize(Regular.FontSize * 1.3),
				BackgroundColor = Color.Black,
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				BorderColour = Color.White,
				BorderRadius = 4,
				BorderWidth = 2
			};
			SliderValue.Opacity = 0;
			
			double width = SliderValue.Font.FontSize * 6;
			Children.Add(SliderValue,
						Constraint.RelativeToView(Slider,(parent,sibling)=> {
				                                  // The bubble's x tracks the thumb: the value's
				                                  // fraction of the range times (slider width - half
				                                  // the bubble width), moved left by a quarter of the
				                                  // bubble width, then clamped so the bubble never
				                                  // leaves the slider, e.g. fraction 0.5 on a 300-wide
				                                  // slider with a 60-wide bubble gives 0.5 * 270 - 15
				                                  // = 120.
				                                  double offset = ((Slider.Value-Slider.Minimum)/(Slider.Maximum-Slider.Minimum)) * (sibling.Width-(width/2));
				                                  offset -= width / 4;
				                                  if (offset<0)offset=0;
				                                  if (offset>sibling.Width-width) offset=sibling.Width-width;
				                                  return sibling.X + offset;
							                  }),
						Constraint.Constant(SliderValue.Font.FontSize * -2 + 1 - BalloonOffset),
						Constraint.Constant(width),
						Constraint.Constant(SliderValue.Font.FontSize * 2)
			            );

			
			
			// Applies the labels and enabled state for the current mode; CurrentAction is null at this
			// point, so the default case runs.
			Update();
		}

		void HandleSliderValueChanged(object sender, ValueChangedEventArgs e)
		{
			Color col = Color.White;
			SliderValue.TextColor = col;
			SliderValue.BorderColour = col;
			
			// A new change cancels the pending fade-out and any fade in progress so the bubble
			// stays up while the user drags.
			if (CTS != null)
			{
				CTS.Cancel();
				SliderValue.AbortAnimation("fade");
			}

			double val = Slider.Value;
			switch (this.Mode)
			{
				case Mode.Temperature:
					// The slider always holds kelvin; only the shown text is converted to the
					// user's temperature unit.
					SliderValue.Text = AppGeneral.negativeNumber((int)Math.Round(UserSettings.Instance.KelvinToCurrentMode(val)));
					break;
				default:
					SliderValue.Text = ((int)Math.Round(val)).ToString();
					break;
			}

			if (AnimationsOn)
			{
				Animation anim = new Animation(x => {
					SliderValue.Opacity = x;
					SliderValue.IsVisible = true;
				}, SliderValue.Opacity, 1, Easing.SinIn, null);
				// The fade-in duration scales with the opacity still missing: 50 ms from fully
				// hidden, 25 ms from half visible.
				SliderValue.Animate("fade", anim, 16, (uint)(50 * (1 - SliderValue.Opacity)));
			}
			else
			{
				SliderValue.Opacity = 1;
				SliderValue.IsVisible = true;
			}
			UpdateChildrenLayout();

			// Every change starts a fresh two-second countdown; the previous token was cancelled
			// above.
			CTS = new CancellationTokenSource();
			// Not awaited, so the value handler returns at once while the countdown runs alongside
			// it.
			SlideValueFadeOut(CTS.Token);
		}

		public void CancelAndHideSlideValue()
		{
			lock (this)
			{
				if (CTS != null)	CTS.Cancel();
				if (AnimationsOn)
					SliderValue.AbortAnimation("fade");
				SliderValue.Opacity = 0;
				SliderValue.IsVisible = false;
				SliderValue.IsEnabled = false;

				// Toggled twice on purpose, so it ends in its original state.
				Overlays.IsVisible = !Overlays.IsVisible;
				Overlays.IsVisible = !Overlays.IsVisible;
			}
		}
		async Task SlideValueFadeOut(CancellationToken ct)
		{
			//the task returned by this method is braanched out so nothing else has to wait for it, 
			//it just runs its own timer after 
			await Task.Delay(2000,ct);
			lock (this)
			{
				// A cancel that arrives after the delay but before the lock is caught here, so the
				// bubble is not hidden over a newer value.
				if (ct.IsCancellationRequested == false)
				{
					if (AnimationsOn)
					{
						SliderValue.Animate(
							"fade",
							new Animation(input => {
										  SliderValue.Opacity = 1 - input;
									  }, 0, 1, Easing.SinOut),
							16, 1000,
							null,
							(x, Y) => {
									  CancelAndHideSlideValue();
								  }
						);
					}
					else
					{
						CancelAndHideSlideValue();
					}
					// Cleared only when not cancelled: a cancelled run's source has already been
					// replaced by a newer change's.
					CTS = null;
				}
			}
		}

		public Slider Slider
		{
			get
			{
				return TemperatureSlider;
			}
		}
		/// <summary>
		/// Switching mode updates the labels and hides any bubble left showing from the previous
		/// mode.
		/// </summary>
		public void SetType(TempGroupHistory.Action? type)
		{
			CurrentAction = type;
			Update();
			CancelAndHideSlideValue();
		}
		public void Update()
		{
			bool enable = true;
			switch (CurrentAction) {
				case TempGroupHistory.Action.Temp:
					Title.Text = GC_XamarinLib.i18n.Translate("preview.temperature.temperature");
					// Range ends are kelvin 0 and 6000 converted into the current unit, so they
					// follow the user's setting.
					LowerLabel.Text = AppGeneral.negativeNumber((int)Math.Round(UserSettings.Instance.KelvinToCurrentMode(0))) + UserSettings.Instance.TempSymbol;
					UpperLabel.Text = AppGeneral.negativeNumber((int)Math.Round(UserSettings.Instance.KelvinToCurrentMode(6000))) + UserSettings.Instance.TempSymbol;
					break;

				case TempGroupHistory.Action.Groups:
					Title.Text =GC_XamarinLib.i18n.Translate("factbox.group");
					LowerLabel.Text = "1";
					UpperLabel.Text = "18";
					break;

				case TempGroupHistory.Action.History:
					Title.Text = GC_XamarinLib.i18n.Translate("preview.discoveryDate");
					LowerLabel.Text = "AD0";
					UpperLabel.Text =GC_XamarinLib.i18n.Translate("preview.today");
					break;

				default:
					if (Title!=null) Title.Text = "";
					LowerLabel.Text = "";
					UpperLabel.Text = "";

					enable = false;

					// A null or unknown mode disables the slider and raises the event so the
					// owning panel can close too.
					if (SliderHidden!=null)SliderHidden();
					break;
			}
			if (AnimationsOn)
			{
				this.AbortAnimation("fade");
				if (enable)
				{
					this.IsEnabled = true;
					this.FadeTo(1, 250);
				}
				else
				{
					this.IsEnabled = false;
					this.FadeTo(0, 500);
				}
			}
			else
			{
				this.IsEnabled = enable;
				this.IsVisible = enable;
			}
		}

		/// <summary>
		/// Approximates the colour of light at a kelvin temperature, with each channel clamped to
		/// 0..255 and then scaled to 0..1 for the returned colour.
		/// </summary>
		public static Color TemperatureToRGB(int tmpKelvin)
		{
			double red;
			double green;
			double blue;

			// Temperature must fall between 1000 and 40000 degrees
			if (tmpKelvin < 1000) tmpKelvin = 1000;
			if (tmpKelvin > 40000) tmpKelvin = 40000;

			// All calculations require tmpKelvin / 100, so only do the conversion once
			tmpKelvin = tmpKelvin / 100;

			// Compute each color in turn.
			// First: red
			if (tmpKelvin <= 66)
			{
				// *** NOTE: The value 255 was not part of the source formula
				// It was added simply because in the application of these
				// formulas the result values must be in the range 0:255.
				red = 255;
			}
			else
			{
				// Note: the R-squared value for this approximation is .988
				red = tmpKelvin - 60;
				red = 329.698727446 * Math.Pow(red, -0.1332047592);

				// The Math.Power() method outputs values
				// that can be outside the 0:255 range.
				// This is OK.
				// We want the values outside the 0:255 range
				// so that we can clip them.
				//
				// We clip the values to the 0:255 range.

				if (red < 0) red = 0;
				if (red > 255) red = 255;
			}


			// Second: green
			if (tmpKelvin <= 66)
			{
				// Note: the R-squared value for this approximation is .996
				green = tmpKelvin;
				green = 99.4708025861 * Math.Log(green) - 161.1195681661;

				// See the note above regarding output values
				// and the range 0:255
				if (green < 0) green = 0;
				if (green > 255) green = 255;
			}
			else
			{
				green = tmpKelvin - 60;
				green = 288.1221695283 * Math.Pow(green, -0.0755148492);

				// See the note above regarding output values
				// and the range 0:255
				if (green < 0) green = 0;
				if (green > 255) green = 255;
			}


			// Third: blue
			if (tmpKelvin >= 66)
			{
				// Some approximations omit this step over 66K
				// but I found that doing so created 
				// ugly RGB values at higher temperatures.
				blue = 255;
			}
			else if (tmpKelvin <= 19)
			{
				// Some approximations omit this step under 19K
				// but I found that doing so created 
				// ugly RGB values at lower temperatures.
				blue = 0;
			}
			else
			{
				// Note: the R-squared value for this approximation is .998
				blue = tmpKelvin - 10;
				blue = 138.5177312231 * Math.Log(blue) - 305.0447927307;

				// See the note above regarding output values
				// and the range 0:255
				if (blue < 0) blue = 0;
				if (blue > 255) blue = 255;
			}
			// Each channel is divided by 255 because the colour takes components in the range
			// 0..1.
			return new Color(red/255, green/255, blue/255	);
		}
	}
}
