using System;
using GC_XamarinLib;
using ObtaRo.DetailView;

namespace ObtaRo
{
	/// <summary>
	/// A process-wide singleton. Every property reads or writes the stored setting directly on each
	/// access, with nothing cached.
	/// </summary>
	public class UserSettings
	{

		// Default value, until fully implemented we won't know the units.
		// We give the temp in K because that is the base unit within the DB.
		// This value is in Kelvin therefor.
		public double RoomTemp = 293.15;

		private static UserSettings _instance = new UserSettings ();

		private UserSettings ()
		{
            // Storage must be initialised before SetupComplete is read just below.
            Setting.Initalise();
			// Until setup is marked complete, every launch writes the defaults again. Reset itself
			// sets SetupComplete back to false.
			if (!this.SetupComplete) {
				this.Reset ();
			}
		
			// Runs on every launch, so the network warning can show once per run.
			this.EachRunReset ();
		}

		public void Reset ()
		{

			// It is all required to be setup.
			this.SetupComplete = false;

			// Use the advanced mode by default. This means there is no save required.
			this.AppMode = UserMode.Advanced;

			// Simplified versions of the main stuff.
			this.Main = UserMode.Advanced;
			this.FactBox = UserMode.Advanced;
			this.Uses = UserMode.Advanced;
			this.AtomicData = UserMode.Advanced;
			this.Bonds = UserMode.Advanced;
			this.Supply = UserMode.Advanced;
			this.Oxidation = UserMode.Advanced;
			this.Pressure = UserMode.Advanced;
			this.History = UserMode.Advanced;

            // Our detail view is tiny by default.
            this.DetailViewSize = DetailViewInner.GridSize.Small;

			// We use Celsius by default.
			this.TempMode = TemperatureMode.C;

			// Should we sync by default?
			this.SyncEnabled = true;

			// Should we track usage by default.
			this.UsageTrackingEnabled = true;

			// Has the user already been shown the sync warning.
			this.SyncWarningShown = false;

			this.SettingsTipShown = false;

			// Has the user been shown the network warning.
			this.NetworkWarningShown = false;

			// Has the user been shown the 'two fingered tap for settings' tip
			this.TwoFingerTipShown = false;

			// LastSync is now.
			this.LastSync = DateTime.Now;
		}

		private void EachRunReset ()
		{
			this.NetworkWarningShown = false;
		}

		public static UserSettings Instance {
			get { return _instance; }
		}

		/**
		 * Date reader
		 */
		private DateTime ReadDateSetting (string name, DateTime Default)
		{
			// Get my date for syncing and update with the new setting.
			string dateStr = Setting.Get(name);

			if (dateStr == null) {
				return Default;
			} else {
				try {
					// Dates are stored as DateTime.ToBinary, which keeps the Kind. A value that
					// cannot be parsed gives back the default.
					return DateTime.FromBinary (long.Parse (dateStr));
				} catch (Exception ex) {
					return Default;
				}
			}
		}

		/**
		 * Date setting.
		 */
		private void WriteDateSetting (String name, DateTime value)
		{
			Setting.Set(name, (value.ToBinary ().ToString ()));
		}

		/**
		 * Bool reading.
		 */
		private bool ReadBoolSetting (string name, bool Default = false)
		{
			string val = Setting.Get(name);

			if (val == null) {
				return Default;
			} else {
				try {
					// Stored text comes from bool.ToString, so "True" or "False"; anything else
					// gives the default.
					return bool.Parse (val);
				} catch (Exception ex) {
					return Default;
				}
			}
		}

		/**
		 * Bool writing
		 */
		private void WriteBoolSetting (string name, bool value)
		{
			Setting.Set(name, value.ToString());
		}

		/// <summary>
		/// Generic reading
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		private T ReadEnumSetting<T> (string name)
		{
			string val = Setting.Get (name);
			try {
				// A null or unknown value returns default(T), the enum's zero member, not the
				// default chosen in Reset.
				return (T)Enum.Parse (typeof(T), val);
			} catch (Exception ex) {
				// Don't throw an exception if the value is not valid. Just bring back the default.
				return default(T);
			}
		}

		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		private void WriteEnumSetting<T> (string name, T value)
		{
            Setting.Set(name, value.ToString());
        }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ObtaRo.UserSettings"/> setup complete.
		/// </summary>
		/// <value><c>true</c> if setup complete; otherwise, <c>false</c>.</value>
		public bool SetupComplete {
			get {
				return this.ReadBoolSetting ("setupComplete");
			}
			set {
				this.WriteBoolSetting ("setupComplete", value);
			}
		}

		public UserMode AppMode {
			get {
				return this.ReadEnumSetting<UserMode> ("appMode");
			}
			set {
				this.WriteEnumSetting<UserMode> ("appMode", value);
			}
		}

		public UserMode Main {
			get {
				return this.ReadEnumSetting<UserMode> ("main");
			}
			set {
				this.WriteEnumSetting ("main", value);
			}
		}

		public UserMode FactBox {
			get {
				return this.ReadEnumSetting<UserMode> ("factBox");
			}
			set {
				this.WriteEnumSetting<UserMode> ("factBox", value);
			}
		}

		public UserMode Uses {
			get {
				return this.ReadEnumSetting<UserMode> ("uses");
			}
			set {
				this.WriteEnumSetting<UserMode> ("uses", value);
			}
		}

		public UserMode AtomicData {
			get {
				return this.ReadEnumSetting<UserMode> ("atomicData");
			}
			set {
				this.WriteEnumSetting<UserMode> ("atomicData", value);
			}
		}

		public UserMode Bonds {
			get {
				return this.ReadEnumSetting<UserMode> ("bonds");
			}
			set {
				this.WriteEnumSetting<UserMode> ("bonds", value);
			}
		}

		public UserMode Supply {
			get {
				return this.ReadEnumSetting<UserMode> ("supply");
			}
			set {
				this.WriteEnumSetting<UserMode> ("supply", value);
			}
		}

		public UserMode Oxidation {
			get {
				return this.ReadEnumSetting<UserMode> ("oxidation");
			}
			set {
				this.WriteEnumSetting<UserMode> ("oxidation", value);
			}
		}

		public UserMode Pressure {
			get {
				return this.ReadEnumSetting<UserMode> ("pressure");
			}
			set {
				this.WriteEnumSetting<UserMode> ("pressure", value);
			}
		}

		public UserMode History {
			get {
				return this.ReadEnumSetting<UserMode> ("history");
			}
			set {
				this.WriteEnumSetting<UserMode> ("history", value);
			}
		}

		/// <summary>
		/// The size of the detail window in the UI.
		/// </summary>
		/// <value>The size of the detal view.</value>
		public DetailViewInner.GridSize DetailViewSize {
			get {
                return this.ReadEnumSetting<DetailViewInner.GridSize>("detailViewSize");
            }
			set {
				this.WriteEnumSetting<DetailViewInner.GridSize>("detailViewSize", value);
			}
		}

		public TemperatureMode TempMode {
			get {
				return this.ReadEnumSetting<TemperatureMode> ("tempMode");
			}
			set {
				this.WriteEnumSetting<TemperatureMode> ("tempMode", value);
			}
		}

		public bool SyncEnabled {
			get {
				return this.ReadBoolSetting ("syncEnabled", true);
			}
			set {
				this.WriteBoolSetting ("syncEnabled", value);
			}
		}

		public bool UsageTrackingEnabled {
			get {
				return this.ReadBoolSetting ("usageTrackingEnabled", true);
			}
			set {
				this.WriteBoolSetting ("usageTrackingEnabled", value);
			}
		}

		public bool SyncWarningShown {
			get {
				return this.ReadBoolSetting ("syncWarningShown", false);
			}
			set {
				this.WriteBoolSetting ("syncWarningShown", value);
			}
		}

		public bool NetworkWarningShown {
			get {
				return this.ReadBoolSetting ("networkWarningShown");
			}
			set {
				this.WriteBoolSetting ("networkWarningShown", value);
			}
		}

		public bool SettingsTipShown {
			get {
				return this.ReadBoolSetting ("settingsTipShown", false);
			}
			set {
				this.WriteBoolSetting ("settingsTipShown", value);
			}
		}

		public bool TwoFingerTipShown {
			get {
				return this.ReadBoolSetting ("twoFingerTipShown", false);
			}
			set {
				this.WriteBoolSetting ("twoFingerTipShown", value);
			}
		}

		public DateTime LastSync {
			get {
				// With no stored value, each read returns the current time, so the result changes
				// from call to call.
				return this.ReadDateSetting ("lastSync", DateTime.Now);
			}
			set {
				this.WriteDateSetting ("lastSync", value);
			}
		}

		/// <summary>
		/// Convert a temp in the current temperature mode into K, everything is stored in K.
		/// </summary>
		/// <returns>The to kelvin.</returns>
		/// <param name="temp">Temp.</param>
		public double CurrentModeToKelvin (double temp)
		{
			if (this.TempMode == TemperatureMode.C) {
				return AppGeneral.CelsiusToKelvin (temp);
			} else if (this.TempMode == TemperatureMode.F) {
				return AppGeneral.FahrenheitToKelvin (temp);
			} else {
				return temp;
			}
		}

		/// <summary>
		/// Converts a temp in Kelvin to the current temp mode.
		/// </summary>
		/// <returns>The to current mode.</returns>
		/// <param name="kelvin">Kelvin.</param>
		public double KelvinToCurrentMode (double kelvin)
		{
			if (this.TempMode == TemperatureMode.C) {
				return AppGeneral.KelvinToCelsius (kelvin);
			} else if (this.TempMode == TemperatureMode.F) {
				return AppGeneral.KelvinToFahrenheit (kelvin);
			} else {
				return kelvin;
			}
		}

		public string TempSymbol {
			get {
				if (this.TempMode == TemperatureMode.C) {
					return "°C";
				} else if (this.TempMode == TemperatureMode.F) {
					return "°F";
				} else {
					// The leading space is kept for Kelvin, so "20 K" formats the same way as
					// "20°C". Headings trim it off.
					return " K";
				}
			}
		}
	}
}
