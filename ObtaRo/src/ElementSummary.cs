/*
 * Each ElementSummary loads one element's row from the shared SQLite connection, copying only
 * properties marked with the DB attribute, then turns the raw isotope and video text into
 * display-ready values. The constructor registers the instance with the settings controller and in
 * AppGeneral.ElementSummaries, keyed by atomic number. Update is driven by the current filters,
 * mode and trend. It sets CurrentMode, MatterState, HistoryState and the trend colours and
 * percentage, then raises RedrawEvent so the view can repaint. The static getMaxValue and
 * getMinValue helpers supply the column extremes that trend scaling relies on.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Reflection;
using SQLite;
using SolteLin;

namespace ObtaRo
{
    /// <summary>
    /// Marks a property as a database column for fetchSummaryData, which only checks that the
    /// attribute is present and never reads its ReadOnly value.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DB : Attribute
    {
        public readonly bool ReadOnly = true;
        /// <summary>
        /// Every property in ElementSummary passes false except the private raw isotopes and
        /// youtube_urls columns.
        /// </summary>
        public DB(bool readOnly)
        {
            this.ReadOnly = readOnly;
        }
    }

    /// <summary>
    /// The subset of element data in a form useful when drawing the periodic table components
    /// </summary>
    public class ElementSummary : ISettingsClient
    {
        [DB(false)]
        public string name { get; set; }

        [DB(false)]
        public string symbol { get; set; }

        [DB(false)]
        public float discovery_date { get; set; }

        [DB(false)]
        public string discovery_date_description { get; set; }

        [DB(false)]
        public string discovered_by { get; set; }

        [DB(false)]
        public string property { get; set; } // Same as Classification.Metal

        [DB(false)]
        public string group_num { get; set; }
        public int groupInt
        {
            get{ return Int32.Parse(group_num); }
        }

        [DB(false)]
        public string period { get; set; }
        public int periodInt
        {
            get{ return Int32.Parse(period); }
        }

        [DB(false)]
        public string block { get; set; }

        [DB(false)]
        public int atomic_number { get; set; }

        [DB(false)]
        public string electron_config { get; set; }

        [DB(false)]
        public float melting_c { get; set; }

        [DB(false)]
        public string melting_c_pres { get; set; }

        [DB(false)]
        public float boiling_c { get; set; }

        [DB(false)]
        public string boiling_c_pres { get; set; }

        [DB(false)]
        public float melting_k { get; set; }

        [DB(false)]
        public string melting_k_pres { get; set; }

        [DB(false)]
        public float boiling_k { get; set; }

        [DB(false)]
        public string boiling_k_pres { get; set; }

        [DB(false)]
        public float melting_f { get; set; }

        [DB(false)]
        public string melting_f_pres { get; set; }

        [DB(false)]
        public float boiling_f { get; set; }

        [DB(false)]
        public string boiling_f_pres { get; set; }

        [DB(false)]
        public string sublimes { get; set; }

        [DB(false)]
        public float rel_atomic_mass { get; set; }

        [DB(false)]
        public string rel_atomic_mass_pres { get; set; }

        [DB(false)]
        public string room_state { get; set; }

        /// <summary>
        /// Raw isotope text from the database, kept private and exposed only through key_isotopes
        /// once parseIsotopes has run.
        /// </summary>
        [DB(true)]
        private string isotopes { get; set; }
        /// <summary>
        /// Has no DB attribute, so it is never selected from the database and is only filled by
        /// parseIsotopes.
        /// </summary>
        public string key_isotopes { get; set; }

        [DB(false)]
        public float radius_non_bonded { get; set; }

        [DB(false)]
        public string radius_non_bonded_pres { get; set; }

        [DB(false)]
        public float electronegativity { get; set; }

        [DB(false)]
        public string electronegativity_pres { get; set; }

        [DB(false)]
        public float ionisation_energy_1 { get; set; }

        [DB(false)]
        public string ionisation_energy_1_pres { get; set; }

        [DB(false)]
        public string audio_url { get; set; }

        /// <summary>
        /// Raw JSON text from the database, read only by parseVideos.
        /// </summary>
        [DB(true)]
        private string youtube_urls { get; set; }
        /// <summary>
        /// Holds the video URLs taken from youtube_urls, and is an empty list when there are none
        /// or the JSON cannot be parsed.
        /// </summary>
        public List<string> videos { get; set; }

        [DB(false)]
        public float supply_data_scarcity { get; set; }

        [DB(false)]
        public string supply_data_scarcity_pres { get; set; }

        [DB(false)]
        public float density_density { get; set; }

        [DB(false)]
        public string density_density_pres { get; set; }

        [DB(false)]
        public string image_usage_url { get; set; }

        [DB(false)]
        public string image_state_url { get; set; }

        /// <summary>
        /// Gives the trimmed group number, except that group 19 displays as "Lanthanides" and group
        /// 20 as "Actinides".
        /// </summary>
        public string Group
        {
            get
            {
                string g = group_num.Trim();
                if(g == "19")
                {
                    g = "Lanthanides";
                }
                else if(g == "20")
                {
                    g = "Actinides";
                }
                return g;
            }
        }

        /// <summary>
        /// Looks up a property by name through reflection and returns default(T) when no such
        /// property exists. The unboxing cast fails if T does not match the property's type.
        /// </summary>
        public T GetProperty<T>(string prop)
        {
            PropertyInfo pinfo = GetType().GetRuntimeProperty(prop);
            if (pinfo != null)
            {
                return (T)pinfo.GetValue(this);
            }
            return default(T);
        }

        public enum History
        {
            On,
            Off
        }

		public enum State
		{
			Solid,
			Liquid,
			Gas,
			Unknown
		}

		/// <summary>
		/// History state, current, or not yet discovered
		/// </summary>
		public History HistoryState { get; set; } 

		public State MatterState { get; set; }

		/// <summary>
		/// The percentage of highest value for element+trend field
		/// Where -1 means no value exist (normally displayed blank)
		/// </summary>
		public float TrendPercent { get; set; }

        /// <summary>
        /// Override the background and foreground colors
        /// </summary>
        public Color TrendBgColor { get; set; }
        public Color TrendFgColor { get; set; }

        /// <summary>
        /// Used when a group search is active and this element doesn't belong to the selected group
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// When true then group column numbers are modelled as a single node
        /// and in minor grid column 2 is split into 2,3 columns and close to others with an extra line between rows
        /// </summary>
        public bool GroupMode { get; set; }

        /// <summary>
        /// Records the current state of the element (its background color matters)
        /// </summary>
        public RenderingMode CurrentMode { get; set; }

        /// <summary>
        /// The shared connection from TorratiaData, which must be initialised before any
        /// ElementSummary is built.
        /// </summary>
        private SQLite.SQLiteConnection db = null;

        /// <summary>
        /// Raised at the end of every Update with the new CurrentMode, whether or not anything
        /// changed.
        /// </summary>
        public delegate void RedrawDelegate(RenderingMode mode);
        public event RedrawDelegate RedrawEvent;

        /// <summary>
        /// Assigns atomic_number and db before fetchSummaryData, because its query binds the atomic
        /// number and runs on db.
        /// </summary>
        public ElementSummary(int atomic_number)
        {
            this.atomic_number = atomic_number;
            db = TorratiaData.Instance().Connection();

            HistoryState = History.Off;
            MatterState = State.Unknown;
            TrendPercent = 0.0f;
            TrendBgColor = Color.Default;
            TrendFgColor = Color.White;
            Active = true;
            CurrentMode = RenderingMode.Normal;
            GroupMode = true;

            fetchSummaryData();
            SettingsController.Instance().RegisterClient(this);
            // Only the first summary for an atomic number is kept in the shared dictionary, so a
            // second one is logged and left out of it.
            if(!AppGeneral.ElementSummaries.ContainsKey(this.atomic_number))
            {
                AppGeneral.ElementSummaries.Add(this.atomic_number, this);
            }
            else
            {
                AppGeneral.ConsoleOutS("Already have " + this.atomic_number);
            }
        }

        /// <summary>
        /// Loads the full Elements row by its primary key.
        /// </summary>
        public Elements Fetch()
        {
            return db.Get<Elements>(atomic_number);
        }

        /// <summary>
        /// Returns 0 for a null field or one that Elements does not have, so only real column names
        /// reach the SQL. The aggregate is aliased back to the field name so that the mapper stores
        /// it in that property of an Elements object. The where text is appended directly, so it
        /// must start with a space, e.g. " WHERE period = '2'". The property must be a float, or
        /// the cast fails.
        /// </summary>
        public static float getMaxValue(string field, string where)
        {
            if (field == null || typeof(Elements).GetRuntimeProperty(field) == null)
            {
                return 0.0f;
            }
            var query = "SELECT MAX(" + field + ") as " + field + " FROM elements" + where;
            var data = TorratiaData.Instance().Connection().Query<Elements>(query);
            if (data.Count() == 1)
            {
                var prop = data.ElementAt(0).GetType().GetRuntimeProperty(field);
                if (prop != null)
                {
                    return (float)prop.GetValue(data.ElementAt(0));
                }
            }
            return 0.0f;
        }

        /// <summary>
        /// Works the same way as getMaxValue but uses MIN, returning 0 when the field is unknown or
        /// the query does not return exactly one row.
        /// </summary>
        public static float getMinValue(string field, string where)
        {
            if (field == null || typeof(Elements).GetRuntimeProperty(field) == null)
            {
                return 0.0f;
            }
            var query = "SELECT MIN(" + field + ") as " + field + " FROM elements" + where;
            var data = TorratiaData.Instance().Connection().Query<Elements>(query);
            if (data.Count() == 1)
            {
                var prop = data.ElementAt(0).GetType().GetRuntimeProperty(field);
                if (prop != null)
                {
                    return (float)prop.GetValue(data.ElementAt(0));
                }
            }
            return 0.0f;
        }

        /// <summary>
        /// Queried again on every read and not cached, and returns an empty string unless exactly
        /// one row matches.
        /// </summary>
        public string audio_transcript
        {
            get
            {
                var data = db.Query<Elements>("SELECT audio_transcript FROM elements WHERE atomic_number = ?", atomic_number);
                if (data.Count() == 1)
                {
                    return data.ElementAt(0).audio_transcript;
                }
                return "";
            }
        }

        /// <summary>
        /// Fetch summary data from the database using the properties marked with the DB attribute
        /// </summary>
        private void fetchSummaryData()
        {
            string select = "SELECT ";
            List<string> list = new List<string>();

            Dictionary<string, PropertyInfo> info = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo pinfo in GetType().GetRuntimeProperties())
            {
                if (pinfo.GetCustomAttributes(typeof(DB), true).Count() == 1)
                {
                    list.Add(pinfo.Name);
                    info.Add(pinfo.Name, pinfo);
                }
            }
            string fields = String.Join(",", list);
            select += fields + " FROM elements WHERE atomic_number = ?";

            var data = db.Query<Elements>(select, atomic_number);

            if (data.Count() == 1)
            {
                Elements el = data.ElementAt(0);
                foreach (string name in list)
                {
                    var sourceProp = el.GetType().GetRuntimeProperty(name);
                    var targetProp = info[name];
                    // Copies a value only when the target can be written and Elements has a
                    // readable property of the same name.
                    if (targetProp != null)
                    {
                        if (targetProp.CanWrite && sourceProp != null && sourceProp.CanRead)
                        {
                            targetProp.SetValue(this, sourceProp.GetValue(el));
                        }
                    }
                }
            }

            // The parsers must run after the copy loop because they read the private raw columns
            // it fills.
            parseIsotopes();
            parseVideos();
        }

        /// <summary>
        /// Group compares the trimmed group number with the setting's integer value, e.g. a setting
        /// of 17 matches "17". Period compares the untrimmed text, and Block compares against the
        /// setting's enum name. Under Classification, metalloids pass for both Metal and NonMetal,
        /// and atomic numbers 113 to 118 pass for any classification value. Any other filter mode
        /// returns false.
        /// </summary>
        public bool visibleWithFilters(Filters filters)
        {
            if (filters.CurrentMode == Filters.Mode.None)
            {
                return true;
            }
            else if (filters.CurrentMode == Filters.Mode.Group)
            {
                return group_num.Trim() == ((int)(filters.Setting)).ToString();
            }
            else if (filters.CurrentMode == Filters.Mode.Period)
            {
                return period == ((int)(filters.Setting)).ToString();
            }
            else if (filters.CurrentMode == Filters.Mode.Block)
            {
                return block == filters.Setting.ToString();
            }
            else if (filters.CurrentMode == Filters.Mode.Classification)
            {
                Classification.Metal m = (Classification.Metal) filters.Setting;
                if (m == Classification.Metal.Metal)
                {
                    if (property == "metal" || property == "metalloid")
                    {
                        return true;
                    }
                }
                if (m == Classification.Metal.NonMetal)
                {
                    if (property == "non-metal" || property == "metalloid")
                    {
                        return true;
                    }
                }
                if (atomic_number >= 113 && atomic_number <= 118)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Indicate which elements have data and to record the percentages of the biggest
        /// compared to the other elements.
        /// </summary>
        /// <param name="filters"></param>
        /// <param name="mode"></param>
        /// <param name="trend"></param>
        public void Update(Filters filters, Mode mode, Trend trend)
        {
            // Group mode stays on only for group filters whose value is below
            // Classification.Period.Lanthanides.
            GroupMode = filters.CurrentMode == Filters.Mode.Group && (int)filters.Setting < (int)Classification.Period.Lanthanides;

            if (mode == Mode.Normal)
            {
                if (visibleWithFilters(filters))
                {
                    // Metalloid rendering applies only under a Classification filter, and covers
                    // elements whose property is "metalloid" as well as atomic numbers 113 to 118.
                    bool metalloid = false;
					if(filters.CurrentMode == Filters.Mode.Classification)
					{
						if(property == "metalloid")
						{
							metalloid = true;
						}
						else if(atomic_number >= 113 && atomic_number <= 118)
						{
							metalloid = true;
						}
					}
                
                    if (trend.Field == null)
                    {
                        CurrentMode = (metalloid ? RenderingMode.Metaloid : RenderingMode.Normal);
                    }
                    else
                    {
                        // Display a trend graph
                        CurrentMode = (metalloid ? RenderingMode.TrendMetaloid : RenderingMode.Trend);
                        // Resets the colours on every trend pass, so an earlier scarcity colour
                        // never carries over to another field.
                        TrendBgColor = Color.Default;
                        TrendFgColor = Color.White;

                        float value = 0.0f;
                        // trend.Field must name a float property of this class, because the
                        // unboxing cast fails for any other type. A name that is not found leaves
                        // the value at 0.
                        var prop = GetType().GetRuntimeProperty(trend.Field);
                        if (prop != null)
                        {
                            value = (float)prop.GetValue(this);
                        }

                        // A zero value is treated as missing data, so TrendPercent becomes -1. A
                        // zero maximum gives 0 to avoid dividing by zero.
                        if (value == 0.0f)
                        {
                            TrendPercent = -1.0f;
                        }
                        else if (trend.MaxValue == 0.0f)
                        {
                            TrendPercent = 0.0f;
                        }
                        else if (trend.Field == "supply_data_scarcity")
                        {
                            TrendPercent = 100.0f;
                            // Scarcity bins, high, medium, low
                            if (value >= 0.1 && value < 5)
                            {
                                TrendBgColor = Color.FromHex("64A70B");
                                TrendFgColor = Color.Black;
                            }
                            else if (value >= 5 && value < 6.5)
                            {
                                TrendBgColor = Color.FromHex("CA8D00");
                                TrendFgColor = Color.Black;
                            }
                            else
                            {
                                TrendBgColor = Color.FromHex("EB0C0C");
                            }
                        }
                        else
                        {
                            // Scales the value against the column maximum, e.g. 50 with a MaxValue
                            // of 200 gives 25.
                            TrendPercent = (value / trend.MaxValue) * 100.0f;
                        }
                    }
                }
                else
                {
                    CurrentMode = RenderingMode.Off;
                }
            }
            else if (mode == Mode.Temperature)
            {
                CurrentMode = RenderingMode.Temperature;

                // Atomic numbers 96 to 103 are solid below melting_k, liquid only when the setting
                // equals melting_k rounded, and Unknown otherwise.
                if (atomic_number >= 96 && atomic_number <= 103)
                {
                    if (SettingsController.Instance().Temperature < melting_k)
                    {
                        MatterState = State.Solid;
                    }
                    else if (SettingsController.Instance().Temperature == Math.Round(melting_k))
                    {
                        MatterState = State.Liquid;
                    }
                    else
                    {
                        MatterState = State.Unknown;
                    }
                }
                else
                {
                    // When both Celsius values are zero the element is treated as having no
                    // temperature data.
                    if (boiling_c == 0.0f && melting_c == 0.0f)
                    {
                        MatterState = State.Unknown;
                    }
                    else
                    {
                        if (SettingsController.Instance().Temperature < melting_k)
                        {
                            MatterState = State.Solid;
                            // Helium (atomic number 2) is shown as liquid even below melting_k.
                            if (atomic_number == 2)
                            {
                                MatterState = State.Liquid;
                            }
                        }
                        else if (SettingsController.Instance().Temperature > boiling_k)
                        {
                            MatterState = State.Gas;
                        }
                        else
                        {
                            MatterState = State.Liquid;
                        }
                    }
                }
            }
            else if (mode == Mode.History)
            {
                CurrentMode = RenderingMode.History;
                // An unknown date (zero) counts as discovered for atomic numbers below 112, and
                // otherwise as not yet discovered.
                if (discovery_date == 0.0f)
                {
                    HistoryState = (atomic_number < 112 ? History.On : History.Off);
                }
                else if (discovery_date > SettingsController.Instance().Year)
                {
                    HistoryState = History.Off;
                }
                else
                {
                    HistoryState = History.On;
                }
            }

            if (RedrawEvent != null)
            {
                RedrawEvent(CurrentMode);
            }
        }

        private void parseIsotopes()
        {
            key_isotopes = Elements.KeyIsotopesAsString(isotopes);
        }

        private void parseVideos()
        {
            videos = new List<string>();

            if (youtube_urls != null)
            {
                try
                {
                    // The JSON must be an object, and only string values under the key
                    // youtube_url_univ_nottingham are collected. Any parse or cast exception
                    // leaves the list empty.
                    JObject o = (JObject)JsonConvert.DeserializeObject(youtube_urls);
                    foreach (JProperty p in o.Properties())
                    {
                        if (p.Value.Type == JTokenType.String && p.Name == "youtube_url_univ_nottingham")
                        {
                            videos.Add(p.Value.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                   
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is neither a date nor a description. If a description
        /// exists and differs from the date's text, e.g. a date of 1774 with the description "1774"
        /// matches, the translated "unknown" text is shown instead. Otherwise the result is the
        /// date followed by " by " and the discoverer when one is set.
        /// </summary>
        public string DiscovererAndDiscoveryDate
        {
            get
            {
                string presentation = "";
                if ((discovery_date != 0.0f) || (!string.IsNullOrWhiteSpace(discovery_date_description)))
                {
                    if (!string.IsNullOrWhiteSpace(discovery_date_description) && discovery_date.ToString() != discovery_date_description)
                    {
                        presentation = GC_XamarinLib.i18n.Translate("general.unknown");
                    }
                    else
                    {
                        presentation = discovery_date.ToString() + (discovered_by != null ? " by " + discovered_by : "");
                    }
                }
                else
                {
                    presentation = "";
                }
                return presentation;
            }
        }

        /// <summary>
        /// Uses the same rules as DiscovererAndDiscoveryDate but without the discoverer.
        /// </summary>
        public string DiscoveryDate
        {
            get
            {
                string presentation = "";
                if ((discovery_date != 0.0f) || (!string.IsNullOrWhiteSpace(discovery_date_description)))
                {
                    if (!string.IsNullOrWhiteSpace(discovery_date_description) && discovery_date.ToString() != discovery_date_description)
                    {
                        presentation = GC_XamarinLib.i18n.Translate("general.unknown");
                    }
                    else
                    {
                        presentation = discovery_date.ToString();
                    }
                }
                else
                {
                    presentation = "";
                }
                return presentation;
            }
        }

        /// <summary>
        /// Builds the property name from the mode, e.g. TemperatureMode C becomes melting_c_pres.
        /// It returns the empty text, or the translated "unknown" when empty is null, if that value
        /// is missing or empty. A sublimes value of "true" in any case puts the sublimes prefix in
        /// front, and the user's temperature symbol is added when units is true.
        /// </summary>
        public string Melting(TemperatureMode mode, string empty = null, bool units = true)
        {
            string presentation = (empty == null ? GC_XamarinLib.i18n.Translate("general.unknown") : empty);
            string temp = GetProperty<string>("melting_" + mode.ToString().ToLower() + "_pres");
            if (!string.IsNullOrEmpty(temp))
            {
                if (sublimes.ToLower() == "true")
                {
                    presentation = GC_XamarinLib.i18n.Translate("preview.sublimes") + temp;
                }
                else
                {
                    presentation = temp;
                }
                if (units)
                {
                    presentation += UserSettings.Instance.TempSymbol;
                }
            }
            return presentation;
        }

        /// <summary>
        /// Works the same way as Melting but reads the boiling_*_pres property.
        /// </summary>
        public string Boiling(TemperatureMode mode, string empty = null, bool units = true)
        {
            string presentation = (empty == null ? GC_XamarinLib.i18n.Translate("general.unknown") : empty);
            string temp = GetProperty<string>("boiling_" + mode.ToString().ToLower() + "_pres");
            if (!string.IsNullOrEmpty(temp))
            {
                if (sublimes.ToLower() == "true")
                {
                    presentation = GC_XamarinLib.i18n.Translate("preview.sublimes") + temp;
                }
                else
                {
                    presentation = temp;
                }
                if (units)
                {
                    presentation += UserSettings.Instance.TempSymbol;
                }
            }
            return presentation;
        }
    }
}
