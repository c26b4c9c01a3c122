/*
 * Wraps an element row with helpers that turn its JSON-text columns into typed lists and its
 * numeric columns into display strings. The JSON arrays are parsed with Newtonsoft and read object
 * by object through GetString. Any parse or shape failure stops the loop and leaves a partial or
 * empty list rather than throwing. Properties whose names are built at run time are reached
 * through GetProperty's reflection, so a name that matches no property gives null. Missing display
 * values become an en dash, and translated words come from i18n.Translate.
 */
using GC_XamarinLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using i18n = GC_XamarinLib.i18n;

namespace ObtaRo
{
   /// <summary>
   /// Instances must be made through this constructor before GetArrayProperties is used, since that
   /// method depends on ArrayProperties being filled.
   /// </summary>
   public class Elements : BaseElements
   {
      /// <summary>
      /// Maps each accepted JSON-array column to the key read as the second item of every pair in
      /// GetArrayProperties.
      /// </summary>
      private Dictionary<string, string> ArrayProperties;

      public Elements() 
      {
         // Dictionary.Add throws on a repeated key, so each column may be listed once. The three
         // moduli share the key "modulus_pres".
         ArrayProperties = new Dictionary<string, string>();
         ArrayProperties.Add("specific_heat_capacity", "specific_heat_capacity_pres");
         ArrayProperties.Add("bulk_modulus", "modulus_pres");
         ArrayProperties.Add("youngs_modulus", "modulus_pres");
         ArrayProperties.Add("shear_modulus", "modulus_pres");
      }

      /// <summary>
      /// Returns [name, value] pairs from the named column. For example, bulk_modulus holding
      /// [{"name":"a","modulus_pres":"1"}] gives [["a","1"]]. An unlisted name gives an empty list.
      /// An object lacking either key throws inside GetString, which ends the loop but keeps the
      /// pairs already added.
      /// </summary>
      public List<List<string>> GetArrayProperties(string prop)
      {
         List<List<string>> list = new List<List<string>>();

         if(ArrayProperties.ContainsKey(prop))
         {
            string extraAttr = ArrayProperties[prop];
            try
            {
               string val = GetProperty<string>(prop);
               if(!string.IsNullOrEmpty(val))
               {
                  // A non-array JSON value fails this cast, and the text "null" deserialises to
                  // null and fails in foreach; both land in the catch below.
                  JArray arry = (JArray)JsonConvert.DeserializeObject(val);
                  foreach(JObject obj in arry)
                  {
                     string name = GetString(obj, "name", false);
                     string extra = GetString(obj, extraAttr, false);
                     list.Add(new List<string>() { name, extra });
                  }
               }
            }
            catch(Exception)
            {
               ;
            }
         }

         return list;
      }

      /// <summary>
      /// With enDash on, every blank field becomes "–" so each isotope cell has text. Atomic mass
      /// and abundance come from the *_pres keys, and key_isotope becomes true only for the text
      /// "true".
      /// </summary>
      public static List<Isotope> GetIsotopes(string json)
      {
         List<Isotope> list = new List<Isotope>();
         if(!string.IsNullOrEmpty(json))
         {
            try
            {
               JArray arry = (JArray)JsonConvert.DeserializeObject(json);
               foreach (JObject obj in arry)
               {
                  list.Add(new Isotope
                  {
                     key_isotope = GetStrBool(obj, "key_isotope"),
                     isotope = GetString(obj, "isotope", true),
                     atomic_mass = GetString(obj, "atomic_mass_pres", true),
                     abundance = GetString(obj, "abundance_pres", true),
                     half_life = GetString(obj, "half_life", true),
                     decay_mode = GetString(obj, "decay_mode", true)
                  });
               }
            }
            catch(Exception)
            {
               ;
            }
         }
         return list;
      }

      /// <summary>
      /// enDash is off here, so missing values stay null rather than becoming a dash.
      /// </summary>
      public List<Density> GetDensities()
      {
         List<Density> list = new List<Density>();

         if(!string.IsNullOrEmpty(density))
         {
            try
            {
               JArray arry = (JArray)JsonConvert.DeserializeObject(density);

               foreach (JObject obj in arry)
               {
                  list.Add(new Density
                  {
                     density = GetString(obj, "density_pres", false),
                     name = GetString(obj, "name", false),
                     temp_k = GetString(obj, "temperature_k_pres", false)
                  });
               }
            }
            catch(Exception)
            {
               ;
            }
         }

         return list;
      }

      /// <summary>
      /// Collects item + "1" through item + count, e.g. "country_mined_" reads country_mined_1 to
      /// country_mined_3. Null or empty values are skipped, so the list holds 0 to count items. A
      /// missing key throws and is caught here, returning what was gathered before it, so the
      /// caller's loop goes on.
      /// </summary>
      private List<string> GetValues(JObject obj, string item, int count = 3)
      {
         List<string> list = new List<string>();

         try
         {
            for (int i = 1; i <= count; i++)
            {
               string val = GetString(obj, item + i.ToString(), false);
               if(!string.IsNullOrEmpty(val))
               {
                  list.Add(val);
               }
            }
         }
         catch(Exception)
         {
            ;
         }

         return list;
      }

      /// <summary>
      /// Uses Empty, which also rejects the text "null". Unlike the other parsers, its catch writes
      /// the exception through AppGeneral.ConsoleOutS.
      /// </summary>
      public List<Supply> GetSupplyData()
      {
         List<Supply> list = new List<Supply>();

         if (!Empty(supply_data))
         {
            try
            {
               JArray arry = (JArray)JsonConvert.DeserializeObject(supply_data);

               foreach (JObject obj in arry)
               {
                  List<string> country_mined = GetValues(obj, "country_mined_");
                  List<string> country_production = GetValues(obj, "country_production_");

                  list.Add(new Supply
                  {
                     name = GetString(obj, "name", false),
                     scarcity = GetString(obj, "scarcity_pres", false),
                     abundance = GetString(obj, "abundance_pres", false),
                     reserve_base = GetString(obj, "reserve_base_pres", false),
                     production_concentration = GetString(obj, "production_concentration_pres", false),
                     stability_producer = GetString(obj, "stability_producer_pres", false),
                     stability_reserve = GetString(obj, "stability_reserve_pres", false),
                     recycling_rate = GetString(obj, "recycling_rate", false),
                     substitutability = GetString(obj, "substitutability", false),
                     country_mined = country_mined,
                     country_production = country_production
                  });
               }
            }
            catch(Exception try_ex)
            {
               AppGeneral.ConsoleOutS(try_ex.ToString());
            }
         }

         return list;
      }

      /// <summary>
      /// Parses this row's own isotopes column through the static overload.
      /// </summary>
      public List<Isotope> GetIsotopes()
      {
         return GetIsotopes(isotopes);
      }

      /// <summary>
      /// The JObject indexer gives null for an absent key, so .Type then throws; every caller
      /// relies on its own catch for that. A JSON null yields null, and with enDash any null or
      /// whitespace result becomes "–". A numeric token cast to string gives its text.
      /// </summary>
      static string GetString(JObject obj, string attr, bool enDash = false)
      {
         string val = null;

         if(obj[attr].Type != JTokenType.Null)
         {
            val = (string)obj[attr];
         }

         if(enDash && string.IsNullOrWhiteSpace(val))
         {
            val = "–";
         }

         return val;
      }

      /// <summary>
      /// True for null, "" and the literal text "null".
      /// </summary>
      public static bool Empty(string str)
      {
         if (string.IsNullOrEmpty(str) || str == "null")
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// Case-insensitive match: a JSON true token casts to "True", which lowers to "true". Any
      /// other value or a missing value gives false.
      /// </summary>
      static bool GetStrBool(JObject obj, string attr)
      {
         string val = GetString(obj, attr);
         return (val != null) && (val.ToLower() == "true");
      }

      /// <summary>
      /// Gets a list of key isotopes from a json string and returns it as a string.
      /// </summary>
      /// <param name="json">Json string containing the isotope data</param>
      /// <returns>A string containg the key isotopes</returns>
      public static string KeyIsotopesAsString(string json)
      {
         List<string> keys = new List<string>();

         if(json!= null)
         {
            try
            {
               JArray arry = (JArray)JsonConvert.DeserializeObject(json);
               foreach (JObject obj in arry)
               {
                  // Looser than GetStrBool: any non-null key_isotope other than "false" counts, so
                  // "yes" is kept here but is false there. With no matches, or null JSON, Join
                  // returns "".
                  if (obj["key_isotope"].Type != JTokenType.Null && ((string)obj["key_isotope"]).ToLower() != "false")
                  {
                     keys.Add((string)obj["isotope"]);
                  }
               }
            }
            catch(Exception)
            {
               ;
            }
         }

         return string.Join(", ", keys);
      }

      /// <summary>
      /// GetRuntimeProperty also finds inherited public properties such as those of BaseElements.
      /// The (T) cast throws if the property's type differs, e.g. asking for string from a float
      /// property. An unknown name returns default, which is null for string.
      /// </summary>
      public T GetProperty<T>(string prop)
      {
          PropertyInfo p = this.GetType().GetRuntimeProperty(prop);

          if (p != null)
          {
              return (T)p.GetValue(this);
          }

          return default(T);
      }

      /// <summary>
      /// For example, n = 3 reads ionisation_energy_3_pres. An n outside 1 to 8, or a null value,
      /// gives "–".
      /// </summary>
      public string IonisationPres(int n)
      {
         if(n < 1 || n > 8)
         {
            return "–";
         }

         string val = GetProperty<string>("ionisation_energy_" + n + "_pres");
         if (val != null)
         {
            return val;
         }
         return "–";
      }

      /// <summary>
      /// The loop reaches 9, whose name matches no property and so gives null. Any non-null value,
      /// even an empty string, makes the result true.
      /// </summary>
      public bool HasIonisation()
      {
         bool ret = false;

         for (int i = 1; i <= 9; i++)
         {
            string val = GetProperty<string>("ionisation_energy_" + i + "_pres");
            if (val != null)
            {
               ret = true;
               break;
            }
         }

         return ret;
      }

      /// <summary>
      /// Tries every integer from 400 to 2400, 2001 reflection lookups. Only multiples of 200 match
      /// a property; every other name returns null.
      /// </summary>
      public bool HasVapourPres()
      {
         bool ret = false;

         for (int i = 400; i <= 2400; i++)
         {
            string val = GetProperty<string>("vp_" + i + "_pres");
            if (val != null)
            {
               ret = true;
               break;
            }
         }

         return ret;
      }

      /// <summary>
      /// Values between the steps, such as 450, and multiples of 200 above 2400, such as 2600, pass
      /// this guard but match no property, so they too end at the final "–".
      /// </summary>
      public string VapourPres (int n)
      {
         if (n < 400 || (n > 2400 && (n % 200) != 0))
         {
            return "–";
         }

         string val = GetProperty<string>("vp_" + n + "_pres");
         if (val != null)
         {
            return val;
         }
         return "–";
      }

      /// <summary>
      /// Trims group_num, turns "19" into "Lanthanides" and "20" into "Actinides", and passes any
      /// other text through trimmed.
      /// </summary>
      public string Group
      {
         get
         {
            string ret = group_num.Trim();
            if(ret == "19")
            {
               ret = "Lanthanides";
            }
            else if(ret == "20")
            {
               ret = "Actinides";
            }
            return ret;
         }
      }

      /// <summary>
      /// A date of 0 with a blank description gives "". A description that differs from the date's
      /// text is shown alone. Otherwise the date's text is used, plus the translated "by" word and
      /// discovered_by when that is non-blank. For example, date 1774, description "1774" and
      /// discoverer "X" give "1774 &lt;by&gt; X ", with a trailing space. The date's text depends
      /// on float.ToString.
      /// </summary>
      public string DiscoveryInfo
      {
         get
         {
            string info = "";

            if(discovery_date != 0 || !string.IsNullOrWhiteSpace(discovery_date_description))
            {
               if(!string.IsNullOrWhiteSpace(discovery_date_description))
               {
                  if(discovery_date.ToString() != discovery_date_description)
                  {
                     info = discovery_date_description;
                  }
                  else
                  {
                     info = discovery_date.ToString();
                     if (!string.IsNullOrWhiteSpace(discovered_by))
                     {
                        info += " " + i18n.Translate("detail.by") + " " + discovered_by + " ";
                     }
                  }
               }
               else
               {
                  info = discovery_date.ToString();
                  if (!string.IsNullOrWhiteSpace(discovered_by))
                  {
                     info += " " + i18n.Translate("detail.by") + " " + discovered_by + " ";
                  }
               }
            }
            else
            {
               info = "";
            }

            return info;
         }
      }

      /// <summary>
      /// Wraps the text in brackets when rel_atomic_mass_stable is null, e.g. "98" becomes "[98]".
      /// Otherwise the text is unchanged.
      /// </summary>
      public string RelativeAtomicMass
      {
         get
         {
            string val = rel_atomic_mass_pres;
            if(rel_atomic_mass_stable == null)
            {
               val = "[" + val + "]";
            }
            return val;
         }
      }

      /// <summary>
      /// Holds the JSON strings as read; fields may be null, since GetDensities does not substitute
      /// dashes.
      /// </summary>
      public class Density
      {
         public string name { get; set; }
         public string density { get; set; }
         public string temp_k { get; set; }
      }

      /// <summary>
      /// Empty is true only when every string is null or whitespace and both lists are empty. The
      /// lists must be non-null, which GetSupplyData ensures because GetValues always returns a
      /// list.
      /// </summary>
      public class Supply
      {
         public string name { get; set; }
         public string scarcity { get; set; }
         public string abundance { get; set; }
         public string reserve_base { get; set; }
         public string production_concentration { get; set; }
         public string stability_producer { get; set; }
         public string stability_reserve { get; set; }
         public string recycling_rate { get; set; }
         public string substitutability { get; set; }
         public List<string> country_mined { get; set; }
         public List<string> country_production { get; set; }
         public bool Empty 
         { 
            get 
            {
               return (
                 string.IsNullOrWhiteSpace(name) &&
                 string.IsNullOrWhiteSpace(scarcity) &&
                 string.IsNullOrWhiteSpace(abundance) &&
                 string.IsNullOrWhiteSpace(reserve_base) &&
                 string.IsNullOrWhiteSpace(production_concentration) &&
                 string.IsNullOrWhiteSpace(stability_producer) &&
                 string.IsNullOrWhiteSpace(stability_reserve) &&
                 string.IsNullOrWhiteSpace(recycling_rate) &&
                 string.IsNullOrWhiteSpace(substitutability) &&
                 country_mined.Count == 0 && 
                 country_production.Count == 0 );
            }
         }
      }

      /// <summary>
      /// half_life_expanded replaces " y", " d", " h", " m" and " s" in that order with a space
      /// plus the translated word, e.g. "5 y" becomes "5 " + Translate("oxidation.y"). Replace
      /// matches the pair anywhere in the text, including at the start of a longer word. Later
      /// replacements also run over text inserted by earlier ones.
      /// </summary>
      public class Isotope
      {
         public bool key_isotope { get; set; }
         public string isotope { get; set; }
         public string atomic_mass { get; set; }
         public string abundance { get; set; }
         public string half_life { get; set; }
         public string half_life_expanded
         {
            get
            {
               string val = half_life;
               if(! string.IsNullOrEmpty(val))
               {
                  val = val.Replace(" y", " " + i18n.Translate("oxidation.y"));
                  val = val.Replace(" d", " " + i18n.Translate("oxidation.d"));
                  val = val.Replace(" h", " " + i18n.Translate("oxidation.h"));
                  val = val.Replace(" m", " " + i18n.Translate("oxidation.m"));
                  val = val.Replace(" s", " " + i18n.Translate("oxidation.s"));
               }
               return val;
            }
         }
         public string decay_mode { get; set; }
      }
   }
}
