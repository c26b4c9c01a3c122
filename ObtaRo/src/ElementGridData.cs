/*
 * Loads one element's row from the shared database into this object by reflection. The constructor
 * stores the atomic number and takes the connection before calling FetchData. FetchData takes
 * every property tagged with exactly one DB attribute, selects those columns from the elements
 * table into an Elements instance, and copies each value into the property of the same name.
 * groupInt and periodInt parse the loaded group and period strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::System.Reflection;
using SQLite;

namespace ObtaRo
{
    /**
     * Model which only gets the required fields, or errors.
     */
    public class ElementGridData
    {
        SQLiteConnection db;
        [DB(false)]
        public int atomic_number { get; set; }
        [DB(false)]
        public string name { get; set; }
        [DB(false)]
        public string symbol { get; set; }
        [DB(false)]
        public string group_num { get; set; }
        public int groupInt
        {
            get
            {
                // int.Parse throws when group_num is null or not a whole number, for example when
                // no row was loaded.
                return int.Parse(this.group_num);
            }
        }
        [DB(false)]
        public string period { get; set; }
        public int periodInt
        {
            get
            {
                return int.Parse(this.period);
            }
        }
        [DB(false)]
        public float melting_c { get; set; }
        [DB(false)]
        public float boiling_c { get; set; }
        [DB(false)]
        public float melting_k { get; set; }
        [DB(false)]
        public float boiling_k { get; set; }
        [DB(false)]
        public float melting_f { get; set; }
        [DB(false)]
        public float boiling_f { get; set; }
        [DB(false)]
        public float density_density { get; set; }
        [DB(false)]
        public float rel_atomic_mass { get; set; }
        [DB(false)]
        public float radius_non_bonded { get; set; }
        [DB(false)]
        public float electronegativity { get; set; }
        [DB(false)]
        public string melting_c_pres { get; set; }        
        [DB(false)]
        public string boiling_c_pres { get; set; }
        [DB(false)]
        public string melting_k_pres { get; set; }        
        [DB(false)]
        public string boiling_k_pres { get; set; }
        [DB(false)]
        public string melting_f_pres { get; set; }        
        [DB(false)]
        public string boiling_f_pres { get; set; }
        [DB(false)]
        public string density_density_pres { get; set; }
        [DB(false)]
        public string rel_atomic_mass_pres { get; set; }
        [DB(false)]
        public string radius_non_bonded_pres { get; set; }
        [DB(false)]
        public string electronegativity_pres { get; set; }
        [DB(false)]
        public string block { get; set; }
        [DB(false)]
        public string property { get; set; }


        public ElementGridData(int atomic_number)
        {
            this.atomic_number = atomic_number;
            // The connection must be set before FetchData runs, since FetchData queries through it
            // straight away.
            this.db = TorratiaData.Instance().Connection();
            this.FetchData();
        }

        private void FetchData()
        {
            var fields = new List<String>();
            var destProps = new Dictionary<String, PropertyInfo>();
            foreach (var prop in this.GetType().GetRuntimeProperties())
            {
                // Only properties carrying exactly one DB attribute become columns. Untagged
                // members such as groupInt, periodInt and db stay out of the SELECT.
                if (prop.GetCustomAttributes(typeof(DB), true).Count() == 1)
                {
                    fields.Add(prop.Name);
                    destProps.Add(prop.Name, prop);
                }
            }
            // Gives a list such as "atomic_number,name,symbol,…". Property names are used as
            // column names, so renaming a tagged property changes the SQL.
            String fieldsString = String.Join(",", fields);
            // The atomic number is passed as a bound parameter, while the column list is built
            // into the query text.
            var data = db.Query<Elements>("SELECT " + fieldsString + " FROM elements WHERE atomic_number = ?", this.atomic_number);
            // With zero or several matching rows nothing is copied, and every property except
            // atomic_number keeps its default.
            if (data.Count() == 1)
            {
                Elements el = data.ElementAt(0);
                foreach (String field in fields)
                {
                    PropertyInfo myProp = el.GetType().GetRuntimeProperty(field);
                    PropertyInfo myDestProp = destProps[field];
                    // A value is copied only when Elements has a readable property with the same
                    // name and the target here is writable.
                    if (myDestProp != null && myDestProp.CanWrite && myProp != null && myProp.CanRead)
                    {
                        myDestProp.SetValue(this, myProp.GetValue(el));
                    }
                }
            }
        }
    }
}
