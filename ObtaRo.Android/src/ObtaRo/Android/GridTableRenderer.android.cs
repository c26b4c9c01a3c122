using System;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Android.App;
using Android.Graphics;
using Android.Util;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ObtaRo.GridTable), typeof(ObtaRo.Android.GridTableRenderer))]

namespace ObtaRo.Android
{
    /// <summary>
    /// Creates a table whose data are held in a ListView.
    /// The difficulty is that the first row of the table, the Headings row, is a separate component.
    /// It is part of the table, but acts differently to it.
    /// Scroll the data horizontally and the headings have to scroll along. However, they are not
    /// part of the ListView, but are a separate LinearLayout.
    /// There is some code to manage them.
    /// </summary>
    public class GridTableRenderer : ViewRenderer
    {
        // These IDs are used to assign ids to the components that the parent layout will create.
        // For the others it doesn't matter as they are not added to the same parent.
        const int ID_column1 = 1;
        /// <summary>
        /// Headings must have an id before the table's Below rule can refer to it; these ids only
        /// have to be unique among the children of the shell layout.
        /// </summary>
        const int ID_mainTable = 2;
        const int ID_headings = 3;
        const int ID_scroll = 4;
        // These IDs are for sets of IDs -- each column needs a new ID.
        const int ID_tv = 1000;
        const int ID_upDown = 2000;

        // The following things are involved in the native version of the table:-
        ListView MainTable; // The main data.
        Adapter_mainTable MainAdapter; // Populates and operates the main data ListView.
        MainTableRow Headings; // The headings for each column.

        // The following are defaults that I kept here to save having to create them repeatedly.
        static global::Android.Graphics.Typeface RegularFont;
        /// <summary>
        /// These statics are set by every OnElementChanged and read by CreateCell, so a second
        /// table replaces the values the first table uses for any cells it creates afterwards.
        /// </summary>
        static float RegularFontSize;
        static global::Android.Graphics.Color TextColour;
        static int UpDownButtonWidth;

        /// <summary>
        /// Called once to create the native control.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            ObtaRo.GridTable element = (ObtaRo.GridTable)e.NewElement;

            if (element != null)
            {
                // Create the layout that everything will be placed in.
                RelativeLayout alayout = new RelativeLayout(Context);
                SetNativeControl(alayout);

                RegularFont = element.RegularFont.ToTypeface();
                // Text is drawn at one and a half times the scaled size of the element font, so a
                // 14 sp font draws at 21 sp.
                RegularFontSize = element.RegularFont.ToScaledPixel() * 1.5f;
                TextColour = element.TextColour.ToAndroid();
                // The sort arrow is three quarters of the text size, so 21 sp text gives an arrow
                // 15 pixels wide.
                UpDownButtonWidth = (int)(RegularFontSize * 0.75);

                // Each row builds this many cells once. Later changes to ColumnsVisible can only
                // show or hide cells up to this count, so a count that grows later shows no extra
                // columns.
                int maxNumberOfColumns = element.Data.ColumnsVisible;

                // HEADINGS
                // Create a row containing the headings.
                Headings = new MainTableRow(Context, true, maxNumberOfColumns, element);

                //  ***** creation of Main table ************************************
                // Create an empty list view.
                MainTable = new ListView(Context);

                // Set the Id to ensure the order of layout actions is right.
                Headings.Id = ID_headings;
                // Set the background to a special pale-grey.
                Headings.SetBackgroundColor(AppGeneral.GridTableHeadingsBackground.ToAndroid());

                // Attach the headings to the top of the shell layout.
                RelativeLayout.LayoutParams listViewLayoutParams_headings = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                listViewLayoutParams_headings.AddRule(LayoutRules.AlignParentTop);
                listViewLayoutParams_headings.AddRule(LayoutRules.AlignParentLeft);
                Headings.LayoutParameters = listViewLayoutParams_headings;
                alayout.AddView(Headings);

                // The click handler needs to know what column is clicked.
                Headings.ColumnClicked += delegate (int column)
                {
                    element.OnHeadingClicked(column);
                };

                // The Adapter is the object that populates the ListView.
                MainAdapter = new Adapter_mainTable(Context, MainTable, element, maxNumberOfColumns);

                // Set the Id to ensure the order of layout actions is right.
                MainTable.Id = ID_mainTable;

                // Assign the adapter to the ListView.
                // It will now start to get populated with data.
                MainTable.Adapter = MainAdapter;

                // By default there is a line between each of the rows, which is unwanted.
                // From experience, this is required to remove the line.
                MainTable.Divider = null;
                MainTable.DividerHeight = 0;

                // Attach the ListView to the shell layout, just below the headings.
                // I don't know why, but it won't show unless it's attached to something.
                RelativeLayout.LayoutParams listViewLayoutParams_data = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); // Stretch
                listViewLayoutParams_data.AddRule(LayoutRules.AlignParentLeft);
                // The table sits below the headings, so it does not overlap them even though it is
                // set to match the parent.
                listViewLayoutParams_data.AddRule(LayoutRules.Below, ID_headings);
                MainTable.LayoutParameters = listViewLayoutParams_data;
                alayout.AddView(MainTable);

                // These sort out the consequences of scrolling the Headings row and the main table.
                Headings.ScrollChanged += HandleScrollChanged;
                // Both sources feed the same handler, and it pushes each scroll position to the
                // other side to keep the headings and the data in line.
                MainAdapter.ScrollChanged += HandleScrollChanged;

                // RefreshTable needs MainAdapter, so it can only run once the adapter has been
                // created.
                RefreshTable();

                element.RequestReload += () =>
                {
                    RefreshTable();
                };

                element.RequestRowRedraw += HandleRequestRowRedraw;
                element.RequestScrollToTop += HandleRequestScrollToTop;

                // Link up to the MainAdapter instance's event for when a MainRow is clicked.
                MainAdapter.RowClicked += delegate (int row)
                {
                    // Need the 'actual' row number rather than the list row number
                    row++;
                    // After the increment the row is one-based, matching the data layer's
                    // numbering.
                    element.OnTableElementRowClicked(row);
                };
            }
        }

        private void HandleRequestScrollToTop()
        {
            MainTable.SetSelection(0);
        }

        private void HandleRequestRowRedraw(int row)
        {
            // Rows come in one-based and ListView positions are zero-based, so row 5 is list
            // position 4.
            row--;
            // In my experience we only want to redraw the row if it's visible. If we try to
            // access one that's not visible we end up accessing a 'recycled' row, which
            // presumably has a different unique_id.
            if (row >= MainTable.FirstVisiblePosition && row <= MainTable.LastVisiblePosition)
            {
                // The view contained in the MainTable at index:- AdaptedRow minus FirstVisibleRow
                MainTableRow v = (MainTableRow)MainTable.GetChildAt(row - MainTable.FirstVisiblePosition);
                // Check there was one. (Should be always). Then get it to redraw.
                if (v != null)
                {
                    ObtaRo.GridTable element = (ObtaRo.GridTable)Element;
                    // UpdateContents adds one back to the row itself, so it gets the zero-based
                    // position here.
                    v.UpdateContents(row, element, MainAdapter);
                }
            }
        }

        /// <summary>
        /// Updates the column headings from the datatable headings
        /// and resets the Adapter widths cached.
        /// Hides header cells for columns beyond the current number of columns.
        /// </summary>
        private void RefreshTable()
        {
            ObtaRo.GridTable element = (ObtaRo.GridTable)Element;

            // When the heading or number of columns changes, column widths might change.
            MainAdapter.ClearColumnWidthCache();

            // The loop walks the heading cells by id until the lookup fails. It stops at the first
            // missing id, which is one past the last column that was built.
            int index = 0; // The ID of the TextView 'window' for each column. Starts at 0.
            TextView tv = null;
            do
            {
                // Get the object using its ID.
                tv = (TextView)Headings.FindViewById(ID_tv + index);

                if (tv != null)
                {
                    RelativeLayout container = (RelativeLayout)tv.Parent;
                    global::Android.Widget.ImageView upDown = (global::Android.Widget.ImageView)Headings.FindViewById(ID_upDown + index);

                    if (index < element.Data.ColumnsVisible)
                    {
                        // The column is visible and should have its visibility set.
                        container.Visibility = ViewStates.Visible;

                        LabelPlusRenderer.formatHTML(element.Data.HeadingForColumn(index), tv);

                        // The ScrollView objects that contain the columns are horizontal, LinearLayout
                        // holds them in a row. Their width can therefore be changed, without affecting any of the
                        // other columns' widths.

                        // Set the width of (the header cell view in) the column to the relevant width.
                        global::Android.Widget.LinearLayout.LayoutParams p = (global::Android.Widget.LinearLayout.LayoutParams)container.LayoutParameters;
                        // The width comes from the heading text and is cached per column. The
                        // cache was cleared above, so new headings are measured again.
                        p.Width = MainAdapter.WidthForColumn(index, tv, element);
                        container.LayoutParameters = p;

                        if (index == element.Data.SortColumn)
                        {
                            // Only the sorted column shows its direction. Every other column shows
                            // the neutral up/down icon.
                            upDown.SetImageResource(element.Data.SortAscending ? Resource.Drawable.sortUp : Resource.Drawable.sortDown);
                        }
                        else
                        {
                            upDown.SetImageResource(Resource.Drawable.sortUpDown);
                        }
                    }
                    else
                    {
                        // Set column visibility to GONE.
                        container.Visibility = ViewStates.Gone;
                    }
                }
                index++;
            } while (tv != null);

            // Tell the main table to tell its children to redraw themselves.
            ((Adapter_mainTable)MainTable.Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// When the headings or main table are scrolled, the other one has to move with it.
        /// </summary>
        private void HandleScrollChanged(Object sender, int scrollOrigin, int previousScrollOrigin)
        {
            // Headings pushes its scroll position to every data row. MainAdapter sends out a
            // position that has already been spread across the rows, so only the headings need to
            // follow it.
            if (sender.Equals(Headings))
            {
                MainAdapter.SetHorizontalScroll(sender, scrollOrigin, previousScrollOrigin);
            }
            else if (sender.Equals(MainAdapter))
            {
                Headings.ScrollX = scrollOrigin;
            }
        }

        /// <summary>
        /// A LinearLayout that holds the cells for a particular row.
        /// It is used for the data rows of the ListView and for the Headings row.
        /// </summary>
        public class MainTableRow : LinearLayout
        {
            private Typeface TorratiaFont = null;

            public MainTableRow(Context ctxt, bool isHeadingRow, int maxNumberOfColumns, ObtaRo.GridTable element) : base(ctxt)
            {
                // The row itself.
                LinearLayout.LayoutParams layoutParams_mainRow
                    = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                Orientation = global::Android.Widget.Orientation.Horizontal;
                SetGravity(GravityFlags.Left);
                LayoutParameters = layoutParams_mainRow;

                // The first cell is not scrolled.
                {
                    // Column 0 sits outside the scroll view, so it stays fixed while the other
                    // columns scroll. Its click passes a literal 0.
                    RelativeLayout cell0 = CreateCell(ctxt, 0, isHeadingRow, element);
                    AddView(cell0);
                    cell0.Click += delegate (object sender, EventArgs e)
                    {
                        HandleClick(0);
                    };
                }

                // All other cells are within a Horizontal Scroll view.
                MainTableRowScrollView scrollView = new MainTableRowScrollView(ctxt);
                // Each row uses the same id for its scroll view. That is fine because FindViewById
                // searches only inside this row.
                scrollView.Id = ID_scroll;

                // Assign LayoutParameters to the outer view because it needs to stretch.
                LinearLayout.LayoutParams layoutParams_scrollView
                    = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                scrollView.LayoutParameters = layoutParams_scrollView;

                AddView(scrollView);

                // Setup the handler that listens for scroll changes which can be
                // passed on to the main table or to the headings.
                scrollView.ScrollChanged += delegate (Object sender, int scrollOrigin, int previousScrollOrigin)
                {
                    if (ScrollChanged != null)
                    {
                        ScrollChanged.Invoke(this, scrollOrigin, previousScrollOrigin);
                    }
                };

                // Create the inner LinearLayout. All the cells go into this one, and it is within the scroll view.
                LinearLayout thisRow = new LinearLayout(ctxt);
                thisRow.Orientation = global::Android.Widget.Orientation.Horizontal;
                thisRow.SetGravity(GravityFlags.Left);
                LinearLayout.LayoutParams layoutParams_innerRow
                    = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                thisRow.LayoutParameters = layoutParams_innerRow;
                scrollView.AddView(thisRow);

                // Starts at 1 because column 0 was added above as the fixed cell.
                for (int column = 1; column < maxNumberOfColumns; column++)
                {
                    // All scrolled cells are this way.
                    RelativeLayout cell = CreateCell(ctxt, column, isHeadingRow, element);
                    thisRow.AddView(cell);
                    cell.Click += delegate (object sender, EventArgs e)
                    {
                        RelativeLayout v = (RelativeLayout)sender;
                        // The container's id is its column number, which CreateCell sets.
                        HandleClick(v.Id);
                    };
                }
            }

            /// <summary>
            /// This is called to set the state of a data row. Selected or not
            /// and to involke any colour formatting rules that need to be applied.
            /// It is also needed to redraw a row on the basis of an external change.
            /// </summary>
            /// <param name="row">The row being drawn or redrawn. This is zero-based</param>
            /// <param name="element">Need to provide a reference to the data so that the colour coding methods can be evaluated.</param>
            /// <param name="adapter">Use this to obtain the column widths.</param>
            public void UpdateContents(int row, ObtaRo.GridTable element, Adapter_mainTable adapter)
            {
                // Need the 'actual' row number rather than the list row number
                row++;

                if (element.RowSelectionEnabled && element.Data.IsRowSelected(row))
                {
                    SetBackgroundColor(AppGeneral.GridTableSelectedRowBackground.ToAndroid());
                }
                else
                {
                    // Row parity is taken from the one-based row, so the first row shows the odd
                    // background.
                    SetBackgroundColor(row % 2 == 0 ? AppGeneral.GridTableEvenRowBackground.ToAndroid() : AppGeneral.GridTableOddRowBackground.ToAndroid());
                }

                int column = 0;
                while (true)
                {
                    // This relies on the ids being ID_tv plus a column index with no gaps. A gap
                    // in the ids would end the loop early.
                    TextView tv = (TextView)FindViewById(ID_tv + column);

                    // tv will only ever be null when we've reached the end of the columns.
                    if (tv == null)
                    {
                        break;
                    }

                    RelativeLayout container = (RelativeLayout)tv.Parent;

                    if (column < element.Data.ColumnsVisible)
                    {
                        // The column is visible and should have its visibility set.
                        container.Visibility = ViewStates.Visible;

                        LabelPlusRenderer.formatHTML(element.Data.ValueFor(row, column), tv);

                        // The ScrollView objects that contain the columns are horizontal, LinearLayout
                        // holds them in a row. Their width can therefore be changed, without affecting any of the
                        // other columns' widths.

                        // Set the width of (the cell view in) the column to the relevant width.
                        global::Android.Widget.LinearLayout.LayoutParams p = (global::Android.Widget.LinearLayout.LayoutParams)container.LayoutParameters;
                        p.Width = adapter.WidthForColumn(column, tv, element);
                        container.LayoutParameters = p;

                        // The first cell of each row is special - it has the background colour.
                        if (column == 0)
                        {
                            // Converts back to a zero-based index for ActiveElements, so row 1
                            // reads ActiveElements[0].
                            container.SetBackgroundColor(ObtaRo.ElementWidget.ElementWidgetColours.getNormalElementNumberBackgroundColour(element.Data.ActiveElements[row - 1].atomic_number).ToAndroid());
                        }
                    }
                    else
                    {
                        // Set column visibility to GONE.
                        container.Visibility = ViewStates.Gone;
                    }
                    column++;
                }
            }

            /// <summary>
            /// Although the scroll view handles scrolling and has it's own Scrolled event,
            /// it's m_scroll_x never gets changed due how the event is handled.
            /// This bodge fixes this.
            /// </summary>
            public int ScrollX
            {
                // Hides View.ScrollX with the scroll position of the inner scroll view, because
                // the row itself never scrolls.
                get { return ((MainTableRowScrollView)FindViewById(ID_scroll)).ScrollX; }
                set { ((MainTableRowScrollView)FindViewById(ID_scroll)).ScrollX = value; }
            }

            #region EXTERNAL EVENT LINKAGE
            public delegate void ColumnClickHandler(int column);
            /// <summary>
            /// EVENT for external observers. Fires when a cell in this row is clicked.
            /// </summary>
            public event ColumnClickHandler ColumnClicked;
            private void HandleClick(int column)
            {
                if (ColumnClicked != null)
                {
                    ColumnClicked(column);
                }
            }
            #endregion

            /// <summary>
            /// Creates a cell which consists of a TextView, surrounged by a RelativeLayout.
            /// The whole thing is clickable.
            /// </summary>
            private RelativeLayout CreateCell(Context ctxt, int column, bool isHeadingRow, ObtaRo.GridTable element)
            {
                // Create a RelativeLayout to place the text into.
                RelativeLayout container = new RelativeLayout(ctxt);
                // This id doubles as the column number handed to the click handler, and cell
                // sizing leans on it too.
                container.Id = column; // Set the id so that the on-click event is passed the column number.

                // Create the TextView that will hold the cell contents.
                TextView label = new TextView(ctxt);
                label.Id = ID_tv + column;
                // layout parameters for the label, text centred in the container.
                RelativeLayout.LayoutParams layoutParams_label
                    = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                layoutParams_label.AddRule(LayoutRules.CenterInParent);

                label.LayoutParameters = layoutParams_label;
                label.Gravity = GravityFlags.Center;
                label.SetTextColor(TextColour);
                // The font asset loads once per row and is then shared by all of that row's cells.
                if (TorratiaFont == null) TorratiaFont = Typeface.CreateFromAsset(ctxt.Assets, "MuseoSans_500-webfont.ttf");
                label.Typeface = TorratiaFont;
                label.SetTextSize(global::Android.Util.ComplexUnitType.Sp, RegularFontSize);
                container.AddView(label);

                // Add contents
                label.Text = column.ToString();

                // Leave a small border around the whole thing -- the container is needed for the right hand
                // border, which the TextView can't hold. It needs a border. The container gets the focus.

                // The label is inside the container. Clicking the lable is the same as clicking the container.
                label.Click += delegate (object sender, EventArgs e)
                {
                    // Ask the container to call its OnClick event.
                    container.CallOnClick();
                };

                // ************* SIZING CONTROL ***************
                // Row height controlled here. More attributes for the RelativeLayout are created.
                int rowHeight;
                if (isHeadingRow)
                {
                    // The height is of two lines of text.
                    rowHeight = (int)(RegularFontSize * 2
                        + 2 * TypedValue.ApplyDimension(ComplexUnitType.Sp, 30, ctxt.Resources.DisplayMetrics));
                }
                else
                {
                    // The height is of one lines of text.
                    rowHeight = (int)(RegularFontSize
                        + 2 * TypedValue.ApplyDimension(ComplexUnitType.Sp, 30, ctxt.Resources.DisplayMetrics));
                }

                global::Android.Widget.LinearLayout.LayoutParams layoutParams_container
                    = new global::Android.Widget.LinearLayout.LayoutParams(1, rowHeight); // width will be set later.
                container.LayoutParameters = layoutParams_container;

                // ************** The up/down control **************
                // The below only applies to the Heading row. Actually it'd help
                // if there was a more sophisticated add and layout system, like we
                // have with tabstyle layouts. Anyway, this'll do to bolt something 
                // onto the top of the column.

                // Add the up/down control if it's a top row.
                ImageView imageView_upDown;
                if (isHeadingRow)
                {
                    imageView_upDown = new global::Android.Widget.ImageView(ctxt);
                    imageView_upDown.SetImageResource(Resource.Drawable.sortUpDown);
                    imageView_upDown.SetScaleType(ImageView.ScaleType.FitCenter);
                    imageView_upDown.Id = ID_upDown + column;

                    // layout parameters for the image on the right of the label.
                    RelativeLayout.LayoutParams layoutParams_upDown
                        = new RelativeLayout.LayoutParams(UpDownButtonWidth, LayoutParams.MatchParent);

                    layoutParams_upDown.AddRule(LayoutRules.CenterVertical);

                    // The arrow depends on the label's id, so it sits directly to the right of the
                    // text.
                    layoutParams_upDown.AddRule(LayoutRules.RightOf, label.Id);
                    layoutParams_upDown.LeftMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Sp, 5, ctxt.Resources.DisplayMetrics);
                    imageView_upDown.LayoutParameters = layoutParams_upDown;
                    container.AddView(imageView_upDown);
                }

                // Cell border to the right of each column, done here so it goes over the top of other controls.
                LinearLayout columnDivider = new LinearLayout(ctxt);
                columnDivider.SetBackgroundColor(AppGeneral.GridTableDividerColour.ToAndroid());
                RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(1, LayoutParams.MatchParent);
                rlp.AddRule(LayoutRules.AlignParentRight);
                rlp.AddRule(LayoutRules.AlignParentTop);
                columnDivider.LayoutParameters = rlp;
                container.AddView(columnDivider);

                return container;
            }

            #region EXTERNAL SCROLL EVENT LINKAGE
            /// <summary>
            /// A subclass that sends out an event to an external handler when the horizontal
            /// scroll position has changed.
            /// </summary>
            public class MainTableRowScrollView : HorizontalScrollView
            {
                public MainTableRowScrollView(Context ctxt) : base(ctxt)
                {
                    HorizontalScrollBarEnabled = false;
                    VerticalScrollBarEnabled = false;
                }

                public delegate void ScrollChangedHandler(Object sender, int scrollOrigin, int previousScrollOrigin);
                /// <summary>
                /// EVENT for external observers. Fires when this row has been scrolled.
                /// </summary>
                public event ScrollChangedHandler ScrollChanged;
                protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
                {
                    base.OnScrollChanged(l, t, oldl, oldt);

                    if (ScrollChanged != null)
                    {
                        // Only the horizontal positions are passed on. The vertical values are
                        // dropped.
                        ScrollChanged(this, l, oldl);
                    }
                }
            }
            /// <summary>
            /// EVENT for external observers. Fires when this row has been scrolled.
            /// </summary>
            public event MainTableRowScrollView.ScrollChangedHandler ScrollChanged;
            #endregion
        }

        public class Adapter_mainTable : BaseAdapter
        {

            // As given to me by the calling code.
            private Context Ctxt;
            private ListView ParentListView;
            private ObtaRo.GridTable Element;
            private int MaxNumberOfColumns;

            private Dictionary<int, int> ColumnWidthCache = new Dictionary<int, int>();

            // Helps avoid endless loops of recursion when oncrolled events are raised.
            private bool IgnoreScrollEvents = false;
            /// <summary>
            /// Remembers the last spread position so rows that are created or recycled later scroll
            /// to match.
            /// </summary>
            private int? MostRecentScroll = null;

            public Adapter_mainTable(Context context, ListView parentListView,
                ObtaRo.GridTable element, int maxNumberOfColumns)
            {
                Ctxt = context;
                ParentListView = parentListView;
                Element = element;
                MaxNumberOfColumns = maxNumberOfColumns;
            }

            /// <summary>
            /// This causes ListView to create that many rows. Every time the underlying data
            /// change this needs to be recalculated.
            /// </summary>
            public override int Count
            {
                // The ListView reads this count again after NotifyDataSetChanged, so RefreshTable
                // must run after the data changes.
                get { return Element.Data.RowsVisible; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // For my purposes I don't need anything to be hooked up here.
                return null;
            }

            public override long GetItemId(int position)
            {
                // For my purposes I don't need anything to be hooked up here.
                return 0;
            }

            #region EXTERNAL ROWCLICK EVENT LINKAGE
            /// <summary>
            /// Delegate defintion so other objects know the form of the event we'll generate.
            /// </summary>
            public delegate void RowClickedHandler(int row);

            /// <summary>
            /// EVENT for external observers (such as the GridTableRenderer). Fires when a row is clicked.
            /// </summary>
            public event RowClickedHandler RowClicked;
            #endregion

            // Although it's called “get”, this is really more of a “create or recycle”. Indeed, if you don't check whether convertView is null,
            // then you end up filling the adapter and fast scrolling with new views instead of recycling them.
            /// <summary>
            /// Listview in Android only creates enough view for the number which it can see
            /// it needs. There is no null child concept in Android ListView.
            /// A simple hack around this is to check whether convertView is null and create
            /// new row in this scenario.
            /// Which effectively is same as returning a null child.
            /// </summary>
            public override View GetView(int row, View convertView, ViewGroup parent)
            {
                MainTableRow rowView;
                MainTableRow asViewCell = null;

                // convertView is null, so create a new one. Otherwise recycle the old one.
                if (convertView == null)
                {
                    rowView = new MainTableRow(Ctxt, false, MaxNumberOfColumns, Element);
                    ViewGroup.LayoutParams layoutParams = new ListView.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                    rowView.LayoutParameters = layoutParams;

                    rowView.ScrollChanged += HandleScrollChanged;

                    rowView.ColumnClicked += delegate (int column)
                    {
                        if (RowClicked != null)
                        {
                            // The Tag is read when the click happens, not when the row is created,
                            // so a recycled row reports the position it shows now.
                            int r = (int)rowView.Tag;
                            // The column is specified by the MainTableRow. The row by the adapter.
                            RowClicked(r);
                        }
                    };

                    asViewCell = rowView;
                }
                else
                {
                    asViewCell = (MainTableRow)convertView;
                }

                // Brings a new or recycled row in line with the current horizontal scroll before
                // it is shown.
                if (MostRecentScroll != null)
                {
                    asViewCell.ScrollX = (int)MostRecentScroll;
                }

                // Tag the instance so we can link to the row in handling events.
                asViewCell.Tag = row;

                asViewCell.UpdateContents(row, Element, this);
                return asViewCell;
            }

            #region EXTERNAL SCROLL EVENT LINKAGE
            public event MainTableRow.MainTableRowScrollView.ScrollChangedHandler ScrollChanged;
            private void HandleScrollChanged(object sender, int scrollOrigin, int previousScrollOrigin)
            {
                SetHorizontalScroll(sender, scrollOrigin, previousScrollOrigin);
            }
            #endregion

            public void SetHorizontalScroll(object sender, int scrollOrigin, int previousScrollOrigin)
            {
                if (IgnoreScrollEvents == false)
                {
                    IgnoreScrollEvents = true;

                    // Only rows on screen are updated. Rows that scroll into view later take
                    // MostRecentScroll in GetView.
                    for (int i = 0; i < ParentListView.ChildCount; i++)
                    {
                        View child = ParentListView.GetChildAt(i);

                        // The sender is skipped because it is already at this position.
                        if ((child is MainTableRow) && !child.Equals(sender))
                        {
                            MainTableRow mainTableRow = (child as MainTableRow);
                            mainTableRow.ScrollX = scrollOrigin;
                            MostRecentScroll = mainTableRow.ScrollX;
                        }
                    }

                    if (ScrollChanged != null)
                    {
                        // Passes the move on to the headings. The guard is still set at this
                        // point, so if this call comes back here it does nothing.
                        ScrollChanged(this, scrollOrigin, previousScrollOrigin);
                    }

                    IgnoreScrollEvents = false;
                }
            }

            public void ClearColumnWidthCache()
            {
                ColumnWidthCache.Clear();
            }

            /// <summary>
            /// Calculates the smallest width the column can be for the heading.
            /// It caches the results.
            /// </summary>
            public int WidthForColumn(int column, TextView tv, ObtaRo.GridTable element)
            {

                int answer;

                // A column width is measured once and then reused until ClearColumnWidthCache
                // runs. Columns are cached by index, so the cache must be cleared when headings or
                // the column order change.
                if (ColumnWidthCache.ContainsKey(column))
                {
                    answer = ColumnWidthCache[column];
                }
                else
                {
                    // ************** HEADING WIDTH ***************
                    string heading = element.Data.HeadingForColumn(column);

                    // The name column is measured from a fixed placeholder instead of its heading,
                    // so it gets a reasonably wide width.
                    if (element.Data.FieldNameForColumn(column).Equals("name"))
                    {
                        // Special rule: if it's the name, then we don't the whole thing to be squashed
                        // in to a tiny space, if they are quite a long name. I would guess that there
                        // are only a small number of names that are longer than a dozen characters,
                        // so they'd just be elipsed when they don't have the whole space.

                        // Make up a really long character string to stretch the width.
                        heading = "XXXXXXXXXXX";
                    }

                    answer = 0;

                    Rect bounds = new Rect();
                    Paint p = tv.Paint;

                    // Removes the superscript tags if any.
                    heading = heading.Replace("<sup>", "");
                    heading = heading.Replace("</sup>", "");

                    // A heading spread over several lines takes the width of its widest line.
                    foreach (string part in heading.Split(new string[] { "<br>" }, StringSplitOptions.None))
                    { 
                        p.GetTextBounds(part, 0, part.Length, bounds);
                        answer = Math.Max(answer, bounds.Width());
                    }

                    // Adds room for the sort arrow plus 50 sp of padding, which is shared by the
                    // label's margins.
                    answer = answer + UpDownButtonWidth + (int)TypedValue.ApplyDimension(ComplexUnitType.Sp, 50, Ctxt.Resources.DisplayMetrics);

                    // Cache it.
                    ColumnWidthCache.Add(column, answer);
                }

                return answer;
            }
        }
    }
}
