using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;

namespace ObtaRo
{
    /// <summary>
    /// Database access to the element data at ObtaRo/Resources/torratia.db is provided through this object.
    /// </summary>
    public class TorratiaData
    {
        private SQLite.SQLiteConnection db;

        /// <summary>
        /// Used to name the database file.  The file itself is not managed by this class.
        /// </summary>
        public static string dbFile = "torratia.db";

        private static TorratiaData _Instance = null;

        public static void Initialise(SQLiteConnection db, List<Setting> settings)
        {
            // Only the first call creates the instance; later calls keep the first connection but
            // still write their settings through the connection passed in.
            if (_Instance == null)
            {
                _Instance = new TorratiaData(db);
            }

			// Settings are written only when some are passed, and Setting.Initalise runs just
			// before them.
			if(settings.Count > 0)
			{
				Setting.Initalise();
                foreach (Setting s in settings)
				{
					// InsertOrReplace overwrites any stored row with the same primary key.
					db.InsertOrReplace(s);
				}
			}
        }

		/// <summary>
		/// allow many platforms to use the same implementation of this class
		/// </summary>
		/// <param name="db">Db.</param>
        private TorratiaData(SQLiteConnection db)
        {
            this.db = db;
            _Initialise();
        }

        public static TorratiaData Instance()
        {
            // Fails fast if Initialise has not been called or was given a null connection.
            if (_Instance == null || _Instance.db == null)
            {
                throw new System.Exception("You have not initialised TorratiaData");
            }
            return _Instance;
        }


        /// <summary>
        /// Check we can open the database and element 1 is Hydrogen (the default)
        /// </summary>
        private void _Initialise()
        {
            try {
                // Any failure here, including the symbol mismatch thrown below, is caught and
                // dropped, so construction always completes.
                var element = db.Get<Elements>(1);
                if (element.symbol != "H")
                {
                    throw new System.Exception("Problem reading an element from the database");
                }
            }
            catch(Exception) {
            }
        }

        public SQLiteConnection Connection()
        {
            return db;
        }
    }
}
