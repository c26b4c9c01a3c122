/*
 * Defines a Xamarin.Forms view that carries a titled, collapsible grid of cell items, whose
 * drawing is left to a platform renderer reached through IRenderer. Callers build a TableContents
 * from column widths and row heights, fill it with AddItem, AddItems or PlaceItem, and pass it to
 * the CustomTable constructor, which points each gridded item back at the table through SetParent.
 * Showing and hiding go through the renderer's ToggleShown. OnShown records the resulting state,
 * raises ShownEvent and logs an analytics event unless HideAfterDelay has suppressed logging.
 * Dispose clears the links between cells, items, platform objects and the table.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;

namespace ObtaRo
{
   public partial class CustomTable : View, IDisposable
    {
        #region Fields
        /// <summary>
        /// Sentinel for Width or Height meaning the size comes from the column or row rather than
        /// from the item. AddItem only copies an item size that differs from it, and a spanned
        /// width becomes this value as soon as any covered column uses it.
        /// </summary>
        public const int AutoSize = -1;
        public const int NoSpan = -1;
        /// <summary>
        /// Default gap added between each pair of columns when TableContents.AddItem sums a spanned
        /// width.
        /// </summary>
        public const int DefaultPadding = 4;
        public const int DefaultTopPad = 20;
        /// <summary>
        /// Cleared by HideAfterDelay while its delayed toggle runs, so OnShown does not log that
        /// programmatic show or hide as an analytics event; it is set back only after ToggleShown
        /// returns without throwing.
        /// </summary>
        private bool canLogAnalytics = true;

        public int TopPad { get; set; } = DefaultTopPad;

        /// <summary>
        /// Waits delay milliseconds (500 by default) without blocking the caller, then toggles
        /// visibility on the main thread, where UI objects must be touched. Being async void, it
        /// cannot be awaited, so code reading Shown right after the call still sees the old state
        /// until the delay has passed.
        /// </summary>
        public async void HideAfterDelay(int delay = 500)
        {
            canLogAnalytics = false;
            await Task.Delay(delay);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Hide the table here
                    PlatformRenderer.ToggleShown();
                    canLogAnalytics = true;
                }
                catch (Exception)
                {
                    // An exception from the renderer is only written to the console and is not
                    // rethrown, so that toggle does not happen.
                    AppGeneral.ConsoleOutS("Exception during ToggleShown");
                }
            });

        }

        #endregion

        #region Public properties
        // This will display at the top in a line by itself
        public String Title
        {
            get;
            protected set;
        }
        public int TitleSize
        {
            get;
            protected set;
        }
        // If this is true, the table wants to grab all the space it can
        public Boolean Expand
        {
            get;
            protected set;
        }
        public Color TitleColor
        {
            get;
            protected set;
        }
        public TableContents Contents
        {
            get;
            protected set;
        }
        public int Rows
        {
            get;
            protected set;
        }
        public int Cols
        {
            get;
            protected set;
        }
        // This attribute is just so software knows if it's initially hidden, does not actually hide/show content
        public Boolean InitiallyHidden
        {
            get;
            set;
        }
        public static String Up = "▸";
        public static String Down = "▾";
        private bool shown = true;
        /// <summary>
        /// Reading returns the cached field. Writing a different value does not store it directly;
        /// it asks the renderer to toggle, and the field changes only when OnShown is called. A
        /// differing write needs PlatformRenderer set, or it throws NullReferenceException.
        /// </summary>
        public bool Shown
        {
            get
            {
                return shown;
            }
            set
            {
                if (value != shown)
                {
                    PlatformRenderer.ToggleShown();
                }
                else { shown = value; }
            }
        }
        /// <summary>
        /// Platform-side drawing object, assigned from outside; both the Shown setter and
        /// HideAfterDelay call ToggleShown on it.
        /// </summary>
        public IRenderer PlatformRenderer
        {
            get; set;
        }
        /// <summary>
        /// Raised from OnShown after the cached field is updated, so handlers that read Shown see
        /// the new value.
        /// </summary>
        public event Action<bool> ShownEvent;
        #endregion

        /// <summary>
        /// Records a change of visibility: stores it, notifies listeners, then logs an event under
        /// "Detail View " plus the current selected element, with the action Show or Hide followed
        /// by the title, for example "Hide Prices" for a table titled Prices.
        /// </summary>
        public void OnShown(bool shown)
        {
            this.shown = shown;
            if (ShownEvent != null) { ShownEvent(shown); }
            if (canLogAnalytics)
            {
                String msg = "Show";
                if (!shown)
                {
                    msg = "Hide";
                }
                AnalyticsHelper.Instance.TrackItem("Detail View " + AnalyticsHelper.Instance.CurrentElementSelected(), msg + " " + this.Title, AnalyticsHelper.AnalyticsType.Event);
            }
        }

        #region Construction
        /// <summary>
        /// Stores the display settings and the already-built contents, then calls SetParent so
        /// every item currently in the main grid knows this table. Items added to the contents
        /// after construction get no Parent unless SetParent is called again. A null table throws
        /// NullReferenceException at the SetParent call.
        /// </summary>
        public CustomTable(String title, Boolean expand, Color titleColor, TableContents table, int titleSize = 20)
        {
            this.TitleSize = titleSize;
            this.Title = title;
            this.Expand = expand;
            this.TitleColor = titleColor;
            this.Contents = table;
            this.Contents.SetParent(this);
            // Vertical fill-and-expand is set here regardless of the Expand flag.
            this.VerticalOptions = LayoutOptions.FillAndExpand;
        }
        #endregion


        /// <summary>
        /// Releases the contents' references; the contents cannot be used afterwards because its
        /// grids are set to null.
        /// </summary>
        public void Dispose()
        {
            Contents.Dispose();
        }

        /// <summary>
        /// Implemented by platform drawing code; ToggleShown flips visibility and is what Shown and
        /// HideAfterDelay call.
        /// </summary>
        public interface IRenderer
        {
            void ToggleShown();
            void HideGlossary();
        }

        #region Inner Classes
        /// <summary>
        /// Cell Contents for the table itself -- this is basically a CSS block
        /// </summary>
        public abstract class Item
        {
            /// <summary>
            /// Holds the native object the platform made for this item. LabelItem.BackColor casts
            /// it to ILabelItem, and the TableContents cleanup methods set it to null to drop that
            /// object.
            /// </summary>
            public object _Platform { get; set; }
            /// <summary>
            /// Both sizes default to AutoSize, meaning the cell keeps its column width and row
            /// height; any other value replaces the cell size when the item is added.
            /// </summary>
            public int Width { get; set; } = CustomTable.AutoSize;
            public int Height { get; set; } = CustomTable.AutoSize;
            public bool VCentre { get; set; }
            public bool HCentre { get; set; }

            /// <summary>
            /// Decides whether AddItems skips an entry when hideIfEmpty is set. Text and image
            /// items are empty without text or source, while BlockItem and Blank never are, so they
            /// always take their row.
            /// </summary>
            public abstract bool Empty { get; }
            public int Tag;
            public event Action<Item> Click;
            /// <summary>
            /// Set to the owning table by SetParent and cleared by TableContents.Dispose.
            /// </summary>
            public CustomTable Parent;

            /// <summary>
            /// Raises Click with the given sender rather than this item, so the caller chooses
            /// which item is reported; with no subscribers nothing happens.
            /// </summary>
            public void onClick(Item sender)
            {
                if (Click != null) { Click(sender); }
            }

            public string GlossaryInfo { get; set; }
        }

        public class BlockItem : Item
        {
            public override bool Empty => false;

            public Color Background { get; set; }
        }

        /// <summary>
        /// Specific item for text labels
        /// </summary>
        public class LabelItem : Item
        {
            public Color LabelColor { get; set; }
            public int Size { get; set; }
            public Boolean Bold { get; set; }

            private Color backColor;
            /// <summary>
            /// Stores the colour and, if a platform object already exists, pushes it at once. That
            /// object must implement ILabelItem or the cast throws InvalidCastException. Before a
            /// platform object exists, only the stored value is kept.
            /// </summary>
            public Color BackColor
            {
                get
                {
                    return backColor;
                }
                set
                {
                    backColor = value;
                    if (_Platform != null)
                    {
                        ((ILabelItem)_Platform).SetBackColor(backColor);
                    }
                }
            } // This will replace the table color in this cell and make it stand out
            public String Text { get; set; }

            public Xamarin.Forms.Color Underline { get; set; }
            public bool UnderlineDashed { get; set; }
            public String UnderlineItem { get; set; }

            #region Overrides
            /// <summary>
            /// Whitespace-only text counts as empty, so a label of spaces is hidden by AddItems
            /// when hideIfEmpty is true.
            /// </summary>
            public override bool Empty
            {
                get
                {
                    return string.IsNullOrWhiteSpace(Text);
                }
            }
            #endregion


        }

        /// <summary>
        /// Specific item to create a blank item - important for tables
        /// </summary>
        public class Blank : LabelItem
        {
            /// <summary>
            /// Overrides the text test so a blank cell is never empty and still takes its place in
            /// AddItems.
            /// </summary>
            public override bool Empty { get { return false; } }
        }

        /// <summary>
        /// Specific item for handling generic Xamarin controls - not currently used
        /// </summary>
        public class XFItem : Item
        {
            public View XFControl { get; set; }

            #region Overrides
            public override bool Empty
            {
                get
                {
                    return XFControl == null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Specific item for displaying images
        /// </summary>
        public class ImgItem : Item
        {
            public String Source { get; set; }

            #region Overrides
            public override bool Empty
            {
                get
                {
                    // Only null or an empty string counts as empty; unlike LabelItem, whitespace
                    // counts as a source.
                    return string.IsNullOrEmpty(Source);
                }
            }
            #endregion
        }

        /// <summary>
        /// Specific item for displaying images as buttons
        ///   We ar NOT using native buttons
        ///   Rationale: we want to have more control over how buttons look/behave
        ///   For example, we don't want to buttons to "look" like buttons
        ///   But we do want buttons to "behave" like buttons, use click events, etc
        /// </summary>
        public class ImgButton : Item
        {
            public String Normal { get; set; }
            public String Pressed { get; set; }

            #region Overrides
            public override bool Empty
            {
                get
                {
                    return string.IsNullOrEmpty(Normal); // Pressed isn't required
                }
            }
            #endregion
        }

        /// <summary>
        /// This class holds the stuff in the actual table cells
        /// </summary>
        public class CellContents
        {
            /// <summary>
            /// Starts true. AddItem and PlaceItem clear it for the cells an item covers, and
            /// HasItem needs it false.
            /// </summary>
            public bool Unused { get; set; } = true; // If there is stuff in this cell, we use it
            /// <summary>
            /// In the main grid these start as the column width and row height given to the
            /// constructor. They are overwritten by an item's own size or, for a span, by the
            /// combined width.
            /// </summary>
            public int Width { get; set; }
            public int Height { get; set; }
            public Item Content { get; set; }
            /// <summary>
            /// Forwards to the contained item, so reading gives null and writing does nothing while
            /// Content is null. Every cell of a span holds the same item, so they share one
            /// platform object.
            /// </summary>
            public object _Platform
            {
                get
                {
                    return Content != null ? Content._Platform : null;
                }
                set
                {
                    if (Content != null)
                    {
                        Content._Platform = value;
                    }
                }
            }
            public int Row { get; set; }
            public int Col { get; set; }
            /// <summary>
            /// Number of columns the item covers. AddItem sets it on the first cell of a span;
            /// cells never filled keep 0.
            /// </summary>
            public int ColSpan { get; set; }
            /// <summary>
            /// Edge flags mark where a cell sits inside its item. A single cell has all four set,
            /// and in a span over columns 2 to 4 only column 2 has IsLeft and only column 4 has
            /// IsRight. Cells never filled keep all four false, which keeps them out of
            /// previousRight and previousBottom.
            /// </summary>
            public Boolean IsLeft { get; set; }
            public Boolean IsRight { get; set; }
            public Boolean IsTop { get; set; }
            public Boolean IsBottom { get; set; }
            /// <summary>
            /// This allows contained objects to access parent info
            /// </summary>
            public TableContents Table { get; set; } // This is how contained objects can access their parent

            #region Helper
            /// <summary>
            /// True only for cells marked used that also hold an item; removeEmptyRows uses it to
            /// decide which rows stay.
            /// </summary>
            public bool HasItem { get { return !Unused && Content != null; } }
            #endregion
        }

        /// <summary>
        /// Just a convenience in creating tables
        /// </summary>
        public class AddHelper
        {
            /// <summary>
            /// One row for AddItems: an optional label cell followed by an optional item cell, each
            /// spanning its given number of columns.
            /// </summary>
            public Item label { get; set; }
            public Item item { get; set; }
            /// <summary>
            /// With shown false the entry is dropped entirely. With hideIfEmpty true it is dropped
            /// when the label or the item is present but Empty.
            /// </summary>
            public bool shown { get; set; } = true;
            public bool hideIfEmpty { get; set; } = true;
            public int itemSpan { get; set; } = 1;
            public int labelSpan { get; set; } = 1;
        }

        /// <summary>
        /// The Table!  This is where the fun starts
        /// </summary>
        public class TableContents : IDisposable
        {
            /// <summary>
            /// Main layout grid indexed as [column, row]. The constructor creates every cell
            /// object, and AddItem fills cells in place.
            /// </summary>
            public CellContents[,] cellContents;
            /// <summary>
            /// Second grid of the same shape for items set at a position with PlaceItem; these
            /// cells get no span or edge flags.
            /// </summary>
            public CellContents[,] placedContents;
            public int Cols { get; protected set; }
            public int Rows { get; protected set; }
            /// <summary>
            /// Space added for each gap between spanned columns when AddItem sums their widths.
            /// </summary>
            public int Padding { get; set; } = DefaultPadding;

            #region Construction
            /// <summary>
            /// Array lengths fix the grid size, and the values become each cell's starting width
            /// and height. For example, columns {100, -1} and rows {30, 30, 30} give 2 columns by 3
            /// rows, with the second column auto-sized.
            /// </summary>
            public TableContents(int[] columns, int[] rows)
            {
                this.Cols = columns.Length;
                this.Rows = rows.Length;

                this.cellContents = new CellContents[this.Cols, this.Rows];
                this.placedContents = new CellContents[this.Cols, this.Rows];
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < columns.Length; c++)
                    {
                        this.cellContents[c, r] = new CellContents() { Width = columns[c], Height = rows[r], Table = this };
                        this.placedContents[c, r] = new CellContents() { Table = this };
                    }
                }

            }
            #endregion
            /// <summary>
            /// In both grids, breaks every link from cells and items back to platform objects and
            /// to the table, then drops the grids themselves. Any later call that touches the grids
            /// throws NullReferenceException.
            /// </summary>
            public void Dispose()
            {
                for (int r = 0; r < Rows; r++)
                {
                    for (int c = 0; c < Cols; c++)
                    {
                        var cont = cellContents[c, r];
                        if (cont != null)
                        {
                            cont._Platform = null;
                            if (cont.Content != null)
                            {
                                cont.Content._Platform = null;
                                cont.Content.Parent = null;
                            }
                            cont.Table = null;
                        }
                        var pcont = placedContents[c, r];
                        if (pcont != null)
                        {
                            pcont._Platform = null;
                            if (pcont.Content != null)
                            {
                                pcont.Content._Platform = null;
                                pcont.Content.Parent = null;
                            }

                            pcont.Table = null;
                        }

                    }
                }
                cellContents = null;
                placedContents = null;
            }
            #region Add an entire set of items, automatically managing "shown"
            // With multiple columns, this breaks down into multiple tables
            // This will not allow cell spanning
            public int AddItems(int startCol, int startRow, AddHelper[] items, int tableCols = 1)
            {

                // Multi-column layout: collects the entries that would be shown, then deals them
                // out in order to side-by-side sub-tables of rowCount entries each, all starting
                // at startRow. It returns the largest next-row index reached by any sub-table.
                if (tableCols > 1)
                {
                    Queue<AddHelper> workingItems = new Queue<AddHelper>();
                    int maxRow = startRow;
                    // Convert into an array first!
                    int colsPerTable = 1;
                    foreach (var aitem in items)
                    {
                        if (aitem.shown)
                        {
                            // Same visibility test as the single-column branch, so the entries
                            // counted here are the ones that actually get rows.
                            if ((!aitem.hideIfEmpty) ||
                                ((aitem.label == null || !aitem.label.Empty) &&
                                    (aitem.item == null || !aitem.item.Empty)))
                            {
                                // If any kept entry has both a non-empty label and a non-empty
                                // item, every sub-table is treated as two columns wide when the
                                // next start column is chosen.
                                if (aitem.label != null && !aitem.label.Empty &&
                                    aitem.item != null && !aitem.item.Empty)
                                { colsPerTable = 2; }
                                workingItems.Enqueue(aitem);
                            }
                        }
                    }
                    // Rounds half the kept count up. For example, 5 entries give 2 + 1 = 3, so
                    // with tableCols 2 the first sub-table gets 3 entries and the second gets 2.
                    int rowCount = workingItems.Count / 2 + (workingItems.Count % 2 > 0 ? 1 : 0);

                    for (int t = 0; t < tableCols; t++)
                    {
                        // Convert into an array - add till we've used up the whole 
                        var tableItems = new List<AddHelper>();
                        for (int a = 0; a < rowCount; a++)
                        {
                            // The last sub-table may receive fewer entries, or none, once the
                            // queue runs out.
                            if (workingItems.Count > 0)
                            {
                                tableItems.Add(workingItems.Dequeue());
                            }
                        }

                        // Each sub-table is laid out by the single-column branch below from the
                        // same startRow, which is what places the sub-tables side by side.
                        int newRow = AddItems(startCol, startRow, tableItems.ToArray());
                        if (newRow > maxRow) { maxRow = newRow; }

                        startCol += (colsPerTable); // Next table over
                    }
                    return maxRow;
                }
                else
                {
                    // Single-column layout: each visible entry takes the next row, with the label
                    // at startCol and the item right after the label's span. With labelSpan 2 and
                    // startCol 0, the item lands in column 2. The returned next row lets calls be
                    // chained.
                    foreach (var item in items)
                    {
                        if (item.shown)
                        {
                            // An entry is hidden when the flag is set and a present label or item
                            // is Empty. A missing label or item does not hide it, so an entry with
                            // only an item still gets its row.
                            if ((!item.hideIfEmpty) ||
                                    ((item.label == null || !item.label.Empty) &&
                                        (item.item == null || !item.item.Empty)))
                            {
                                int col = startCol;
                                if (item.label != null)
                                {
                                    AddItem(item.label, col, startRow, item.labelSpan);
                                    col += item.labelSpan;
                                }
                                if (item.item != null)
                                {
                                    AddItem(item.item, col, startRow, item.itemSpan);
                                }
                                // Advances only for entries that were added, so skipped entries
                                // leave no gap.
                                startRow++;
                            }


                        }
                    }
                    return startRow;
                }

            }
            #endregion


            #region Add individual items an possibly spanning cells
            /// <summary>
            /// Fills one cell as a complete 1x1 block, with all edge flags set and the cell size
            /// kept unless the item sets its own. Indices outside the grid throw
            /// IndexOutOfRangeException.
            /// </summary>
            public void AddItem(Item item, int col, int row)
            {
                cellContents[col, row].Unused = false;
                cellContents[col, row].Content = item;
                cellContents[col, row].Row = row;
                cellContents[col, row].Col = col;
                cellContents[col, row].ColSpan = 1;
                cellContents[col, row].IsLeft = true;
                cellContents[col, row].IsRight = true;
                cellContents[col, row].IsTop = true;
                cellContents[col, row].IsBottom = true;

                if (item.Width != CustomTable.AutoSize)
                {
                    cellContents[col, row].Width = item.Width;
                }
                if (item.Height != CustomTable.AutoSize)
                {
                    cellContents[col, row].Height = item.Height;
                }
            }
            public void AddItem(Item item, int col, int row, int colspan)
            {
                // A span of 1 is handled by the single-cell overload.
                if (colspan == 1) { AddItem(item, col, row); return; }

                // Get the size of all the cells under this item, or the item's size, if set
                // Null items have already been joined (to the left) and sized - and are ignored in this case

                int itemWidth = 0;
                int itemHeight = 0;
                // For an auto-sized item, the width is the sum of the covered column widths plus
                // Padding for each gap. For example, 100 and 50 over two columns with Padding 4
                // give 154. If any covered column is AutoSize, the whole width becomes AutoSize
                // and no padding is added.
                if (item.Width == CustomTable.AutoSize)
                {
                    for (int i = 0; i < colspan; i++)
                    {
                        int w = cellContents[col + i, row].Width;
                        if (w == CustomTable.AutoSize)
                        {
                            itemWidth = w;
                            break;
                        }
                        itemWidth += w;

                    }
                    if (colspan > 1 && itemWidth != CustomTable.AutoSize)
                    {
                        itemWidth += (Padding * (colspan - 1));
                    }
                }
                else
                {
                    itemWidth = item.Width;
                }
                // Height comes from the first covered cell only, as spans never cross rows.
                if (item.Height == CustomTable.AutoSize)
                {
                    itemHeight = cellContents[col, row].Height;
                }
                else
                {
                    itemHeight = item.Height;
                }


                // Size, position and span are recorded on the first cell only; the other covered
                // cells keep their own sizes.
                cellContents[col, row].Width = itemWidth;
                cellContents[col, row].Height = itemHeight;
                cellContents[col, row].Content = item;
                cellContents[col, row].Row = row;
                cellContents[col, row].Col = col;
                cellContents[col, row].ColSpan = colspan;

                // Every covered cell is marked used, so HasItem and removeEmptyRows treat the
                // whole span as occupied.
                for (int i = col; i < col + colspan; i++)
                {
                    cellContents[i, row].Unused = false;
                }

                // Row span is fixed at one, so this loop visits only the given row and sets the
                // shared item and edge flags on each covered cell.
                int rowspan = 1;
                for (int r = row; r < row + rowspan; r++)
                {
                    for (int c = col; c < col + colspan; c++)
                    {
                        cellContents[c, r].Content = item;
                        cellContents[c, r].IsLeft = (c == col);
                        cellContents[c, r].IsRight = (c == col + colspan - 1);
                        cellContents[c, r].IsTop = (r == row);
                        cellContents[c, r].IsBottom = (r == row + rowspan - 1);
                    }
                }
            }
            /// <summary>
            /// Puts an item in the placed grid at one position, taking width and height straight
            /// from the item, so AutoSize stays AutoSize here. No span or edge flags are set.
            /// </summary>
            public void PlaceItem(Item item, int col, int row)
            {
                placedContents[col, row].Width = item.Width;
                placedContents[col, row].Height = item.Height;
                placedContents[col, row].Content = item;
                placedContents[col, row].Row = row;
                placedContents[col, row].Col = col;
                placedContents[col, row].Unused = false;
                if (item.Width != CustomTable.AutoSize)
                {
                    placedContents[col, row].Width = item.Width;
                }
                if (item.Height != CustomTable.AutoSize)
                {
                    placedContents[col, row].Height = item.Height;
                }
            }
            #endregion

            #region Utility Functions

            /// <summary>
            /// Walks left from the column before col and returns the nearest cell that ends an item
            /// (IsRight) and already has a platform object, or null if there is none. Column 0
            /// always gives null.
            /// </summary>
            public CellContents previousRight(int col, int row)
            {
                CellContents prev = null;
                for (int c = col - 1; c >= 0; c--)
                {
                    if (cellContents[c, row].IsRight)
                    {
                        if (cellContents[c, row]._Platform != null)
                        {
                            prev = cellContents[c, row];
                            break;
                        }
                    }
                }
                return prev;
            }
            /// <summary>
            /// Same search upward within the column, using IsBottom; row 0 always gives null.
            /// </summary>
            public CellContents previousBottom(int col, int row)
            {
                CellContents prev = null;
                for (int r = row - 1; r >= 0; r--)
                {
                    if (cellContents[col, r].IsBottom)
                    {
                        if (cellContents[col, r]._Platform != null)
                        {
                            prev = cellContents[col, r];
                            break;
                        }
                    }
                }
                return prev;
            }
            /// <summary>
            /// This just helps those platform implementations that need a little scaling
            /// It is not fatal that this is not perfect
            /// </summary>
            public void removeEmptyRows()
            {
                // A row counts as empty when no cell in it holds an item in either grid.
                List<int> emptyRows = new List<int>();
                for (int i = 0; i < Rows; i++)
                {
                    Boolean isEmpty = true;
                    for (int j = 0; j < Cols; j++)
                    {
                        if (cellContents[j, i].HasItem || placedContents[j, i].HasItem)
                        {
                            isEmpty = false;

                        }
                    }
                    if (isEmpty)
                    {
                        emptyRows.Add(i);
                    }
                }
                // Dropped rows make both grids rebuild smaller in two passes. First, fresh cells
                // carrying the old widths and heights are made for every kept row; then each kept
                // item is added again at its new row index. For example, with 4 rows and row 1
                // empty, Rows becomes 3 and old rows 2 and 3 become rows 1 and 2.
                if (emptyRows.Count > 0)
                {
                    int oldRows = Rows;
                    Rows = Rows - emptyRows.Count;
                    // The old grids are held in locals because both passes read from them after
                    // the fields point at the new arrays.
                    var cellCopy = cellContents;
                    var placeCopy = placedContents;
                    cellContents = new CellContents[Cols, Rows];
                    placedContents = new CellContents[Cols, Rows];
                    // Copy first 
                    int r = 0;
                    int nr = 0;
                    for (; r < oldRows; r++)
                    {
                        if (!emptyRows.Contains(r))
                        {
                            for (int c = 0; c < Cols; c++)
                            {
                                var ct = cellCopy[c, r];
                                this.cellContents[c, nr] = new CellContents() { Width = ct.Width, Height = ct.Height, Table = this };
                                this.placedContents[c, nr] = new CellContents() { Table = this };
                            }
                            nr++;
                        }
                    }
                    r = 0;
                    nr = 0;
                    for (; r < oldRows; r++)
                    {
                        if (!emptyRows.Contains(r))
                        {
                            for (int c = 0; c < Cols; c++)
                            {
                                var ct = cellCopy[c, r];
                                // Only the first cell of a span, the one with IsLeft, re-adds the
                                // item, so a spanned item is added once; single cells have IsLeft
                                // set too.
                                if (ct.HasItem && ct.IsLeft)
                                {
                                    if (ct.ColSpan > 1)
                                    {
                                        AddItem(ct.Content, c, nr, ct.ColSpan);
                                        // The stored width already is the span's combined width.
                                        cellContents[c, nr].Width = ct.Width;
                                    }
                                    else
                                    {
                                        AddItem(ct.Content, c, nr);
                                    }
                                }
                                // Old cells and their items lose their platform objects, so every
                                // item in the rebuilt grid starts with no platform object.
                                if (ct.Content != null)
                                {
                                    // The item lives on in the new grid, so it keeps its Parent.
                                    ct.Content._Platform = null;
                                }
                                ct._Platform = null;
                                ct.Table = null;
                                // The placed grid gets the same treatment, with PlaceItem putting
                                // each item at its new row.
                                ct = placeCopy[c, r];
                                if (ct.HasItem)
                                {
                                    PlaceItem(ct.Content, c, nr);
                                }
                                if (ct.Content != null)
                                {
                                    // The item lives on in the new grid, so it keeps its Parent.
                                    ct.Content._Platform = null;
                                }
                                ct._Platform = null;
                                ct.Table = null;

                            }
                            nr++;
                        }
                    }
                }
            }

            /// <summary>
            /// This ensures that we don't have contained objects with no parent defined
            /// </summary>
            public void SetParent(CustomTable parent)
            {
                // Gives every item in the main grid this parent. Cells without items are skipped,
                // and a spanned item is set once per covered cell.
                for (int c = 0; c < Cols; c++)
                {
                    for (int r = 0; r < Rows; r++)
                    {
                        var ct = cellContents[c, r];
                        if (ct != null && ct.Content != null)
                        {
                            ct.Content.Parent = parent;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Base for interfaces that platform objects expose to items, such as ILabelItem.
        /// </summary>
        public interface IItem
        {
        }
        public interface ILabelItem : IItem
        {
            /// <summary>
            /// Called by LabelItem.BackColor to push a new background colour to the platform
            /// object.
            /// </summary>
            void SetBackColor(Color back);
        }
        #endregion
    }
}
