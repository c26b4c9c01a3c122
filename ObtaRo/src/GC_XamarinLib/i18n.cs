/*
 * Loads one JSON string table for the current UI culture, falls back to a default language, and
 * looks up dotted keys in that table through static Translate calls. Initialise must run first,
 * and only its first successful call has effect. The private constructor reads the file through
 * the supplied Ii18nHelper and only then sets the static flag. Until then, or if loading threw,
 * Translate and TranslateParams return their input unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SolteLin;

namespace GC_XamarinLib
{
    public class i18n
    {
        public enum Format
        {
            JSON,
            iOS,
            Android,
            ResX
        }

        /// <summary>
        /// instance and isInitialised are shared by every static call. isInitialised is set only
        /// after the constructor has loaded a file, so a failed load leaves both unset and a later
        /// Initialise can try again.
        /// </summary>
        static private i18n instance = null;
        static private bool isInitialised = false;

        private string BaseName;
        private Format FileFormat;
        private string Fallback;

        private CultureInfo Culture;
        private Ii18nHelper i18nHelper;

        JObject langRes = null;

        private i18n(Ii18nHelper i18nHelper, string baseName, Format format, string fallback)
        {
            this.i18nHelper = i18nHelper;

            BaseName = baseName;
            FileFormat = format;
            Fallback = fallback;
            Culture = System.Globalization.CultureInfo.CurrentUICulture;

            // Only JSON is handled; any other Format throws before isInitialised is set.
            if (format == Format.JSON)
            {
                InitialiseJSON();
            }
            else
            {
                throw new Exception("i18n file format " + FileFormat.ToString() + " not supported");
            }
            isInitialised = true;
        }

        static public void Initialise(Ii18nHelper i18nHelper, string baseName = "lang_", Format format = Format.JSON, string fallback = "enGB")
        {
            if (isInitialised)
                return;
            
            instance = new i18n(i18nHelper, baseName, format, fallback);
        }

        private void InitialiseJSON()
        {
            // The culture name loses its hyphen: en-GB with the default base gives lang_enGB.json,
            // combined with the helper's base folder.
            string filename = Filename(BaseName + Culture.Name.Replace("-", "") + ".json");

            if (i18nHelper.FileExists(filename))
            {
                langRes = (JObject)JsonConvert.DeserializeObject(i18nHelper.GetFile(filename));
                return;
            }

            // Fallback is used as written, so it must already be in the hyphen-free form, such as
            // enGB.
            filename = Filename(BaseName + Fallback + ".json");

            if (i18nHelper.FileExists(filename))
            {
                langRes = (JObject)JsonConvert.DeserializeObject(i18nHelper.GetFile(filename));
                return;
            }

            throw new Exception("No resources found for default language " + filename);
        }

        private string Filename(string baseFile)
        {
            return Path.Combine(i18nHelper.BaseName, baseFile);
        }

        /// <summary>
        /// Delegates with an empty args array, so String.Format is skipped and braces in the value
        /// stay literal.
        /// </summary>
        static public string Translate(string source)
        {
            if (!isInitialised)
                return source;
            return TranslateParams(source);
        }

        static public string TranslateParams(string source, params string[] args)
        {
            if (!isInitialised)
                return source;
            return instance._Translate(source, args);
        }

        private string _Translate(string source, params string[] args)
        {
            // This starting value is returned when the lookup throws; if only String.Format
            // throws, the unformatted text is returned instead.
            string value = "MISSING: " + source;

            try
            {
                if (FileFormat == Format.JSON)
                {
                    value = getJsonKey(source);
                }

                if (args.Length > 0)
                    value = String.Format(value, args);
            } catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Walks nested objects one dot segment at a time: "menu.file.open" reads
        /// langRes["menu"]["file"] and returns its "open" string. A key with no dot leaves current
        /// null, so the final read throws and the caller returns its MISSING text.
        /// </summary>
        private string getJsonKey(string key)
        {
            string[] bits = key.Split('.');
            JObject current = null;

            for (int i = 0; i < (bits.Length - 1); i++)
            {
                if (i == 0)
                    current = (JObject)langRes[bits[i]];
                else
                    current = (JObject)current[bits[i]];
            }
            return (string)current[bits[bits.Length - 1]];
        }
    } // class i18n
} // namespace GC_XamarinLib
