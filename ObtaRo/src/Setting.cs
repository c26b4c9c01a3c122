/*
 * Keeps named string settings in the SQLite table setting, one row per name because name is the
 * primary key. Initalise creates the table so that Set and Get have somewhere to work. Set writes
 * with insert-or-replace, so setting an existing name overwrites its value, and Get returns the
 * stored value or an empty string.
 */
using System;
using SQLite;
using Newtonsoft.Json.Linq;
using GC_XamarinLib;

namespace ObtaRo
{
    [Table ("setting")]
    public class Setting
    {
        public Setting() {
        }
        [Column("name"), PrimaryKey]
        public string name { get; set; }
        [Column("value")]
        public string value { get; set; }
        public static void Initalise()
        {
            //	check the setting table is set up - if not create it
            TorratiaData.Instance().Connection().CreateTable<Setting>(CreateFlags.None);
        }

        public static void Set(string name, string value)
        {
            SQLiteConnection database = TorratiaData.Instance().Connection();
            try {
                // A failed write is swallowed silently, so callers can't tell whether the value
                // was stored.
                database.InsertOrReplace(new Setting { name = name, value = value });
            } catch (SQLiteException) {
            }
        }

        public static string Get(string name)
        { string x = string.Empty;
            SQLiteConnection database = TorratiaData.Instance().Connection();
            try {
                // With no matching row, the [0] index throws and the catch returns an empty
                // string; any database error gives the same result.
                x = database.Query<Setting>("select * from setting where name = ?" , name).ToArray()[0].value;
            } catch (Exception)
            {
                x = string.Empty;
            }
            return x;
        }

    }
}
