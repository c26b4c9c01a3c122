using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ObtaRo
{
    /// <summary>
    /// Holds three nested lists: every element, those passing the current filter, and those shown
    /// after the selected-only step. ActiveElements is always a subset of FilteredElements, which
    /// is a subset of AllPossibleElements.
    /// </summary>
    public class GridTableData
    {
        /// <summary>
        /// The list of elements from the relevant torratia data base.
        /// </summary>
        public List<ElementSummary> AllPossibleElements;

        /// <summary>
        /// A list of elements after any filters are applied.
        /// </summary>
        public List<ElementSummary> FilteredElements;

        /// <summary>
        /// A list of elements that are currently showing in the grid after filters and selected only have been applied.
        /// </summary>
        public List<ElementSummary> ActiveElements;

        /// <summary>
        /// The names of the data columns that we are going to show in the grid.
        /// </summary>
        List<string> ColumnFields;

        /// <summary>
        /// The number of elements that are currently being shown in the grid.
        /// </summary>
        public int RowsVisible
        {
            get
            {
                return this.ActiveElements.Count;
            }
        }

        /// <summary>
        /// The number of columns of data being shown.
        /// </summary>
        public int ColumnsVisible
        {
            get
            {
                return this.ColumnFields.Count;
            }
        }

        /// <summary>
        /// The name of the field (column) that is currently being sorted.
        /// </summary>
        public String SortByColumnName = "atomic_number";

        /// <summary>
        /// Is the current sort ascending or descending.
        /// </summary>
        public bool SortAscending = true;

        /// <summary>
        /// The set of elements that the user has selected.
        /// </summary>
        public Dictionary<int, bool> SelectedElements = new Dictionary<int, bool>();

        /// <summary>
        /// We need all the possible elements from which we can then select what to display.
        /// </summary>
        /// <param name="allElements"></param>
        public GridTableData(List<ElementSummary> allElements)
        {
            // Columns must exist before filtering, because GenerateFilteredElements ends with
            // Sort, which looks the sort column up in ColumnFields.
            this.SetColumns(true, true, true); // Setup the names of the columns we want to display.
            this.AllPossibleElements = allElements; // Remember the full list of elements.
            // Filtering fills ActiveElements, which SelectAll walks, so this has to run before
            // SelectAll.
            this.GenerateFilteredElements(null); // We have no filters applied yet.
            this.SelectAll(); // Select all the elements
        }

        /// <summary>
        /// We need to make sure that the temp related fields are properly setup.
        /// </summary>
        public void SetColumns(bool basicData, bool physicalProperties, bool atomData)
        {
            // Row rendering treats the "name" field specially, so it is kept as the first column
            // whatever flags are passed.
            this.ColumnFields = new List<string>() { "name" }; // Column 0 will always be the name of the element.
            if (basicData)
            {
                // "groupInt" and "periodInt" are the integer forms, so sorting on them is numeric
                // rather than by string.
                this.ColumnFields.AddRange(new List<string>() { "atomic_number", "groupInt", "periodInt" });
            }
            // The temperature columns are picked from the unit in force now, so SetColumns has to
            // run again after the unit changes, or the headings and values fall out of step.
            if (physicalProperties)
            {
                // We need to have the appropriale bits of code here, this relies upon us having temperatures
                // in K, C and F already in the DB.
                if (UserSettings.Instance.TempMode == TemperatureMode.C)
                {
                    this.ColumnFields.AddRange(new List<string>() { "melting_c", "boiling_c", "density_density" });
                }
                else if (UserSettings.Instance.TempMode == TemperatureMode.F)
                {
                    this.ColumnFields.AddRange(new List<string>() { "melting_f", "boiling_f", "density_density" });
                }
                else
                {
                    this.ColumnFields.AddRange(new List<string>() { "melting_k", "boiling_k", "density_density" });
                }
            }
            if (atomData)
            {
                this.ColumnFields.AddRange(new List<string>() { "rel_atomic_mass", "radius_non_bonded", "electronegativity" });
            }
        }

        /// <summary>
        /// Given the set of filter settings we now generate the actually list of elements that get displayed
        /// into the grid (well the filtered elements).
        /// </summary>
        /// <param name="settings"></param>
        public void GenerateFilteredElements(TableFilterView.Settings settings)
        {
            // A null settings object and a settings object with no filter both give the full list.
            if (settings == null)
            {
                // No valid setting given so we show the lot.
                this.FilteredElements = new List<ElementSummary>(this.AllPossibleElements);
            }
            else
            {
                if (!settings.Filter.HasValue)
                {
                    // We have a filter object but it doesn't require any filtering, show everything.
                    this.FilteredElements = new List<ElementSummary>(this.AllPossibleElements);
                }
                else if (settings.Filter == TableFilterView.Settings.FilterType.Classification)
                {
                    // FilterArg is cast straight to the enum, so it must be boxed as that exact
                    // enum type or the cast throws.
                    Classification.Metal requiredMetal = (Classification.Metal)settings.FilterArg;
                    // Anything not marked non-metal or metalloid matches the plain "metal"
                    // property string, and the match is exact and case-sensitive.
                    String requiredProperty = "metal";
                    if (requiredMetal == Classification.Metal.NonMetal)
                    {
                        requiredProperty = "non-metal";
                    }
                    else if (requiredMetal == Classification.Metal.Metalloids)
                    {
                        requiredProperty = "metalloid";
                    }
                    FilteredElements = (from x in this.AllPossibleElements
                                        where x.property.Equals(requiredProperty)
                                        select x
                                      ).ToList();
                }
                else if (settings.Filter == TableFilterView.Settings.FilterType.Block)
                {
                    // The enum member name has to match the stored block string exactly, for
                    // example "s" or "p".
                    String requiredBlock = ((Blocks.Block)settings.FilterArg).ToString();
                    FilteredElements = (from x in this.AllPossibleElements
                                        where x.block.Equals(requiredBlock)
                                        select x
                                      ).ToList();
                }
                else if (settings.Filter == TableFilterView.Settings.FilterType.Period)
                {
                    // Periods are basically held as numbers in atomic number order.
                    int requiredPeriod = (int)((Classification.Period)settings.FilterArg);
                    // Period values of 19 and up match on groupInt rather than period. Values
                    // below 19 are compared as text against the period column, for example 3
                    // matches "3".
                    if (requiredPeriod >= (int)Classification.Period.Lanthanides)
                    {
                        // We need to do some special lookups for the f block elements.
                        FilteredElements = (from x in this.AllPossibleElements
                                            where x.groupInt.Equals(requiredPeriod)
                                            select x
                                     ).ToList();
                    }
                    else
                    {
                        FilteredElements = (from x in this.AllPossibleElements
                                            where x.period.Equals(requiredPeriod.ToString())
                                            select x
                                     ).ToList();
                    }
                }
                else if (settings.Filter == TableFilterView.Settings.FilterType.Group)
                {
                    // Group filtering compares the enum's integer value with groupInt, so the enum
                    // values must equal the group numbers.
                    int requiredGroup = (int)((Classification.Group)settings.FilterArg);
                    FilteredElements = (from x in this.AllPossibleElements
                                        where x.groupInt.Equals(requiredGroup)
                                        select x
                                     ).ToList();
                }
            }
            // Any filter change replaces ActiveElements with the whole filtered set, which drops
            // an earlier selected-only view. The dictionary of selected elements is kept.
            this.ActiveElements = new List<ElementSummary>(this.FilteredElements);
            this.Sort();
        }

        /// <summary>
        /// Returns back the relevant fieldname for a given column. We use this to determine which data to
        /// show in the grid.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public String FieldNameForColumn(int column)
        {
            // Column indexes start at 0, with 0 being the name column. Row indexes elsewhere start
            // at 1.
            return this.ColumnFields[column];
        }

        /// <summary>
        /// Given a column value returns back the heading that should appear at the top of the grid for the
        /// column itself. Mainly just translates an internal name into a heading but the heading may include extras
        /// like temperature units.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public String HeadingForColumn(int column)
        {
            String name = this.ColumnFields[column];
            switch (name)
            {
                case "atomic_number":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingAtomicNumber");
                case "name":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingName");
                case "symbol":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingSymbol");
                case "groupInt":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingGroup");
                case "periodInt":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingPeriod");
                case "melting_c":
                case "melting_f":
                case "melting_k":
                case "melting_c_pres":
                case "melting_f_pres":
                case "melting_k_pres":
                    // The heading uses the current TempSymbol, so it matches the column's unit
                    // only while SetColumns has been run for the same TempMode. Trim turns " K"
                    // into "K".
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingMelting") + "(" + UserSettings.Instance.TempSymbol.Trim() + ")";
                case "boiling_c":
                case "boiling_f":
                case "boiling_k":
                case "boiling_c_pres":
                case "boiling_f_pres":
                case "boiling_k_pres":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingBoiling") + "(" + UserSettings.Instance.TempSymbol.Trim() + ")";
                case "density_density":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingDensity");
                case "rel_atomic_mass":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingRelAtomicMass");
                case "radius_non_bonded":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingRadiusNonBonded");
                case "electronegativity":
                    return GC_XamarinLib.i18n.Translate("grid.columnHeadingElectronegativity");
            }
            // Field names with no translation get an empty heading.
            return "";
        }

        /// <summary>
        /// Returns back a value that can be printed out in the grid given a row number (element) and column number (property).
        /// Mainly just to satisfy any formatting requirements for the grid.
        /// </summary>
        /// <param name="elementIndex"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public String ValueFor(int elementIndex, int column)
        {
            // Rows start at 1, so row 1 maps to ActiveElements[0].
            ElementSummary element = this.ActiveElements[elementIndex - 1];
            String fieldName = this.ColumnFields[column];
            if (fieldName.Equals("name"))
            {
                // We want this string to pretty print the element name. Plus symbol which is important
                return element.name + " (" + element.symbol + ")";
            }
            else if (fieldName.Equals("groupInt"))
            {
                // The group column shows the element's Group property text rather than the integer
                // used for sorting.
                return element.Group;
            }
            else
            {
                // A "<field>_pres" property is shown in preference to the raw field, when the
                // element type has one.
                var pres = element.GetType().GetRuntimeProperty(fieldName + "_pres");
                if (pres == null)
                {
                    pres = element.GetType().GetRuntimeProperty(fieldName);
                }
                // If neither property exists, pres is null here and GetValue throws, so every
                // column name must be a property of the element type.
                Object value = pres.GetValue(element);
                // Null values and values that print as "0" are treated as missing data and shown
                // as a dash.
                if (value != null && value.ToString().Trim() != "0")
                {
                    return value.ToString();
                }
            }
            return "–";

        }

        private int sortColumn;
        public int SortColumn
        {
            get
            {
                return this.sortColumn;
            }
            private set
            {
                this.sortColumn = value;
            }
        }

        /// <summary>
        /// Sort the active elements by a given column and in ascending order or not.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="ascending"></param>
        public void SortBy(int column, bool ascending)
        {
            // Stores the column name rather than its index, so the sort survives when SetColumns
            // reorders the columns.
            this.SortByColumnName = ColumnFields[column];
            this.SortAscending = ascending;
            this.Sort();
        }

        /// <summary>
        /// Sorts our active elements using the currently selected column and order values.
        /// </summary>
        public void Sort()
        {
            String name = SortByColumnName;
            // Just in case something is really borking.
            if (name == null || !this.ColumnFields.Contains(name)) {
                name = "atomic_number";
                SortByColumnName = name;
                SortAscending = true;
            }

            // SortColumn records the index of the column that is actually sorted, after any
            // fallback.
            SortColumn = this.ColumnFields.IndexOf(name);

            var info = typeof(ElementSummary).GetRuntimeProperty(name);

            // A zero value means no data. It becomes +Infinity when ascending and -Infinity when
            // descending, so those rows always sort last. The check only matches boxed float
            // values; ints and strings compare as they are.
            if (this.SortAscending)
            {
                // Order by Zero should be treated as infinity.
                this.ActiveElements = this.ActiveElements.OrderBy(x => {
                    var value = info.GetValue(x);
                    if (value.Equals(0.0f)) {
                        value = Single.PositiveInfinity;
                    }
                    return value;
                }).ToList();
            }
            else
            {
                this.ActiveElements = this.ActiveElements.OrderByDescending(x => {
                    var value = info.GetValue(x);
                    if (value.Equals(0.0f)) {
                        value = Single.NegativeInfinity;
                    }
                    return value;
                }).ToList();
            }
        }

        /// <summary>
        /// Given the number of the element in the periodic table (i.e. the atomic number) return back
        /// whether the user has selected it to appear in the grid or not.
        /// </summary>
        /// <param name="atomicNumber"></param>
        /// <returns></returns>
        public bool IsElementSelected(int atomicNumber)
        {
            // A missing key and a false value both count as not selected.
            return this.SelectedElements.ContainsKey(atomicNumber) && this.SelectedElements[atomicNumber];
        }

        /// <summary>
        /// Given a row (note row numbers start at 1) returns back whether that element is selected or not.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool IsRowSelected(int row)
        {
            row--;
            int atomicNumber = this.ActiveElements[row].atomic_number;
            return this.IsElementSelected(atomicNumber);
        }

        /// <summary>
        /// Toggles the element at the given row and intelligently updates the internal dictionary. I.E. there is no
        /// need to add a value as false to the dictionary if its not currently in the dictionary.
        /// </summary>
        /// <param name="row"></param>
        public void ToggleRowSelection(int row)
        {
            // Rows start at 1, as in ValueFor.
            row--;
            int atomicNumber = this.ActiveElements[row].atomic_number;
            if (this.SelectedElements.ContainsKey(atomicNumber))
            {
                bool value = !this.SelectedElements[atomicNumber];
                // Deselecting removes the key rather than storing false, so the dictionary holds
                // only selected elements.
                this.SelectedElements.Remove(atomicNumber);
                if (value)
                {
                    this.SelectedElements.Add(atomicNumber, value);
                }
            }
            else
            {
                this.SelectedElements.Add(atomicNumber, true);
            }

        }

        /// <summary>
        /// Clears the entire dictionary of selected elements.
        /// </summary>
        public void ClearSelection()
        {
            this.SelectedElements.Clear();
        }

        /// <summary>
        /// Select all the elements in the currently selected element list to display in the grid.
        /// </summary>
        public void SelectAll()
        {
            // Only the active rows are selected. Elements outside ActiveElements stay unselected,
            // because the selection is cleared first.
            this.ClearSelection();
            foreach (ElementSummary element in this.ActiveElements)
            {
                this.SelectedElements.Add(element.atomic_number, true);
            }
        }

        /// <summary>
        /// The elements list may contain many that the user hasn't selected to appear in the grid. This
        /// method filters those out.
        /// </summary>
        public void ShowSelectedOnly()
        {
            // Built from FilteredElements rather than ActiveElements, so calling it again can
            // bring back rows that are selected; sorted again, as FilteredElements is not.
            this.ActiveElements = (from x in this.FilteredElements
                                   where this.IsElementSelected(x.atomic_number)
                                   select x).ToList();
            this.Sort();
        }
    }

}
