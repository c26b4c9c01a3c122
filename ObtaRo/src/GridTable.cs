/*
 * Wraps a GridTableData built from the element list and turns user actions into data changes: row
 * taps, heading taps, select or clear all, and applying filter settings. It then raises events so
 * the host can redraw a row, reload the table or scroll to the top. Row selection does nothing
 * until RowSelectionEnabled is set. After each selection change, CheckClearAndAll tells gridHome
 * whether its All and Clear controls should show. RequestRowRedraw, RequestReload and
 * RequestScrollToTop are invoked directly, so the host must subscribe to them before any of these
 * paths run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ObtaRo
{
    public class GridTable : View
    {
        //	Properties ----------------------------------------------------------------------------
        public GridTableData Data;
		public bool A11yEnabled {get;set;} = true;
        /// <summary>
        /// Defaults to off, so row taps and CheckClearAndAll are ignored until the host turns
        /// selection on.
        /// </summary>
        public bool RowSelectionEnabled = false;
        /// <summary>
        /// Must be set whenever RowSelectionEnabled is true, because CheckClearAndAll calls it.
        /// </summary>
        public GridHome gridHome = null;
        public Color TextColour;
        public Font RegularFont;
        // Widths that GridShared.cs's HeaderInfo shares out between the headings.
        public static double RowWidth;
        /// <summary>
        /// Static, so this width is shared by every GridTable instance rather than held per table.
        /// </summary>
        public static double HeaderElementWidth;

        //-----------------------------------------------------
        //	GridTable()
        //-----------------------------------------------------
        public GridTable(List<ElementSummary> allElements, Color textColour, Font regularFont, GridHome gridHome)
        {
           Data = new GridTableData(allElements);

           TextColour = textColour;
           RegularFont = regularFont;
           BackgroundColor = Color.Transparent;
           this.gridHome = gridHome;
        }

        //	Events                  ------------------------------------------------------------------------------
        public event Action<int> RequestRowRedraw;
        public event Action UpdateA11y;

        //-----------------------------------------------------
        //	OnTableElementRowClicked()
        //-----------------------------------------------------
        public void OnTableElementRowClicked(int row)
        {
            if (RowSelectionEnabled)
            {
                Data.ToggleRowSelection(row);
                // Only the tapped row is redrawn, not the whole table.
                RequestRowRedraw(row);
                CheckClearAndAll();
            }
        }

        //-----------------------------------------------------
        //	CheckClearAndAll()
        //-----------------------------------------------------
        public void CheckClearAndAll()
        {
            if (RowSelectionEnabled)
            {
                // With 10 possible and 10 selected, All is hidden; with 0 selected, Clear is
                // hidden.
                gridHome.ShowAll(Data.SelectedElements.Count != Data.AllPossibleElements.Count);
                gridHome.ShowClear(Data.SelectedElements.Count != 0);
            }
        }

        //-----------------------------------------------------
        //	ClearIfSet()
        //-----------------------------------------------------
        public void ClearIfSet()
        {
            // Clears only when every element is selected; a partial selection is left as it is.
            if (Data.SelectedElements.Count == Data.AllPossibleElements.Count)
            {
                Data.ClearSelection();
            }
        }

        //-----------------------------------------------------
        //	OnUpdateA11y()
        //-----------------------------------------------------
        public void OnUpdateA11y()
        {
            // UpdateA11y is raised only when it has subscribers, so a table with no accessibility
            // handler is allowed.
            if (UpdateA11y != null)
            {
                UpdateA11y();
            }
        }

        public event Action RequestReload;
        public event Action RequestScrollToTop;

        //-----------------------------------------------------
        //	OnHeadingClicked()
        //-----------------------------------------------------
        public void OnHeadingClicked(int column)
        {
            String fieldNameRequested = Data.FieldNameForColumn(column);
            // If the table is sorted by a field ascending, tapping that heading again sorts it
            // descending; tapping any other heading starts ascending.
            bool sortAscending = fieldNameRequested.Equals(Data.SortByColumnName) ? !Data.SortAscending : true;

            Data.SortBy(column, sortAscending);

            RequestReload();

            AnalyticsHelper.Instance.TrackItem("Table", "Sort " + fieldNameRequested, AnalyticsHelper.AnalyticsType.Event);
        }

        //-----------------------------------------------------
        //	OnRequestReload()
        //-----------------------------------------------------
        public void OnRequestReload()
        {
            // On Android the reload runs at once on the calling thread; on other platforms it is
            // queued on the main thread.
            if (Device.OS == TargetPlatform.Android)
            {
                RequestReload();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => { RequestReload(); });
            }
        }

        //-----------------------------------------------------
        //	OnClearAll()
        //-----------------------------------------------------
        public void OnClearAll()
        {
            // The order is data first, then the All and Clear controls, then the reload, so the
            // redrawn rows show the new selection.
            Data.ClearSelection();
            CheckClearAndAll();
            OnRequestReload();
        }

        //-----------------------------------------------------
        //	OnSelectAll()
        //-----------------------------------------------------
        public void OnSelectAll()
        {
            Data.SelectAll();
            CheckClearAndAll();
            OnRequestReload();
        }

        //-----------------------------------------------------
        //	ApplySettings()
        //-----------------------------------------------------
        public void ApplySettings(TableFilterView.Settings settings, bool selectAll)
        {
            Data.GenerateFilteredElements(settings);

            // Select-all and the column choice are applied after filtering.
            if (selectAll) Data.SelectAll();
            Data.SetColumns(settings.BasicData, settings.PhysicalProperties, settings.AtomData);

            // Sorting runs after filtering and the column change and before the reload, so the
            // reloaded rows are ordered; the view then returns to the top.
            Data.Sort();
            OnRequestReload();
            RequestScrollToTop();
        }

    }
}
