/*
 * Keeps one shared set of periodic-table display settings (filters, mode and trend) and pushes
 * them to every registered client whenever a control changes. Initialise must run first: it stores
 * the radio groups, the clear button and the slider, and subscribes the handlers. Until then
 * Update does nothing. Choosing a period, group, classification or block clears the other filter
 * groups and the slider group, but a selected trend stays active and processTrend recomputes its
 * range under the new filter. The slider group switches between History and Temperature mode and
 * resets the filters and trend. Clients are passed the same filters and trend objects on every
 * update, and later resets change those objects in place.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObtaRo
{
	public class SettingsController
	{
		/// <summary>
		/// Created on the first call to Instance and then reused by every caller.
		/// </summary>
		private static SettingsController _instance;
		private List<ISettingsClient> clients;
		/// <summary>
		/// Stays false until Initialise finishes, so Update skips notifying clients while the
		/// controls are still being wired.
		/// </summary>
		private bool isInitialised;

		private Filters filters;
		private Mode mode;
		private Trend trend;

		/// <summary>
		/// Last history year chosen, restored when History is selected again; it starts at 0.
		/// </summary>
		private double SliderCacheHistory;
		private double SliderCacheGroups = 1;
		/// <summary>
		/// -1 means no pending value. Any other value is a programmatic slider setting that
		/// HandleSliderValueChanged uses once instead of reading the slider.
		/// </summary>
		private double SliderManualSetting = -1;

		public static SettingsController Instance ()
		{
			if (_instance == null) {
				_instance = new SettingsController ();
			}
			return _instance;
		}
		public RadioGroup TrendGroup { get; set; }

		public RadioGroup ClassificationGroup { get; set; }

		public RadioGroup PeriodGroup { get; set; }

		public RadioGroup BlockGroup { get; set; }

		public RadioGroup GroupGroup { get; set; }

		public RadioGroup SliderGroup { get; set; }

		public SelectorButton ClearAll { get; set; }

		public SliderControl SliderContainer { get; set; }

		public float Temperature { get; set; }

		public float Year { get; set; }


		private SettingsController ()
		{
			clients = new List<ISettingsClient> ();

			isInitialised = false;

			filters = new Filters ();
			mode = Mode.Normal;
			trend = new Trend ();
		}

		/// <summary>
		/// Must run before OnClearAll, SetSliderValue or SliderValue, since those dereference the
		/// controls stored here.
		/// </summary>
		public void Initialise (RadioGroup trend, RadioGroup classification, RadioGroup period, RadioGroup block, SelectorButton clear, RadioGroup tgh, SliderControl slider, RadioGroup group)
		{
	
			TrendGroup = trend;
			ClassificationGroup = classification;
			PeriodGroup = period;
			BlockGroup = block;
			GroupGroup = group;
			ClearAll = clear;
			SliderGroup = tgh;
			SliderContainer = slider;

			TrendGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			ClassificationGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			PeriodGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			BlockGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			SliderGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			GroupGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			ClearAll.Clicked += HandleClearAllClicked;
			SliderContainer.Slider.ValueChanged += HandleSliderValueChanged;

			isInitialised = true;
		}

		public void OnClearAll ()
		{
			HandleClearAllClicked (ClearAll, new EventArgs ());
		}

		void HandleSliderValueChanged (object sender, ValueChangedEventArgs e)
		{
			// Example: after SetSliderValue(1900), val is 1900 whatever the slider reports, and
			// the sentinel is reset so the next drag reads the slider itself.
			double val = SliderManualSetting == -1 ? SliderContainer.Slider.Value : SliderManualSetting;
			if(SliderManualSetting != -1){SliderManualSetting = -1;}

			// With no slider button selected, the value is ignored and clients are not updated.
			if (SliderGroup.CurrentlySelectedButton == null) {
				return;
			} else if ((TempGroupHistory.Action)SliderGroup.CurrentlySelectedButton.Action == TempGroupHistory.Action.History) {
				mode = Mode.History;
				// History mode rounds to a whole year, so 1899.6 becomes 1900 in both Year and the
				// cache.
				Year = (int)Math.Round (val);
				SliderCacheHistory = (int)Math.Round (val);

			} else if ((TempGroupHistory.Action)SliderGroup.CurrentlySelectedButton.Action == TempGroupHistory.Action.Temp) {
				mode = Mode.Temperature;
				// Kept unrounded and in kelvin; SliderValue converts it back to the user's unit.
				Temperature = (float)val;
			}
			Update ();
		}

		/// <summary>
		/// Resets every setting, clears all six groups, hides the slider and the clear button, then
		/// notifies clients.
		/// </summary>
		public void HandleClearAllClicked (object sender, System.EventArgs e)
		{
			filters.Reset ();
			mode = Mode.Normal;
			trend.Reset ();
			TrendGroup.ClearSelection ();
			ClassificationGroup.ClearSelection ();
			PeriodGroup.ClearSelection ();
			BlockGroup.ClearSelection ();
			GroupGroup.ClearSelection();
			SliderGroup.ClearSelection ();
			SliderContainer.SetType (null);
			ClearAll.IsVisible = false;
			Update ();
		}

		private void HandleRadioSelectionChanged (RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection)
		{
			

			// A null selection means a button was deselected. Deselecting a filter group keeps an
			// existing trend, while deselecting the trend, or having none, resets everything.
			if (newSelection == null) {
				if (trend.Field == null || group == TrendGroup) {
					trend.Reset ();
					TrendGroup.ClearSelection ();
				} 
				filters.Reset ();
				mode = Mode.Normal;
				ClassificationGroup.ClearSelection ();
				PeriodGroup.ClearSelection ();
				GroupGroup.ClearSelection();
				BlockGroup.ClearSelection ();
				SliderGroup.ClearSelection ();
				SliderContainer.SetType (null);
				ClearAll.IsVisible = false;
				// Filters were just reset, so the trend range is recomputed over all elements with
				// an empty WHERE clause.
				if (trend.Field != null && group != TrendGroup) {
					processTrend ();
					ClearAll.IsVisible = true;
				} 

				Update ();
				return;
			}


			// The filter groups are mutually exclusive and also exclude the slider group, but they
			// leave the trend selection intact.
			if (group == PeriodGroup) {
				ClassificationGroup.ClearSelection ();
				BlockGroup.ClearSelection ();
				SliderGroup.ClearSelection ();
				GroupGroup.ClearSelection();
				SliderContainer.SetType (null);
				mode = Mode.Normal;
				Classification.Period period = (Classification.Period)group.CurrentlySelectedButton.Action;
				// Actinides and lanthanides are stored as a Group filter whose Setting is the
				// period value cast to int; other periods become a Period filter.
				if (period == Classification.Period.Actinides || period == Classification.Period.Lanthanides) {
					filters.CurrentMode = Filters.Mode.Group;
					filters.Setting = (int)period;
				} else {
					filters.CurrentMode = Filters.Mode.Period;
					filters.Setting = group.CurrentlySelectedButton.Action;
				}
				ClearAll.IsVisible = true;
				processTrend ();

			} else if (group == GroupGroup) {
				ClassificationGroup.ClearSelection ();
				BlockGroup.ClearSelection ();
				SliderGroup.ClearSelection ();
				PeriodGroup.ClearSelection ();
				SliderContainer.SetType (null);
				mode = Mode.Normal;
				Classification.Group grouping = (Classification.Group)group.CurrentlySelectedButton.Action;
				filters.CurrentMode = Filters.Mode.Group;
				filters.Setting = (int)grouping;
				ClearAll.IsVisible = true;
				processTrend ();

			} else if (group == ClassificationGroup) {
				PeriodGroup.ClearSelection ();
				BlockGroup.ClearSelection ();
				GroupGroup.ClearSelection();
				SliderGroup.ClearSelection ();
				SliderContainer.SetType (null);
				filters.CurrentMode = Filters.Mode.Classification;
				filters.Setting = group.CurrentlySelectedButton.Action;
				mode = Mode.Normal;

				ClearAll.IsVisible = true;
				processTrend ();
			} else if (group == BlockGroup) {
				ClassificationGroup.ClearSelection ();
				PeriodGroup.ClearSelection ();
				GroupGroup.ClearSelection();
				SliderGroup.ClearSelection ();
				SliderContainer.SetType (null);
				filters.CurrentMode = Filters.Mode.Block;
				filters.Setting = group.CurrentlySelectedButton.Action;
				mode = Mode.Normal;

				ClearAll.IsVisible = true;
				processTrend ();
			} else if (group == TrendGroup) {
				mode = Mode.Normal;
				// A trend may stay combined with Temperature mode; any other slider selection is
				// cleared along with the slider.
				if (SliderGroup.CurrentlySelectedButton != null && (TempGroupHistory.Action)SliderGroup.CurrentlySelectedButton.Action != TempGroupHistory.Action.Temp) {
					SliderGroup.ClearSelection ();
					SliderContainer.SetType (null);
				} 

				trend.Setting = (Trends.Trend)group.CurrentlySelectedButton.Action;
				// The column name returned here is what processTrend queries for the trend's
				// minimum and maximum.
				trend.Field = TrendsTrendtoString (trend.Setting);
				ClearAll.IsVisible = true;
				processTrend ();
			} else if (group == SliderGroup) {
			
				ClassificationGroup.ClearSelection ();
				PeriodGroup.ClearSelection ();
				BlockGroup.ClearSelection ();
				GroupGroup.ClearSelection();
				// While the slider's range and value are reconfigured, its handler is detached so
				// the intermediate changes cause no updates. SliderManualSetting then makes the
				// explicit call below use the intended start value.
				if ((TempGroupHistory.Action)group.CurrentlySelectedButton.Action == TempGroupHistory.Action.History) {
					TrendGroup.ClearSelection ();
					mode = Mode.History;
					filters.Reset ();
					trend.Reset ();
					SliderContainer.Slider.ValueChanged -= HandleSliderValueChanged;
					SliderContainer.Mode = mode;
					// History runs from year 0 to the current year and starts at the cached year.
					SliderContainer.Slider.Maximum = DateTime.Now.Year;
					SliderContainer.Slider.Minimum = 0d;
					SliderContainer.Slider.Value = SliderCacheHistory;
					SliderManualSetting = SliderCacheHistory;
					SliderContainer.CancelAndHideSlideValue ();
					SliderContainer.Slider.ValueChanged += HandleSliderValueChanged;

				} else if ((TempGroupHistory.Action)group.CurrentlySelectedButton.Action == TempGroupHistory.Action.Temp) {
					TrendGroup.ClearSelection ();
					mode = Mode.Temperature;
					filters.Reset ();
					trend.Reset ();
					SliderContainer.Slider.ValueChanged -= HandleSliderValueChanged;
					SliderContainer.Mode = mode;
					// Temperature runs from 0 to 6000 kelvin and starts at 20 °C converted to
					// kelvin.
					SliderContainer.Slider.Maximum = 6000;
					SliderContainer.Slider.Minimum = 0d;
					SliderContainer.Slider.Value = AppGeneral.CelsiusToKelvin(20);
					SliderManualSetting = AppGeneral.CelsiusToKelvin(20);
					SliderContainer.CancelAndHideSlideValue ();
					SliderContainer.Slider.ValueChanged += HandleSliderValueChanged;
				} 
				ClearAll.IsVisible = true;
				// Sets Year or Temperature and the mode from the newly configured value through
				// the same path a slider drag uses.
				HandleSliderValueChanged (null, null);
			}

			Update ();
		}

		/// <summary>
		/// Requires a selected slider button. In Temperature mode the input is in the user's unit
		/// and is converted to kelvin first. Values outside the slider's current range are ignored.
		/// </summary>
		public void SetSliderValue (double value)
		{
			if ((TempGroupHistory.Action)SliderGroup.CurrentlySelectedButton.Action == TempGroupHistory.Action.Temp) {
				value = UserSettings.Instance.CurrentModeToKelvin (value);
			}
			if (value >= SliderContainer.Slider.Minimum && value <= SliderContainer.Slider.Maximum) {
				SliderContainer.Slider.ValueChanged -= HandleSliderValueChanged;
				SliderContainer.Slider.Value = value;
				SliderManualSetting = value;
				SliderContainer.CancelAndHideSlideValue ();
				SliderContainer.Slider.ValueChanged += HandleSliderValueChanged;
				HandleSliderValueChanged (null, null);
			}
		}

		/// <summary>
		/// In History mode returns the cached year; otherwise returns the stored kelvin temperature
		/// in the user's current unit.
		/// </summary>
		public double SliderValue {
			get{
				if ((TempGroupHistory.Action)SliderGroup.CurrentlySelectedButton.Action == TempGroupHistory.Action.History) {
					return SliderCacheHistory;
				} else {
					return UserSettings.Instance.KelvinToCurrentMode (Temperature);
				}
			}
		}
		/// <summary>
		/// Does nothing without a trend. The maximum always uses the current filter's WHERE clause,
		/// while the minimum is fetched only for the supply-risk field; other fields keep the
		/// MinValue they already had.
		/// </summary>
		private void processTrend ()
		{
			if (trend.Field != null) {
				string whereClause = getTrendWhere ();
				trend.MaxValue = ElementSummary.getMaxValue (trend.Field, whereClause);
				if(trend.Field == "supply_data_scarcity"){trend.MinValue =  ElementSummary.getMinValue (trend.Field, whereClause);}
			}
		}

		/// <summary>
		/// Any unlisted trend falls back to the atomic-radius column.
		/// </summary>
		private string TrendsTrendtoString (Trends.Trend trend)
		{
			switch (trend) {
			case Trends.Trend.atomic_radius:
				return "radius_non_bonded"; 
			case Trends.Trend.boiling_point:
				return "boiling_c"; 
			case Trends.Trend.density:
				return "density_density"; 
			case Trends.Trend.electronegativity:
				return "electronegativity"; 
			case Trends.Trend.first_ionisation_energy:
				return "ionisation_energy_1"; 
			case Trends.Trend.melting_point:
				return "melting_c"; 
			case Trends.Trend.relative_supply_risk:
				return "supply_data_scarcity"; 
			default:
				return "radius_non_bonded"; 
			} 
		}

		/// <summary>
		/// Returns a fragment with a leading space, or an empty string when no filter is set.
		/// Example: a Period filter with Setting 3 gives " WHERE period = '3'". Metalloids are
		/// included for both metal and non-metal classifications.
		/// </summary>
		private string getTrendWhere ()
		{
			if (filters.CurrentMode == Filters.Mode.None) {
				return "";
			} else if (filters.CurrentMode == Filters.Mode.Period) {
				return " WHERE period = '" + ((int)filters.Setting) + "'";
			} else if (filters.CurrentMode == Filters.Mode.Group) {
				return " WHERE group_num = '" + ((int)filters.Setting) + "'";
			} else if (filters.CurrentMode == Filters.Mode.Classification) {
				string str = "non-metal";
				if ((Classification.Metal)filters.Setting == Classification.Metal.Metal) {
					str = "metal";
				}
				return " WHERE property = '" + str + "' OR property = 'metalloid'";
			} else if (filters.CurrentMode == Filters.Mode.Block) {
				return " WHERE block = '" + filters.Setting + "'";
			} 
			return "";
		}

		/// <summary>
		/// Duplicates are not checked, so a client registered twice is updated twice per change.
		/// </summary>
		public void RegisterClient (ISettingsClient client)
		{
			clients.Add (client);
		}

		/// <summary>
		/// On phones, client updates are posted to the main thread after an awaited zero delay. On
		/// other devices they run synchronously on the calling thread. Each client receives the
		/// shared filters, mode and trend values.
		/// </summary>
		async void Update ()
		{
			if (isInitialised) {
				
				if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) {
					await System.Threading.Tasks.Task.Delay (0);
					Device.BeginInvokeOnMainThread (() => {
						foreach (ISettingsClient client in clients) {
							client.Update (filters, mode, trend);
						}
					});
				
				} else {
					foreach (ISettingsClient client in clients) {
						client.Update (filters, mode, trend);
					}
				}
			}
		}
	}
}
