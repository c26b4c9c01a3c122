/*
 * Runs a one-off background sync of local database content against a remote JSON index. Initialise
 * creates the single instance, whose constructor starts a timer. When the timer fires, AttemptSync
 * either syncs or, if sync is enabled but the warning has not been shown yet, first asks
 * permission through a WarningBox on the stored overlay. DoSync fetches the index off the UI
 * thread and walks it entry by entry. Entries whose id starts with element rewrite one row of the
 * elements table column by column, and every other entry replaces the JSON body of the table of
 * that name. Deltas are fetched only when the server version is above the stored __version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using GC_XamarinLib;
using SolteLin;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObtaRo
{
    public class SyncManager
    {
        /// <summary>
        /// Overlay and control size are kept only for the permission WarningBox that AttemptSync
        /// may show later.
        /// </summary>
        RelativeLayout overlay;
        double controlSize;

        /// <summary>
        /// When true, the first attempt comes after 5 seconds, the pauses between index entries are
        /// skipped, and entries with no newer version are fetched whole and written again.
        /// </summary>
        bool TEST = false;

        static SyncManager syncManager; // singleton
        /// <summary>
        /// Default base address; GetJson appends every request path to it unless the environment
        /// variable overrides it.
        /// </summary>
        const string server = "https://sync.example";

        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =

        public static void Initialise(RelativeLayout overlay, double controlSize)
        {
            // Later calls are ignored, so the first overlay and control size stay in use and only
            // one timer is ever started.
            if (syncManager == null) {
                syncManager = new SyncManager(overlay, controlSize);
            }
        }

        private SyncManager(RelativeLayout overlay, double controlSize)
        {
            Random r = new Random();
            this.overlay = overlay;
            this.controlSize = controlSize;
            if (!TEST) {
                // Sync between 5 and 9 minutes after we have started
                Device.StartTimer(new TimeSpan(0, r.Next(5, 10), 0), AttemptSync);
            } else {
                Device.StartTimer(new TimeSpan(0, 0, 5), AttemptSync);
            }
        }

        /// <summary>
        /// Returning false stops the Device.StartTimer timer, so this runs once; if the prompt is
        /// declined, no sync comes from this timer.
        /// </summary>
        private bool AttemptSync()
        {
            bool doSync = UserSettings.Instance.SyncEnabled;

            if (!UserSettings.Instance.SyncWarningShown & doSync) {
                // Warning hasn't been shown so need to ask for
                // individual permission before we can perform any sync
                doSync= false;  

                WarningBox wb = WarningBox.OpenViewer(i18n.Translate("warn.sync_title"), i18n.Translate("warn.sync_body"), overlay, controlSize, i18n.Translate("warn.sync_question"));
                // The switch value is stored as SyncWarningShown only on Continue. Continue starts
                // a sync even with the switch off, in which case SyncWarningShown stays false and
                // the prompt can appear on a later attempt.
                wb.Setting += (bool obj) => {
                    UserSettings.Instance.SyncWarningShown = obj;
                };
                wb.Closed += (bool obj) => {
                    if (obj) {
                        DoSync();
                    }
                };
            }
            if (doSync) {
                DoSync();
            }

            return false;
        }

        /// <summary>
        /// The work runs on a pool thread through Task.Run, and the outer catches swallow every
        /// exception, so callers get neither a result nor an error.
        /// </summary>
        private async void DoSync()
        {
            try {
                await Task.Run(() => {
                    try {
                        if (TEST) {
                            AppGeneral.ConsoleOutS("SYNC TEST MODE");
                        }
                        
                        // See if anything needs updating
                        AppGeneral.ConsoleOutS("Sync kicked off");
                        try {
                            JToken index = GetJson("/");
                            if (index != null) {
                                // Waits for every entry, so LastSync follows the whole index and
                                // a bad entry is caught below.
                                ProcessIndex(index).Wait();
                            }
                        } catch (Exception e) {
                            AppGeneral.ConsoleOutS("Sync exception: " + e.ToString());
                        }

                        AppGeneral.ConsoleOutS("Sync complete");
                        // Reached even when fetching or processing the index threw, because the
                        // inner catch only logs; LastSync therefore marks the attempt, not a full
                        // success.
                        UserSettings.Instance.LastSync = DateTime.Now;
                    } catch (Exception) {
                    }
                    return 0;
                });
            } catch (Exception) {
            }
        }
        /// <summary>
        /// The path carries the item, its stored version and the target version, so element5 going
        /// from 3 to 4 requests /data/element5/deltas/3/4.
        /// </summary>
        private JToken GetDeltas(string item, int current, int version)
        {
            return GetJson("/data/" + item + "/deltas/" + current.ToString() + "/" + version.ToString());
        }

        /// <summary>
        /// Returns null when the download gives no text, when the text is not valid JSON, or when
        /// the parsed result is not a JToken.
        /// </summary>
        private JToken GetJson(string endpoint)
        {
            JToken result = null;

            // OBTARO_SYNC_SERVER points the app at another sync server, such as a local one.
            string url = (Environment.GetEnvironmentVariable("OBTARO_SYNC_SERVER") ?? server) + endpoint;

            String text = DependencyService.Get<IHttpDownload>().GetString(url);

            if (text != null) {
                try {
                    result = JsonConvert.DeserializeObject(text) as JToken;

                }
                catch (Exception) {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, so a"b becomes "a""b";
        /// table and column names taken from server data are passed through this before going into
        /// SQL text.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Entries are handled one after another, with a one-second pause after each one outside
        /// TEST. An entry needs a non-null id and version; the JObject indexer returns null for a
        /// missing key, so a missing field throws and ends the walk in DoSync's catch.
        /// </summary>
        private async Task ProcessIndex(JToken index)
        {
            // A non-array index makes this cast throw; the caller catches it.
            JArray a = (JArray)index;
            if (a != null) {
                foreach (JToken j in a) {
                    JObject item = (JObject)j;
                    if (item != null) {
                        if (item["id"].Type != JTokenType.Null && item["version"].Type != JTokenType.Null) {
                            string id = (string)item["id"];
                            string ver = (string)item["version"];

                            AppGeneral.ConsoleOutS("Process " + id);

                            // Ids starting with element go to ProcessElement; any other id is
                            // treated as a table name.
                            if (id.StartsWith("element")) {

                                ProcessElement(id, ver);
                                if (!TEST) {
                                    await Task.Delay(1000); // Give the server GC a break
                                }
                            } else {
                                ProcessItem(id, ver);
                                if (!TEST) {
                                    await Task.Delay(1000); // Give the server GC a break
                                }
                            }
                        }
                    }
                }
            }
        }

        //
        // Update a single periodic table element
        private void ProcessElement(string id, string version)
        {
            // The seven-letter prefix is cut off and the remaining number is zero-based, so
            // element0 is atomic number 1 and element5 is 6.
            int atomic_number = int.Parse(id.Substring(7)) + 1;
            int current = TorratiaData.Instance().Connection().ExecuteScalar<int>("SELECT __version FROM elements WHERE atomic_number  = " + atomic_number.ToString()); ;

            // Deltas are requested from the stored version up to the server's version, and only
            // when the server is ahead.
            if (int.Parse(version) > current) {
                JObject deltas = (JObject)GetDeltas(id, current, int.Parse(version));
                if (deltas != null) {
                    UpdateElement(atomic_number, deltas);
                }
            } else {
                AppGeneral.ConsoleOutS("No changes for " + id);
                if (TEST) {
                    // Fudge this TEST code path to take whole element record, which is effectively re-writing the existing record
                    JToken element = GetJson("/data/" + id);
                    UpdateElement(atomic_number, (JObject)element);
                }
            }
        }
        //
        // Update a non-element item
        private void ProcessItem(string id, string version)
        {
            // The s3file entry is skipped before any database access.
            if (id == "s3file") {
                AppGeneral.ConsoleOutS("Ignoring s3file");
                return;
            }
            // Special name clash handling - didn't expect this.
            string dbTable = id;
            // Only the table name changes; the server id references is still used for the deltas
            // request and as the key inside the deltas.
            if (id == "references") {
                dbTable = "refs";
            }

            int current = TorratiaData.Instance().Connection().ExecuteScalar<int>("SELECT __version FROM " + QuoteIdentifier(dbTable));
            if (int.Parse(version) > current) {
                JObject deltas = (JObject)GetDeltas(id, current, int.Parse(version));
                if (deltas != null) {
                    UpdateItem(id, deltas);
                }
            } else {
                AppGeneral.ConsoleOutS("No changes for " + id);
                if (TEST) {
                    // Fudge this TEST code path to take whole element record, which is effectively re-writing the existing record
                    JToken element = GetJson("/data/" + id);
                    UpdateItem(id, (JObject)element);
                }
            }
        }

        private void UpdateItem(string id, JObject deltas)
        {
            // The deltas must hold a non-null value under the item's own id and a __version; the
            // value under the id is stored whole as JSON text.
            if (deltas[id].Type != JTokenType.Null && deltas["__version"].Type != JTokenType.Null) {
                int version = (int)deltas["__version"];
                string json = JsonConvert.SerializeObject(deltas[id]);
                AppGeneral.ConsoleOutS("Updating " + id + " to version " + version.ToString());

                // Special name clash handling - didn't expect this.
                string dbTable = id;
                if (id == "references"){
                    dbTable = "refs";
                }
                // The condition on the _id field is vestigial from Android, but there is a single row on iOS too
                // so the where can stay in place
                try {
                    // Version and body are bound as parameters; only the quoted table name is
                    // built into the SQL text.
                    TorratiaData.Instance().Connection().Execute("UPDATE " + QuoteIdentifier(dbTable) + " SET __version = ?, body = ? WHERE _id = 1",  version, json);
                }catch (Exception e){
                    AppGeneral.ConsoleOutS("Update failed " + e.ToString());
                }
            }
        }

        private void UpdateElement(int atomic_number, JObject deltas)
        {
            if (deltas["__version"].Type != JTokenType.Null) {
                int version = (int)deltas["__version"];

                // Every property of the deltas becomes a SET clause, __version included. For
                // example, {"__version":4,"group":2,"name":null} for atomic number 6 gives UPDATE
                // elements SET "__version" = ?,"group_num" = ?,"name" = NULL WHERE atomic_number =
                // 6, with values "4" and "2".
                StringBuilder update = new StringBuilder("UPDATE elements SET ");
                List<string> values = new  List<string>();

                bool first = true;

                Dictionary<string, string> newImageUrls = new Dictionary<string, string>();

                foreach (JProperty pair in deltas.Properties()) { // All nulls that we may have set will be overwritten here
                    string col = pair.Name == "group" ? "group_num" : pair.Name;

                    if (!first) {
                        update.Append(",");
                    }
                    first = false;
                    // A JSON null becomes a C# null, a string is taken as it is, and any other
                    // value becomes its JSON text, so the number 2 becomes "2".
                    string q = pair.Value.Type == JTokenType.Null ? null : pair.Value.Type == JTokenType.String ? (string)pair.Value : JsonConvert.SerializeObject(pair.Value);

                    update.Append(QuoteIdentifier(col));
                    // Both a JSON null and the string null become SQL NULL with no parameter,
                    // which keeps values in step with the ? marks.
                    if (q == null || q == "null") {
                        update.Append(" = NULL");
                    } else {
                        update.Append(" = ?");
                        values.Add(q);
                    }

                    // Remember which image URLs have to be fetched next
                    if (col.StartsWith("image") && col.EndsWith("url")) {
                        // Only non-null columns whose names start with image and end with url are
                        // queued. They are fetched after the row update, whether or not the update
                        // succeeded.
                        if (q != null && q != "null") {
                            newImageUrls.Add(pair.Name, (string)pair.Value);
                        }
                    }
                }

                update.Append(" WHERE atomic_number = " + atomic_number.ToString());
                try {
                    AppGeneral.ConsoleOutS("Updating element " + atomic_number.ToString() + " to version " + version.ToString());
                    TorratiaData.Instance().Connection().Execute(update.ToString(), values.ToArray());
                } catch (Exception e) {
                    AppGeneral.ConsoleOutS("Update failed " + e.ToString());
                }

                // Time to recache images
                foreach (KeyValuePair<string, string> kp in newImageUrls) {
                    // Cache these images for later
                    try{
                        AppGeneral.ConsoleOutS("  Get new " + kp.Key + " image: " + kp.Value);
                        DependencyService.Get<IHttpDownload>().DownloadImage(kp.Value);
                    } catch (Exception e){
                        AppGeneral.ConsoleOutS("  Image download failed " + e.ToString());
                    }
                }
            }
        }
    }
}
