/*
 * Builds the scrolling detail page for one element: a title bar with audio and video buttons, an
 * optional header card, and a run of collapsible CustomTable sections for facts, uses, history,
 * atomic data, bonds, oxidation and isotopes, supply risk and pressure. UpdateChildrenLayout
 * clears the page and picks a column layout from the grid size and device type. It then draws the
 * top synchronously through RenderTop and hands the remaining sections to a RenderRest worker,
 * which builds them, waits briefly, and appends them through the main thread unless it has been
 * cancelled. The section builders read the layoutMode, width and font sizes that RenderTop sets,
 * so RenderTop must run first. Supply-risk tables keep their collapse state in supplyTableState
 * and Shown, which each new render resets.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObtaRo.DetailView
{

	/// <summary>
	/// Scroll view whose only content is the vertical stack inner, which holds the top bar, the
	/// header and the section tables; Dispose lets the owner drop those children and references
	/// when the view is discarded.
	/// </summary>
	public class DetailViewInner : ScrollViewPlus, IDisposable
    {
        /// <summary>
        /// Element data for the current render, fetched from summary in RenderTop; every section
        /// builder reads its fields directly.
        /// </summary>
        private Elements element;
        private StackLayout inner;
        /// <summary>
        /// Width in pixels that the whole layout is computed from: the full usable width on
        /// tablets, three quarters of it on phones. Every cellWidth result derives from it.
        /// </summary>
        private int width;
        public enum GridSize { Small, Large }
        /// <summary>
        /// Requested grid size; RenderTop combines it with the device type to choose layoutMode.
        /// </summary>
        private GridSize gridSize = GridSize.Small;
        private enum LayoutMode { OneCol, TwoCols, FourCols }
        /// <summary>
        /// Column layout for the current render, set at the start of RenderTop; most builders
        /// branch on it to choose table shapes and row counts.
        /// </summary>
        private LayoutMode layoutMode = LayoutMode.OneCol;
        private const int DVPadding = 8; // needs to match with table.cs DVPadding
        /// <summary>
        /// Text sizes derived in RenderTop; they stay zero until the first render, so no builder
        /// may run before it.
        /// </summary>
        private int fontSize = 0;
        private int subtitleSize = 0;
        private int titleSize = 0;
        /// <summary>
        /// Colours looked up by atomic number in RenderTop: ElementColor paints table frames,
        /// glossary underlines and the tile body, AltElementColor the number cells and the selected
        /// supply button.
        /// </summary>
        private Color ElementColor;
        private Color AltElementColor;
        /// <summary>
        /// PictureViewer opens enlarged images on this layout from the Uses section.
        /// </summary>
        private RelativeLayout FullScreen = null; // top level for overlay items
        /// <summary>
        /// Worker building the lower sections for the current render; each UpdateChildrenLayout
        /// call cancels it and replaces it.
        /// </summary>
        private RenderRest CurrentRenderer;
        private GlossaryData glossary;
        private ElementExplorer parent = null;
        /// <summary>
        /// Set by the first hide event of the supply title table in a render, so that handler knows
        /// whether the default states have already been seeded. UpdateChildrenLayout resets it to
        /// false.
        /// </summary>
        private bool Shown = false;
        /// <summary>
        /// Remembered visibility of every supply table after the title table, in result order; null
        /// until the title table's first hide event, and reset on each render.
        /// </summary>
        private bool[] supplyTableState = null;
        /// <summary>
        /// Source of element data, kept across renders so UpdateChildrenLayout can redraw the same
        /// element with only a new grid size.
        /// </summary>
        private ElementSummary summary;

        /// <summary>
        /// Declared for owners to subscribe to.
        /// </summary>
        public event Action Close;

        /// <summary>
        /// Replaces the explorer whose ShowAudio and ShowVideo the top-bar buttons call; the
        /// handlers read the field at click time, so the change applies to buttons already built.
        /// </summary>
        public void SetParent(ElementExplorer parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Builds only the empty stack and its wiring; nothing is drawn until UpdateChildrenLayout
        /// supplies a summary.
        /// </summary>
        public DetailViewInner(RelativeLayout fullScreen, ElementExplorer parent) : base()
        {
            BackgroundColor = AppGeneral.ButtonBackgroundGrey;

            // Starts at the top and fills the width; every section added later becomes a child of
            // this stack.
            inner = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            VerticalOptions = LayoutOptions.StartAndExpand;
            Content = inner;

            FullScreen = fullScreen;
            // Shared glossary store that AddGlossary queries by key.
            glossary = GlossaryData.Instance;
            this.parent = parent;
            // Any Move of the scroll view closes open glossary pop-ups, so they do not stay over
            // content that has moved.
            Move += () =>
            {
                HideAllGlossarys();
            };

        }

        public void Dispose()
        {
            // remove everything we've created to be nice to the garbage collector
            inner.Children.Clear();
            // After this, inner is no longer the displayed content, and the overlay and explorer
            // links back to the owners are gone.
            Content = null;
            FullScreen = null;
            parent = null;
        }

        /// <summary>
        /// Hides the glossary of every CustomTable child except the one whose renderer equals
        /// ignore; AddGlossary passes the tapped table's renderer here, so that table's own pop-up
        /// is left alone. Children that are not tables, and tables with no platform renderer yet,
        /// are skipped.
        /// </summary>
        private void HideAllGlossarys(CustomTable.IRenderer ignore = null)
        {
            try
            {
                // hide all glossarys
                foreach (View v in inner.Children)
                {
                    if (v is CustomTable)
                    {
                        CustomTable.IRenderer renderer = ((CustomTable)v).PlatformRenderer;
                        if (renderer != null)
                        {
                            if (ignore == null || ignore != renderer)
                            {
                                renderer.HideGlossary();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // ignore error - if platform renderers are disposed we can get an exception
        }

        /// <summary>
        /// Base font size for each layout: one column 20, two columns 14 on a phone and 24
        /// elsewhere, four columns 14. The default label shares the four-column value.
        /// </summary>
        private int LayoutFontSize()
        {
            switch (layoutMode)
            {
                case LayoutMode.OneCol: return 20;
                case LayoutMode.TwoCols:
                    return AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 14 : 24;
                default:
                case LayoutMode.FourCols: return 14;
            }
        }

        /// <summary>
        /// Looks up the glossary key. When an entry exists, the label gets a dashed underline in
        /// the element colour, limited to underlineWords when given, and its pop-up HTML is bold
        /// title, dismiss tip, then body. The click handler is attached even with no entry, so
        /// tapping any such label still closes the other tables' glossaries.
        /// </summary>
        private void AddGlossary(CustomTable.LabelItem item, string glossary, string underlineWords = null)
        {
            GlossaryData.GlossaryEntry entry = this.glossary.Get(glossary);
            if (entry != null)
            {
                item.Underline = ElementColor;
                item.UnderlineDashed = true;
                if (underlineWords != null)
                    item.UnderlineItem = underlineWords;
                item.GlossaryInfo = "<b>" + entry.Title + "</b>   " + GC_XamarinLib.i18n.Translate("tips.glossary_dismiss") + "<br><br>" + entry.Body + "<br><br>";
            }
            item.Click += (clickedItem) => HideAllGlossarys(clickedItem.Parent.PlatformRenderer);
        }

        /// <summary>
        /// Redraws at the small grid size with a new summary.
        /// </summary>
        public void UpdateChildrenLayout(ElementSummary elementSummary)
        {
            UpdateChildrenLayout(GridSize.Small, elementSummary);
        }

        /// <summary>
        /// Sets the layout state that every builder depends on, then adds the title bar and, unless
        /// the Main setting is Off, the header card. A large grid on a phone gives one column; a
        /// large grid elsewhere, or a small grid on a phone, gives two; a small grid on a tablet
        /// gives four.
        /// </summary>
        private void RenderTop()
        {
            if (gridSize == GridSize.Large && AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
                layoutMode = LayoutMode.OneCol;
            else if (gridSize == GridSize.Large || AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
                layoutMode = LayoutMode.TwoCols;
            else
                layoutMode = LayoutMode.FourCols;

            fontSize = LayoutFontSize();
            // Heading sizes scale the base font: 1.2x and 1.8x on a phone, 1.8x and 2.8x
            // elsewhere. For a four-column tablet layout, font 14 gives subtitle (int)25.2 = 25
            // and title (int)39.2 = 39.
            subtitleSize = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? (int)((double)fontSize * 1.2) : (int)((double)fontSize * 1.8);
            titleSize = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? (int)((double)fontSize * 1.8) : (int)((double)fontSize * 2.8);
            // Fetch runs on every render; if no summary has ever been passed to
            // UpdateChildrenLayout, this throws and the caller's catch logs it.
            element = summary.Fetch();
            ElementColor = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(element.atomic_number);
            AltElementColor = ElementWidget.ElementWidgetColours.getNormalElementNumberBackgroundColour(element.atomic_number);

            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                // Phones lay out in three quarters of the usable width, so 400 becomes 300.
                width = (int)(AppGeneral.Instance.UsableWidth * 0.75);
            }
            else
            {
                width = AppGeneral.Instance.UsableWidth;
            }

            LabelPlus title = new LabelPlus
            {
                Text = element.name,
                FontFamily = "MuseoSans-500",
                WidthRequest = width - (DVPadding * 2), // needed too wide with text heavy langs
                FontSize = titleSize,
                TextColor = Color.White
            };

            // Absolute layout, so the buttons can be pinned against the right edge on the same
            // band as the title.
            RelativeLayout topBar = new RelativeLayout
            {
                WidthRequest = width
            };
            // The title sits one padding in from the top-left corner; its width constraint is the
            // full width, while WidthRequest keeps the text inside the padding.
            topBar.Children.Add(title, Constraint.Constant(DVPadding), Constraint.Constant(DVPadding), Constraint.Constant(width));

            // Buttons are as tall as the title font, so they line up with it.
            int buttonSize = titleSize;
            SelectorButton podcastButton = new SelectorButton("podcast", buttonSize, null, true);
            podcastButton.A11y = GC_XamarinLib.i18n.Translate("buttons.audio");
            // The button is pinned to the right edge with a gap of one button plus padding. The
            // next button is positioned to its left from this one, so podcastButton must be added
            // first.
            topBar.Children.Add(podcastButton, GC_XamarinLib.RelativeConstraint.layout_align_parent_right(buttonSize + DVPadding), Constraint.Constant(DVPadding), Constraint.Constant(buttonSize), Constraint.Constant(buttonSize));
            podcastButton.BackgroundColor = Color.Transparent;
            // Podcast and video taps log a page view, flag analytics as coming from the detail
            // view, then ask the parent explorer to open the player.
            podcastButton.Clicked += (sender, e) =>
            {
                AnalyticsHelper.Instance.TrackItem("Podcast", AnalyticsHelper.AnalyticsType.ViewPage, true);
                AnalyticsHelper.Instance.IsDetailsView(true);
                parent.ShowAudio();
            };
            // Only the podcast button depends on audio_url; the play button is always shown.
            if (element.audio_url == null)
                podcastButton.IsVisible = false;

            SelectorButton playButton = new SelectorButton("play", buttonSize, null, true);
            playButton.A11y = GC_XamarinLib.i18n.Translate("buttons.play");
            // Placed one button width plus padding to the left of the podcast button.
            topBar.Children.Add(playButton, GC_XamarinLib.RelativeConstraint.layout_toLeftOf(podcastButton, (buttonSize + DVPadding)), Constraint.Constant(DVPadding), Constraint.Constant(buttonSize), Constraint.Constant(buttonSize));
            playButton.BackgroundColor = Color.Transparent;
            playButton.Clicked += (sender, e) =>
            {
                AnalyticsHelper.Instance.TrackItem("Video", AnalyticsHelper.AnalyticsType.ViewPage, true);
                AnalyticsHelper.Instance.IsDetailsView(true);
                parent.ShowVideo();
            };

            inner.Children.Add(topBar);
            // The header card is skipped entirely when the Main setting is Off.
            if (UserSettings.Instance.Main != UserMode.Off)
                inner.Children.Add(Header());
        }

        /// <summary>
        /// Performs a full redraw. It resets the supply-table state, cancels any renderer still
        /// working on the previous render, clears the stack, draws the top synchronously and starts
        /// a new RenderRest. A null elementSummary reuses the previous one, which is how a
        /// grid-size change redraws the same element. Exceptions are logged and leave whatever was
        /// drawn so far.
        /// </summary>
        public void UpdateChildrenLayout(GridSize size, ElementSummary elementSummary = null)
        {
            try
            {
                // Shown and supplyTableState belong to one render's supply tables, so they restart
                // before any new tables are built.
                Shown = false;
                supplyTableState = null;
                // Cancelling before the clear stops the old worker from appending its tables to
                // the new page.
                if (CurrentRenderer != null) // cancel an existing running renderer
                {
                    CurrentRenderer.Cancel();
                    CurrentRenderer = null;
                }
                inner.Children.Clear();
                if (elementSummary != null)
                    summary = elementSummary;
                gridSize = size;

                RenderTop();

                // Each render gets its own worker, so Cancel on an old one never affects the new
                // one.
                CurrentRenderer = new RenderRest(this);
                CurrentRenderer.DoWork();
            }
            catch (Exception)
            {
                AppGeneral.ConsoleOutS("Exception during UpdateChildrenLayout");
            }
        }

        /// <summary>
        /// Builds the lower sections for one render. Builders run in a fixed order, and each is
        /// skipped once IsCancelled is set or its user setting is Off. The finished tables are then
        /// appended to the parent one by one, under a lock shared with Cancel.
        /// </summary>
        private class RenderRest
        {
            /// <summary>
            /// Tables built so far; none reach the page until every section has been built.
            /// </summary>
            private List<CustomTable> tables = new List<CustomTable>();
            private DetailViewInner Parent;
            private bool IsCancelled = false;
            /// <summary>
            /// Delay in milliseconds before building and again before appending: 50 on Android, 0
            /// elsewhere. A zero delay completes at once, so elsewhere the building runs straight
            /// through inside DoWork's caller.
            /// </summary>
            private int awaitAmount = Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android ? 50 : 0;

            public RenderRest(DetailViewInner parent)
            {
                Parent = parent;
            }

            /// <summary>
            /// Sets the flag under the same lock as the append loop, so once Cancel returns, this
            /// worker appends no further table.
            /// </summary>
            public void Cancel()
            {
                lock (this)
                {
                    IsCancelled = true;
                }
            }

            /// <summary>
            /// Declared async void, so exceptions are caught inside and logged. ViewComplete is
            /// raised once per run: either when cancellation is seen in the append loop, or after
            /// the try block finishes or fails.
            /// </summary>
            public async void DoWork()
            {
                try
                {
                    // First yield, letting the caller finish before the heavy table building
                    // starts.
                    await Task.Delay(awaitAmount);

                    // Each section checks IsCancelled before building, so a cancelled worker stops
                    // creating tables at the next section boundary.
                    if (!IsCancelled && UserSettings.Instance.FactBox != UserMode.Off)
                    {
                        CustomTable factBox = Parent.FactBox();
                        tables.Add(factBox);
                    }

                    if (!IsCancelled && UserSettings.Instance.Uses != UserMode.Off)
                    {
                        CustomTable uses = Parent.Uses();
                        tables.Add(uses);
                    }

                    // History, AtomicData, BondEnthalpies, Oxidation and Pressure can return null
                    // when the element has nothing to show, so their results are checked; FactBox
                    // and Uses always return a table.
                    if (!IsCancelled && UserSettings.Instance.History != UserMode.Off)
                    {
                        CustomTable history = Parent.History();
                        if (history != null)
                            tables.Add(history);
                    }

                    if (!IsCancelled && UserSettings.Instance.AtomicData != UserMode.Off)
                    {
                        CustomTable atomicData = Parent.AtomicData();
                        if (atomicData != null)
                        {
                            tables.Add(atomicData);
                            // The ionisation table follows its atomic-data table and flips its own
                            // visibility each time the atomic-data table raises ShownEvent, so the
                            // two open and close together.
                            CustomTable ion = Parent.Ionisation();
                            if (ion != null)
                            {
                                atomicData.ShownEvent += (obj) => {
                                    ion.PlatformRenderer.ToggleShown();
                                };
                                tables.Add(ion);
                            }
                        }
                    }

                    if (!IsCancelled && UserSettings.Instance.Bonds != UserMode.Off)
                    {
                        CustomTable bondData = Parent.BondEnthalpies();
                        if (bondData != null)
                            tables.Add(bondData);
                    }

                    if (!IsCancelled && UserSettings.Instance.Oxidation != UserMode.Off)
                    {
                        CustomTable oxidation = Parent.Oxidation();
                        if (oxidation != null)
                            tables.Add(oxidation);
                    }

                    if (!IsCancelled && UserSettings.Instance.Supply != UserMode.Off)
                    {
                        // SupplyRisk gives either an empty list, or the title table, an optional
                        // country-button table and one table per supply entry, all in display
                        // order.
                        tables.AddRange(Parent.SupplyRisk());
                    }

                    if (!IsCancelled && UserSettings.Instance.Pressure != UserMode.Off)
                    {
                        CustomTable pressureData = Parent.Pressure();
                        if (pressureData != null)
                        {
                            tables.Add(pressureData);
                            // The vapour-pressure table is built only when the element has vapour
                            // data; like the ionisation table, it toggles whenever the pressure
                            // table raises ShownEvent.
                            if (Parent.element.HasVapourPres())
                            {
                                CustomTable vp = Parent.VapourPressure();
                                pressureData.ShownEvent += (obj) => {
                                    vp.PlatformRenderer.ToggleShown();
                                };
                                tables.Add(vp);
                            }
                        }
                    }
                    // Second yield before appending; cancellation during this wait is caught by
                    // the check inside the loop.
                    await Task.Delay(awaitAmount);
                // might have been cancelled while waiting - inside try because task might have been cancelled
                foreach (CustomTable t in tables)
                    {
                        // The lock pairs with Cancel, so the flag check and the queued append
                        // happen as one step.
                        lock (this)
                        {
                            if (!IsCancelled)
                            {
                                Parent.addToInner(t);
                            }
                            else
                            {
                                // Raised here because the return skips the call at the end of the
                                // method.
                                Parent.OnViewComplete();
                                return; // leave the loop
                            }
                        }
                    }
                }
                catch (Exception) // catch in case this has been cancelled
                {
                    AppGeneral.ConsoleOutS("Exception during RenderRest.DoWork");
                }
                // Reached after every table is queued, or after a logged exception.
                Parent.OnViewComplete();
            }
        }

        /// <summary>
        /// Raised on the main thread when a renderer finishes or stops early.
        /// </summary>
        public event Action ViewComplete;

        /// <summary>
        /// Clears the stack, swallowing any exception.
        /// </summary>
        private void clearInner() // for usage outside of the UI thread
        {
            try
            {
                inner.Children.Clear();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Posts the add to the main thread, because RenderRest may call this from elsewhere; a
        /// failure is logged instead of thrown.
        /// </summary>
        private void addToInner(View v) // for usage outside the UI thread only
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    inner.Children.Add(v);
                }
                catch (Exception)
                { AppGeneral.ConsoleOutS("Exception in addToInner"); }
            });
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it raises ViewComplete from the main
        /// thread.
        /// </summary>
        private void OnViewComplete()
        {
            if (ViewComplete != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ViewComplete();
                });
            }
        }


        #region layout
        /// <summary>
        /// Returns a percentage of the width left after one DVPadding per column. With width 800,
        /// cellWidth(25, 4) = (800 - 32) * 25 / 100 = 192; with width 300, cellWidth(45, 2) = (300
        /// - 16) * 0.45 = 127.8, truncated to 127.
        /// </summary>
        private int cellWidth(double percent, int columnCount)
        {
            int padding = columnCount * DVPadding;
            return (int)((double)(width - padding) * percent / 100);
        }

        /// <summary>
        /// Standard cell width for the layout: one column takes 90 percent with no padding
        /// deducted, two columns a third after two paddings, four columns a quarter after four
        /// paddings. At width 800 these give 720, 261 and 192; a phone at width 300 in two columns
        /// gets (300 - 16) / 3 = 94.
        /// </summary>
        private int cellWidth()
        {
            int rtn = 0;
            switch (layoutMode)
            {
                case LayoutMode.OneCol: rtn = cellWidth(90, 0); break;
                case LayoutMode.TwoCols: rtn = cellWidth(100.0 / 3, 2); break;
                default: rtn = cellWidth(25, 4); break;
            }
            return rtn;
        }

        /// <summary>
        /// Side of the square element tile: the standard cell width, except in one column, where it
        /// is 40 percent of the width, so 300 gives 120.
        /// </summary>
        private int elementWidth()
        {
            int cWidth = cellWidth();
            if (layoutMode == LayoutMode.OneCol)
                cWidth = cellWidth(40, 0);
            return cWidth;
        }

        #endregion

        /// <summary>
        /// Draws the periodic-table tile as a CustomTable: a two-column grid whose sizes are
        /// multiples of one eighteenth of elementWidth. Filler blocks in the element colours
        /// surround the symbol, the name, the atomic number and the relative atomic mass.
        /// </summary>
        private CustomTable elementWidget()
        {
            // With elementWidth 192, shortLength is 10 and longLength 20. That gives columns of 60
            // and 120 and rows of 10, 70, 30, 10, 20, 20, 20, both summing to 180 = 18 x
            // shortLength. Integer division can leave the tile a few pixels under elementWidth.
            int shortLength = elementWidth() / 18;
            int longLength = shortLength * 2;
            CustomTable.TableContents widget = new CustomTable.TableContents(new int[2] { (longLength * 3), (longLength * 6) },
                                                   new int[7] { shortLength, shortLength * 7, shortLength * 3, shortLength, longLength, longLength, longLength });
            widget.Padding = 0; // removes the grey line around the table
            // Row 0 is a solid strip in the element colour across both columns.
            widget.AddItem(new CustomTable.BlockItem { Background = ElementColor }, 0, 0, 2);

            // element symbol
            widget.AddItem(new CustomTable.LabelItem { Text = element.symbol, Bold = true, HCentre = true, Height = shortLength * 6, Width = longLength * 9, LabelColor = Color.Black, BackColor = ElementColor, Size = longLength * 3 }, 0, 1, 2);

            // element name
            widget.AddItem(new CustomTable.LabelItem { Text = element.name, HCentre = true, Height = shortLength * 3, Width = longLength * 9, LabelColor = Color.Black, BackColor = ElementColor, Size = longLength }, 0, 2, 2);
            widget.AddItem(new CustomTable.BlockItem { Background = ElementColor }, 0, 3, 2);

            // number and atomic mass
            widget.AddItem(new CustomTable.BlockItem { Background = AltElementColor }, 0, 4);
            widget.AddItem(new CustomTable.BlockItem { Background = ElementColor }, 1, 4);
            widget.AddItem(new CustomTable.LabelItem { Text = element.atomic_number.ToString(), HCentre = true, Height = longLength, Width = longLength * 3, LabelColor = Color.White, BackColor = AltElementColor, Size = longLength }, 0, 5);
            widget.AddItem(new CustomTable.LabelItem { Text = element.rel_atomic_mass_pres, HCentre = true, Height = longLength, Width = longLength * 6, LabelColor = Color.Black, BackColor = ElementColor, Size = longLength }, 1, 5);
            widget.AddItem(new CustomTable.BlockItem { Background = AltElementColor }, 0, 6);
            widget.AddItem(new CustomTable.BlockItem { Background = ElementColor }, 1, 6);
            // No title and not collapsible; TopPad 0 lets the tile sit flush inside the header.
            return new CustomTable(null, false, ElementColor, widget, 20) { TopPad = 0 };
        }

        /// <summary>
        /// Builds the header card: the element tile beside the details, or above them in one
        /// column, with discovery, name origin, classification and allotropes. Entries with no data
        /// have their text blanked, and removeEmptyRows runs last.
        /// </summary>
        private CustomTable Header()
        {
            CustomTable wdgt = elementWidget();

			CustomTable.TableContents header = null;

            int cWidth = cellWidth();
            int eWidth = elementWidth();
            // The first table row is sized from the title font, and the detail rows from 1.5 times
            // the base font.
            int TinyLabelSize = (int)(titleSize * 1.2);
            int HeadingLabelSize = (int)(fontSize * 1.5);

            CustomTable.XFItem elWidget = new CustomTable.XFItem { XFControl = wdgt, Height = eWidth, Width = eWidth };
            CustomTable.LabelItem discoveryLabel = DataLabel(GC_XamarinLib.i18n.Translate("detail.discovery") + ":");
            CustomTable.LabelItem discoveryData = Data("");
            // Without discovery info, both the label and the data are emptied, so that entry
            // carries no text.
            if (!string.IsNullOrWhiteSpace(element.DiscoveryInfo))
                discoveryData.Text = element.DiscoveryInfo;
            else
            {
                discoveryLabel.Text = "";
                discoveryData.Text = "";
            }
            CustomTable.LabelItem originLabel = DataLabel(GC_XamarinLib.i18n.Translate("detail.origin") + ":");
            CustomTable.LabelItem originData = Data("");
            // Without a name origin only the label needs clearing, because the data was created
            // empty.
            if (!string.IsNullOrWhiteSpace(element.name_origin))
                originData.Text = element.name_origin;
            else
                originLabel.Text = "";
            // The allotropes label starts empty and only gets its text, the element name plus the
            // translated word, when allotropes exist; the glossary underline covers the translated
            // word passed here.
            CustomTable.LabelItem alloLabel = DataLabel("", "allotropes", GC_XamarinLib.i18n.Translate("detail.gloss_allotropes"));
            CustomTable.LabelItem alloData = Data("");
            if (!string.IsNullOrWhiteSpace(element.allotropes))
            {
                alloLabel.Text = element.name + " " + GC_XamarinLib.i18n.Translate("detail.allotropes") + ":";
                alloData.Text = element.allotropes;
            }
            // Capitalises the first letter of property; the value Unknown then empties both the
            // classification label and the data.
            char[] a = element.property.ToCharArray();
            a[0] = Char.ToUpper(a[0]);
            string propertyCased = new string(a);
            CustomTable.LabelItem propertylabel = Data(propertyCased == "Unknown" ? "" : GC_XamarinLib.i18n.Translate("detail.classification") + ":");
            CustomTable.LabelItem propertyData = Data(propertyCased == "Unknown" ? "" : propertyCased);
            List<CustomTable.AddHelper> AddList = new List<CustomTable.AddHelper>();
            // Span for the allotropes entries: 1 normally, 2 in four columns, so they run across
            // both detail columns.
            int lastRowExtras = 1;
            // Four columns pair each label with its data on one row; the other layouts add label
            // and data as separate entries, so they stack.
            if (layoutMode == LayoutMode.FourCols)
            {
                lastRowExtras = 2;
                AddList.Add(new CustomTable.AddHelper { label = discoveryLabel, item = discoveryData });
                AddList.Add(new CustomTable.AddHelper { label = originLabel, item = originData });
                // A blank spacer entry spanning two cells follows origin in the four-column grid.
                AddList.Add(new CustomTable.AddHelper { label = Data(" "), labelSpan = 2 });
            }
            else
            {
                AddList.Add(new CustomTable.AddHelper { label = discoveryLabel });
                AddList.Add(new CustomTable.AddHelper { label = discoveryData });
                AddList.Add(new CustomTable.AddHelper { label = originLabel });
                AddList.Add(new CustomTable.AddHelper { label = originData });
            }
            if (layoutMode == LayoutMode.FourCols)
            {
                AddList.Add(new CustomTable.AddHelper { label = propertylabel, item = propertyData });
            }
            else
            {
                AddList.Add(new CustomTable.AddHelper { label = propertylabel });
                AddList.Add(new CustomTable.AddHelper { label = propertyData });
            }
            // Allotropes are shown only above the Intermediate level.
            AddList.Add(new CustomTable.AddHelper { item = alloLabel, itemSpan = lastRowExtras, shown = UserSettings.Instance.Main > UserMode.Intermediate });
            AddList.Add(new CustomTable.AddHelper { item = alloData, itemSpan = lastRowExtras, shown = UserSettings.Instance.Main > UserMode.Intermediate });
            // The trailing spacer is added as shown only when there is allotrope text.
            if (layoutMode == LayoutMode.FourCols)
                AddList.Add(new CustomTable.AddHelper { label = Data(" "), labelSpan = 2, shown = !alloData.Empty });

            if (layoutMode == LayoutMode.FourCols)
            {
                // Three columns: the tile, then two detail columns with the last 1.75 times wider;
                // eight rows.
                header = new CustomTable.TableContents(new int[3] { cWidth, cWidth, (int)(cWidth * 1.75) },
                                                     new int[8] { TinyLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize })
                {
                    Padding = DVPadding,
                };
                // The tile goes at column 0, row 1; the detail entries are then added from column
                // 1, row 1.
                header.PlaceItem(elWidget, 0, 1);
                header.AddItem(new CustomTable.BlockItem { Width = cWidth, Height = 1 }, 0, 1); // pad out for position
                header.AddItem(new CustomTable.BlockItem { Width = cWidth, Height = 1 }, 0, 2); // pad out for position
                header.AddItems(1, 1, AddList.ToArray(), 1);
            }
            else if (layoutMode == LayoutMode.TwoCols)
            {
                header = new CustomTable.TableContents(new int[2] { cWidth, (int)(cWidth * 1.75) },
                                                     new int[9] { TinyLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize })
                {
                    Padding = DVPadding,
                };
                header.PlaceItem(elWidget, 0, 1);
                header.AddItem(new CustomTable.BlockItem { Width = cWidth, Height = 1 }, 0, 1); // pad out for position
                header.AddItem(new CustomTable.BlockItem { Width = cWidth, Height = 1 }, 0, 2); // pad out for position
                header.AddItems(1, 1, AddList.ToArray(), 1);
            }
            else    // 1 col version
            {
                // One column: the tile gets its own row sized to eWidth, and the details continue
                // from row 2.
                header = new CustomTable.TableContents(new int[1] { cWidth },
                                                    new int[10] { TinyLabelSize, eWidth, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize, HeadingLabelSize })
                {
                    Padding = DVPadding,
                };
                header.AddItem(elWidget, 0, 1);
                header.AddItems(0, 2, AddList.ToArray(), 1);
            }

            header.removeEmptyRows();
            return new CustomTable(null, false, ElementColor, header, 20) { TopPad = 0 };
        }

        /// <summary>
        /// Builds the key-facts table. Rows cover group, period, block, atomic number, state,
        /// melting and boiling points, density, isotopes, relative atomic mass, electron
        /// configuration, CAS number and ChemSpider id, filtered by the FactBox level. With an
        /// electron-shell image, the configuration moves next to the image instead of being a row.
        /// </summary>
        private CustomTable FactBox()
        {
            CustomTable.TableContents factBox = null;

            UserMode mode = UserSettings.Instance.FactBox;
            // The electron image needs both a URL and a level above Intermediate.
            bool showElectron = !String.IsNullOrEmpty(element.image_electron_url) && mode > UserMode.Intermediate;

            // Default grid, used by four columns with the image: two equal columns and a
            // double-width third column for the image, with 14 rows.
            int cWidth = cellWidth(25, 4);
            int[] rWidths = new int[3] { cWidth, cWidth, cWidth * 2 };
            int[] rHeights = new int[14];
            if (layoutMode == LayoutMode.FourCols && showElectron == false)
            {
                // Four columns without the image use four equal columns of three tenths each: at
                // width 800, cellWidth(10, 9) = (800 - 72) * 0.1 = 72, so each column is 216.
                int colWidth = cellWidth(10, 9);
                rWidths = new int[4] { colWidth * 3, colWidth * 3, colWidth * 3, colWidth * 3 };
                rHeights = new int[7];
            }
            else if (layoutMode == LayoutMode.TwoCols)
            {
                rWidths = new int[2] { cWidth * 2, cWidth * 2 };
                // Two columns keep one extra row when the image and its label follow the facts.
                rHeights = new int[showElectron ? 14 : 13];
            }
            else if (layoutMode == LayoutMode.OneCol)
            {
                // One column: a single column four cell widths wide, with label and data stacked,
                // hence 26 rows.
                rWidths = new int[1] { cWidth * 4 };
                rHeights = new int[showElectron ? 26 : 26];
            }
            // Every row starts at 1.5 times the base font, for example (int)21.0 = 21 for font 14.
            InitArray(rHeights, (int)(fontSize * 1.5));
            factBox = new CustomTable.TableContents(rWidths, rHeights);

            // Labels:
            CustomTable.LabelItem groupLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.group"), "group");
            CustomTable.LabelItem periodLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.period"), "period");
            CustomTable.LabelItem blockLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.block"), "block");
            CustomTable.LabelItem numberLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.number"), "atomic_number");
            // The state label names room temperature, converted to the user's unit and rounded
            // with F0.
            CustomTable.LabelItem stateLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.state") + " " + UserSettings.Instance.KelvinToCurrentMode(UserSettings.Instance.RoomTemp).ToString("F0") +
                                                   UserSettings.Instance.TempSymbol);
            CustomTable.LabelItem meltingLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.melt") + " (" + UserSettings.Instance.TempSymbol.Trim() + ")", "melting_point", GC_XamarinLib.i18n.Translate("factbox.melt"));
            CustomTable.LabelItem boilingLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.boil") + " (" + UserSettings.Instance.TempSymbol.Trim() + ")", "boiling_point", GC_XamarinLib.i18n.Translate("factbox.boil"));
            CustomTable.LabelItem densityLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.density") + " (" + GC_XamarinLib.i18n.Translate("general.gcm") + ")", "density", GC_XamarinLib.i18n.Translate("factbox.density"));
            CustomTable.LabelItem isotopesLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.isotopes"), "isotopes");
            CustomTable.LabelItem ramLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.ram"), "ram");
            CustomTable.LabelItem casLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.cas"), "cas");
            CustomTable.LabelItem chemspiderLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.chem"));
            // This label includes the configuration text itself; it is used only beside the
            // electron image.
            CustomTable.LabelItem eConfigTopLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.electron") + " " + element.electron_config, "electron_config", GC_XamarinLib.i18n.Translate("factbox.electron"));
            CustomTable.LabelItem eConfigLabel = DataLabel(GC_XamarinLib.i18n.Translate("factbox.electron"), "electron_config");
            // Data:
            CustomTable.LabelItem groupData = Data(element.Group);
            CustomTable.LabelItem periodData = Data(element.period);
            CustomTable.LabelItem blockData = Data(element.block);
            CustomTable.LabelItem numberData = Data(element.atomic_number.ToString());
            CustomTable.LabelItem stateData = Data(element.room_state);
            CustomTable.LabelItem meltingData = Data(summary.Melting(UserSettings.Instance.TempMode, "", false));
            CustomTable.LabelItem boilingData = Data(summary.Boiling(UserSettings.Instance.TempMode, "", false));
            CustomTable.LabelItem isotopesData = Data(Elements.KeyIsotopesAsString(element.isotopes));
            CustomTable.LabelItem ramData = Data(element.rel_atomic_mass_pres);
            CustomTable.LabelItem casData = Data(element.cas_number);
            // The arrow suffix marks the id as a link only while the network is available.
            CustomTable.LabelItem chemspiderItemData = Data(element.chemspider_id.ToString() + (AppGeneral.Instance.NetworkStatus ? " ⤴" : ""));
            CustomTable.LabelItem eConfigData = Data(element.electron_config);
            // An id of zero means none, so both cells are emptied.
            if (element.chemspider_id == 0.0)
            {
                chemspiderLabel.Text = "";
                chemspiderItemData.Text = "";
            }
            else if (AppGeneral.Instance.NetworkStatus)
            {
                chemspiderItemData.UnderlineItem = element.chemspider_id.ToString();
                chemspiderItemData.Underline = Color.White;
                chemspiderItemData.UnderlineDashed = false;
                // Network status is checked again at tap time, because it may have changed since
                // the table was built.
                chemspiderItemData.Click += (Ignore) =>
                {
                    if (AppGeneral.Instance.NetworkStatus)
                        Device.OpenUri(new Uri(element.chemspider_link));
                };
            }

            List<Elements.Density> densities = element.GetDensities();
            string densityString = "";
            // Each density entry becomes name, density and temperature with K, skipping empty
            // parts, and entries are joined with <br>. Name white, density 1.82 and temp 293 give
            // white 1.82 293K.
            foreach (Elements.Density d in densities)
            {
                string addition = (string.IsNullOrEmpty(d.name) ? "" : d.name + " ") + (string.IsNullOrEmpty(d.density) ? "" : d.density + " ") + (string.IsNullOrEmpty(d.temp_k) ? "" : d.temp_k + "K");
                densityString += (string.IsNullOrEmpty(densityString) ? "" : "<br>") + addition;
            }
            CustomTable.LabelItem densityData = Data(densityString);
            // Empty melting, boiling or density values blank their labels too.
            if (meltingData.Empty)
                meltingLabel.Text = "";
            if (boilingData.Empty)
                boilingLabel.Text = "";
            if (densityData.Empty)
                densityLabel.Text = "";
            List<CustomTable.AddHelper> AddList = new List<CustomTable.AddHelper>();
            // Group, period, block, number and relative atomic mass are hidden when the level is
            // Off; isotopes, CAS and ChemSpider need a level above Intermediate.
            AddList.Add(new CustomTable.AddHelper { label = groupLabel, item = groupData, shown = mode > UserMode.Off });
            AddList.Add(new CustomTable.AddHelper { label = periodLabel, item = periodData, shown = mode > UserMode.Off });
            AddList.Add(new CustomTable.AddHelper { label = blockLabel, item = blockData, shown = mode > UserMode.Off });
            AddList.Add(new CustomTable.AddHelper { label = numberLabel, item = numberData, shown = mode > UserMode.Off });
            AddList.Add(new CustomTable.AddHelper { label = stateLabel, item = stateData });
            AddList.Add(new CustomTable.AddHelper { label = meltingLabel, item = meltingData });
            AddList.Add(new CustomTable.AddHelper { label = boilingLabel, item = boilingData });
            AddList.Add(new CustomTable.AddHelper { label = densityLabel, item = densityData });
            AddList.Add(new CustomTable.AddHelper { label = isotopesLabel, item = isotopesData, shown = mode > UserMode.Intermediate });
            AddList.Add(new CustomTable.AddHelper { label = ramLabel, item = ramData, shown = mode > UserMode.Off });
            // The configuration row appears only when the configuration is not already shown
            // beside the image.
            if (showElectron == false && mode > UserMode.Intermediate)
                AddList.Add(new CustomTable.AddHelper { label = eConfigLabel, item = eConfigData });
            AddList.Add(new CustomTable.AddHelper { label = casLabel, item = casData, shown = mode > UserMode.Intermediate });
            AddList.Add(new CustomTable.AddHelper { label = chemspiderLabel, item = chemspiderItemData, shown = mode > UserMode.Intermediate });

            if (layoutMode == LayoutMode.OneCol)  // single column we need to add labels as we're mixing textual information
            {
                List<CustomTable.AddHelper> SingleColAddList = new List<CustomTable.AddHelper>();
                // Each pair becomes two single entries, label then data, both carrying the pair's
                // shown flag.
                foreach (CustomTable.AddHelper ah in AddList)
                {
                    SingleColAddList.Add(new CustomTable.AddHelper { label = ah.label, shown = ah.shown });
                    SingleColAddList.Add(new CustomTable.AddHelper { label = ah.item, shown = ah.shown });
                }
                AddList = SingleColAddList;
            }

            // AddItems returns the row after the facts; the image block in one and two columns
            // continues from there.
            int rowsUsed = 0;

            if (layoutMode == LayoutMode.FourCols)
            {
                // In four columns the last argument is 2 when all four columns hold facts, and 1
                // when column 2 is kept for the image.
                rowsUsed = factBox.AddItems(0, 0, AddList.ToArray(), showElectron ? 1 : 2);
            }
            else
            {
                rowsUsed = factBox.AddItems(0, 0, AddList.ToArray(), 1);
            }

            if (showElectron)
            {
                CustomTable.ImgItem electronImg = new CustomTable.ImgItem { Width = (int)(cWidth * 1.5), Height = (int)(cWidth * 1.5), Source = AppGeneral.LocalThumbImageFromURL(element.image_electron_url, AppGeneral.ThumbImageSize.Medium) };

                if (layoutMode == LayoutMode.FourCols)
                {
                    // Four columns: the configuration label heads the third column, and the image
                    // sits below it.
                    factBox.AddItem(eConfigTopLabel, 2, 0);
                    factBox.PlaceItem(electronImg, 2, 1);
                }
                else
                {
                    // Other layouts put the label and then the image on the next rows, spanning
                    // both columns in two-column mode.
                    factBox.AddItem(eConfigTopLabel, 0, rowsUsed++, layoutMode == LayoutMode.TwoCols ? 2 : 1);
                    factBox.AddItem(electronImg, 0, rowsUsed, layoutMode == LayoutMode.TwoCols ? 2 : 1);
                }
            }

            factBox.Padding = DVPadding;
            factBox.removeEmptyRows();
            // Collapsible panel headed by the translated fact-box title at subtitle size.
            return new CustomTable(GC_XamarinLib.i18n.Translate("panel.fact_box"), true, ElementColor, factBox, subtitleSize);
        }

        /// <summary>
        /// Text wrapped in a single div is returned unchanged; anything else gets a trailing
        /// &lt;br&gt;, plus a second one on Android. Used in alloys. becomes Used in
        /// alloys.&lt;br&gt; elsewhere and Used in alloys.&lt;br&gt;&lt;br&gt; on Android.
        /// </summary>
        private string UsesEnding(string text)
        {
            if (text.StartsWith("<div>", StringComparison.CurrentCultureIgnoreCase) && text.EndsWith("</div>", StringComparison.CurrentCultureIgnoreCase))
                return text;
            else
                return text + "<br>" + (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android ? "<br>" : "");
        }

        /// <summary>
        /// Builds the collapsed uses panel. It pairs appearance, uses, biological role and
        /// abundance text with the state and usage images, plus the image explanation with its
        /// picture. Missing images and missing texts become empty labels, so those cells hold no
        /// content.
        /// </summary>
        private CustomTable Uses()
        {
            CustomTable.TableContents usesData = null;
            if (layoutMode != LayoutMode.OneCol)
            {
                // Multi-column layout: a wide text column of 1.8, 2.5 or 3.5 cell widths (phone
                // two-column, other two-column and four-column), an image column one cell wide,
                // and six rows each as tall as the image side.
                usesData = new CustomTable.TableContents(new int[2] { (int)(cellWidth() * (layoutMode == LayoutMode.TwoCols ? (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 1.8 : 2.5) : 3.5)), cellWidth() },
                                                       new int[6] { elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth() });
            }
            else
            {
                // One column: nine rows, each elementWidth tall, for images and texts stacked in
                // turn.
                usesData = new CustomTable.TableContents(new int[1] { cellWidth() },
                                                       new int[9] { elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth(), elementWidth() });
            }

            CustomTable.Item murrayItem = null;
            CustomTable.Item stateItem = null;
            CustomTable.Item useItem = null;

            if (string.IsNullOrEmpty(element.image_murray_large_url))
            {
                murrayItem = Data("");
            }
            else
            {
                murrayItem = new CustomTable.ImgItem { Width = elementWidth(), Height = elementWidth(), Source = AppGeneral.LocalThumbImageFromURL(element.image_murray_large_url, AppGeneral.ThumbImageSize.Medium) };
            }
            if (string.IsNullOrEmpty(element.image_state_url))
            {
                stateItem = Data("");
            }
            else
            {
                stateItem = new CustomTable.ImgItem { Width = elementWidth(), Height = elementWidth(), Source = AppGeneral.LocalThumbImageFromURL(element.image_state_url, AppGeneral.ThumbImageSize.Medium) };
            }
            if (string.IsNullOrEmpty(element.image_usage_url))
            {
                useItem = Data("");
            }
            else
            {
                useItem = new CustomTable.ImgItem { Width = elementWidth(), Height = elementWidth(), Source = AppGeneral.LocalThumbImageFromURL(element.image_usage_url, AppGeneral.ThumbImageSize.Medium) };
            }
            // Each text block is a bold translated heading, a blank line, then the text passed
            // through UsesEnding; empty source text gives an empty label.
            CustomTable.LabelItem murrayExplain = string.IsNullOrEmpty(element.image_explanation) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.image_explanation") + "</b><br><br>" + UsesEnding(element.image_explanation));
            CustomTable.LabelItem appearance = string.IsNullOrEmpty(element.appearance) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.appearance") + "</b><br><br>" + UsesEnding(element.appearance));
            CustomTable.LabelItem uses = string.IsNullOrEmpty(element.uses) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.uses") + "</b><br><br>" + UsesEnding(element.uses));
            CustomTable.LabelItem source = string.IsNullOrEmpty(element.source) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.source") + "</b><br><br>" + UsesEnding(element.source));
            CustomTable.LabelItem biologicalRole = string.IsNullOrEmpty(element.biological_role) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.biological") + "</b><br><br>" + UsesEnding(element.biological_role));
            CustomTable.LabelItem abundance = string.IsNullOrEmpty(element.abundance) ? Data("") : Data("<b>" + GC_XamarinLib.i18n.Translate("uses.abundance") + "</b><br><br>" + UsesEnding(element.abundance));

            List<CustomTable.AddHelper> addData = new List<CustomTable.AddHelper>();
            if (layoutMode != LayoutMode.OneCol)
            {
                addData.Add(new CustomTable.AddHelper { label = appearance, item = stateItem });
                addData.Add(new CustomTable.AddHelper { label = uses, item = useItem });
                // Biological role and abundance have no image, so Blank fills the second column.
                addData.Add(new CustomTable.AddHelper { label = biologicalRole, item = Blank() });
                addData.Add(new CustomTable.AddHelper { label = abundance, item = Blank() });
                // The image explanation and its picture need the Uses level to be above Off.
                addData.Add(new CustomTable.AddHelper { label = murrayExplain, item = murrayItem, shown = UserSettings.Instance.Uses > UserMode.Off });
            }
            else // 1 col version
            {
                addData.Add(new CustomTable.AddHelper { label = stateItem });
                addData.Add(new CustomTable.AddHelper { label = appearance });
                addData.Add(new CustomTable.AddHelper { label = useItem });
                addData.Add(new CustomTable.AddHelper { label = uses });
                addData.Add(new CustomTable.AddHelper { label = biologicalRole });
                addData.Add(new CustomTable.AddHelper { label = abundance });
                addData.Add(new CustomTable.AddHelper { label = murrayItem, shown = UserSettings.Instance.Uses > UserMode.Off });
                addData.Add(new CustomTable.AddHelper { label = murrayExplain, shown = UserSettings.Instance.Uses > UserMode.Off });
            }
            // Only real images get tap handlers. Each opens the picture viewer on the FullScreen
            // overlay when the network is available, after marking analytics as coming from the
            // detail view.
            if (murrayItem is CustomTable.ImgItem)
                murrayItem.Click += (item) =>
                {
                    if (AppGeneral.Instance.NetworkStatus)
                    {
                        AnalyticsHelper.Instance.IsDetailsView(true);
                        PictureViewer.OpenPictureViewer(element.image_murray_large_url, FullScreen, subtitleSize, AppGeneral.ImageSize.Small);
                    }
                };
            if (stateItem is CustomTable.ImgItem)
                stateItem.Click += (item) =>
                {
                    if (AppGeneral.Instance.NetworkStatus)
                    {
                        AnalyticsHelper.Instance.IsDetailsView(true);
                        PictureViewer.OpenPictureViewer(element.image_state_url, FullScreen, subtitleSize, AppGeneral.ImageSize.Small);
                    }
                };
            if (useItem is CustomTable.ImgItem)
                useItem.Click += (item) =>
                {
                    if (AppGeneral.Instance.NetworkStatus)
                    {
                        AnalyticsHelper.Instance.IsDetailsView(true);
                        PictureViewer.OpenPictureViewer(element.image_usage_url, FullScreen, subtitleSize, AppGeneral.ImageSize.Small);
                    }
                };
            usesData.AddItems(0, 0, addData.ToArray(), 1);
            usesData.Padding = DVPadding;
            usesData.removeEmptyRows();
            // The panel starts collapsed.
            return new CustomTable(GC_XamarinLib.i18n.Translate("panel.uses"), true, ElementColor, usesData, subtitleSize) { InitiallyHidden = true };
        }

        /// <summary>
        /// Returns null when there is no history text, and RenderRest then skips the section.
        /// Otherwise one cell holds the whole text: 93 percent of the width on phones and 110
        /// percent elsewhere, so width 800 gives 880.
        /// </summary>
        private CustomTable History()
        {
            if (!string.IsNullOrWhiteSpace(element.history))
            {
                CustomTable.TableContents historyData = new CustomTable.TableContents(new int[1] { cellWidth(AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 93.0 : 110.0, 0) },
                                                       new int[1] { (int)((double)fontSize * 1.5) })
                {
                    Padding = DVPadding,
                };
                historyData.AddItem(Data(element.history), 0, 0);
                return new CustomTable(GC_XamarinLib.i18n.Translate("panel.history"), true, ElementColor, historyData, subtitleSize) { InitiallyHidden = true };
            }
            return null;
        }

        /// <summary>
        /// Returns the value, or the translated unknown text when the value is null or empty.
        /// </summary>
        private string ValueOrUnknown(string value)
        {
            if (!string.IsNullOrEmpty(value))
                return value;
            return GC_XamarinLib.i18n.Translate("general.unknown");
        }

        /// <summary>
        /// Builds the collapsed atomic-data panel: atomic and covalent radius, then electron
        /// affinity and electronegativity above the Intermediate level. When ionisation data will
        /// be shown, a spacer and an ionisation heading close the panel, and RenderRest places the
        /// Ionisation table right after it.
        /// </summary>
        private CustomTable AtomicData()
        {
            if (UserSettings.Instance.AtomicData > UserMode.Off)
            {
                CustomTable.TableContents atomicData = null;
                CustomTable.LabelItem nbLabelData = Data(element.radius_non_bonded_pres);
                CustomTable.LabelItem covLabelData = Data(element.radius_covalent_pres);
                CustomTable.LabelItem eaLabelData = Data(element.electron_affinity_pres);
                CustomTable.LabelItem eNegLabelData = Data(element.electronegativity_pres);
                List<CustomTable.AddHelper> AddList = new List<CustomTable.AddHelper>();
                // One column stacks label over value and blanks labels whose value is empty; the
                // other layouts pair them and keep the labels.
                if (layoutMode == LayoutMode.OneCol)
                {
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(nbLabelData.Empty ? "" : GC_XamarinLib.i18n.Translate("atomic.atomic_radius") + " (" + GC_XamarinLib.i18n.Translate("general.angstrom") + ")", "ar_non_bonded", GC_XamarinLib.i18n.Translate("atomic.atomic_radius")) });
                    AddList.Add(new CustomTable.AddHelper { item = nbLabelData });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(covLabelData.Empty ? "" : GC_XamarinLib.i18n.Translate("atomic.covalent_radius") + " (" + GC_XamarinLib.i18n.Translate("general.angstrom") + ")", "covalent_radius", GC_XamarinLib.i18n.Translate("atomic.covalent_radius")) });
                    AddList.Add(new CustomTable.AddHelper { item = covLabelData });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(eaLabelData.Empty ? "" : GC_XamarinLib.i18n.Translate("atomic.affinity") + " (" + GC_XamarinLib.i18n.Translate("general.kjm") + ")", "electron_affinity", GC_XamarinLib.i18n.Translate("atomic.affinity")), shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { item = eaLabelData, shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(eNegLabelData.Empty ? "" : GC_XamarinLib.i18n.Translate("atomic.electronegativity"), "electronegativity", GC_XamarinLib.i18n.Translate("atomic.electronegativity_phone")), shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { item = eNegLabelData, shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                }
                else
                {
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("atomic.atomic_radius") + " (" + GC_XamarinLib.i18n.Translate("general.angstrom") + ")", "ar_non_bonded", GC_XamarinLib.i18n.Translate("atomic.atomic_radius")), item = nbLabelData });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("atomic.covalent_radius") + " (" + GC_XamarinLib.i18n.Translate("general.angstrom") + ")", "covalent_radius", GC_XamarinLib.i18n.Translate("atomic.covalent_radius")), item = covLabelData });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("atomic.affinity") + " (" + GC_XamarinLib.i18n.Translate("general.kjm") + ")", "electron_affinity", GC_XamarinLib.i18n.Translate("atomic.affinity")), item = eaLabelData, shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("atomic.electronegativity"), "electronegativity", GC_XamarinLib.i18n.Translate("atomic.electronegativity_phone")), item = eNegLabelData, shown = UserSettings.Instance.AtomicData > UserMode.Intermediate });
                }

                // Two extra rows for the spacer and the ionisation heading, added only when
                // Ionisation will also produce a table.
                int ionRows = element.HasIonisation() && UserSettings.Instance.AtomicData > UserMode.Intermediate ? 2 : 0;
                int rowH = (int)((double)fontSize * 1.5);
                int lastRow = 0;
                // Four columns hold two pairs per row, so three base rows suffice; two columns
                // hold one pair per row; one column needs a label row and a value row for each
                // entry.
                if (layoutMode == LayoutMode.FourCols)
                {
                    // Four equal columns of three tenths each, 216 at width 800.
                    int colWidth = cellWidth(10, 9);
                    int[] rowHeights = new int[3 + ionRows];
                    InitArray(rowHeights, rowH);
                    atomicData = new CustomTable.TableContents(new int[4] { colWidth * 3, colWidth * 3, colWidth * 3, colWidth * 3 }, rowHeights);

                    lastRow = atomicData.AddItems(0, 0, AddList.ToArray(), 2);
                }
                else if (layoutMode == LayoutMode.TwoCols)
                {
                    // The label column is twice the value column: at width 300, cellWidth(30, 3) =
                    // (300 - 24) * 0.3 = 82, giving 164 and 82.
                    int colWidth = cellWidth(30, 3);
                    int[] rowHeights = new int[4 + ionRows];
                    InitArray(rowHeights, rowH);
                    atomicData = new CustomTable.TableContents(new int[2] { colWidth * 2, colWidth }, rowHeights);
                    lastRow = atomicData.AddItems(0, 0, AddList.ToArray(), 1);
                }
                else
                {
                    int colWidth = cellWidth(30, 3);
                    int[] rowHeights = new int[8 + ionRows];
                    InitArray(rowHeights, rowH);
                    atomicData = new CustomTable.TableContents(new int[2] { colWidth * 2, colWidth }, rowHeights);
                    lastRow = atomicData.AddItems(0, 0, AddList.ToArray(), 1);
                }
                // The spacer goes in the first free row, and the heading goes below it.
                if (ionRows == 2)
                {
                    atomicData.AddItem(new CustomTable.BlockItem { Height = 8, Width = CustomTable.AutoSize, Background = BackgroundColor }, 0, lastRow++);
                    atomicData.AddItem(DataLabel(GC_XamarinLib.i18n.Translate("atomic.ionisation") + " (" + GC_XamarinLib.i18n.Translate("general.kjm") + ")", "first_ion_e", GC_XamarinLib.i18n.Translate("atomic.ionisation")), 0, lastRow);
                }
                atomicData.Padding = DVPadding;
                atomicData.removeEmptyRows();
                return new CustomTable(GC_XamarinLib.i18n.Translate("panel.atomic_data"), true, ElementColor, atomicData, subtitleSize) { InitiallyHidden = true };
            }
            return null;
        }

        /// <summary>
        /// Builds the table of the first to eighth ionisation energies, only above the Intermediate
        /// level and only when the element has ionisation data. Four columns lay it out sideways,
        /// with ordinals across one row and values beneath; other layouts use eight rows of ordinal
        /// and value. Odd entries are shaded, except the value cells in the sideways form.
        /// </summary>
        private CustomTable Ionisation()
        {
            if (UserSettings.Instance.AtomicData > UserMode.Intermediate && element.HasIonisation())
            {
                int[] columnWidths = new int[layoutMode == LayoutMode.FourCols ? 8 : 2];
                int[] rowHeights = new int[layoutMode == LayoutMode.FourCols ? 2 : 8];
                CustomTable.TableContents ionData;
                // Sideways: eight equal columns, (800 - 64) * 0.12 = 88 each at width 800.
                // Otherwise the ordinal and value columns are in a one-to-four ratio, 46 and 184
                // at width 300.
                if (layoutMode == LayoutMode.FourCols)
                    InitArray(columnWidths, cellWidth(12, 8));
                else
                {
                    int width = cellWidth(18, 5);
                    columnWidths[0] = width;
                    columnWidths[1] = width * 4;
                }
                ionData = new CustomTable.TableContents(columnWidths, rowHeights);
                InitArray(rowHeights, (int)(fontSize * 1.5));

                for (int i = 0; i <= 7; i++)
                {
                    // i picks the column in four-column mode and the row otherwise.
                    int labelColumn = layoutMode == LayoutMode.FourCols ? i : 0;
                    int labelRow = layoutMode == LayoutMode.FourCols ? 0 : i;
                    int valueColumn = layoutMode == LayoutMode.FourCols ? i : 1;
                    int valueRow = layoutMode == LayoutMode.FourCols ? 1 : i;
                    // Ionisation values are requested 1-based; a missing one shows as an empty
                    // cell.
                    string value = element.IonisationPres(i + 1) ?? "";
                    ionData.AddItem(new CustomTable.LabelItem
                    { Text = GC_XamarinLib.i18n.Translate("ordinal." + (i + 1)), Bold = true, BackColor = i % 2 == 1 ? AppGeneral.HomeBackgroundGrey : BackgroundColor, Size = fontSize, LabelColor = Color.White }, labelColumn, labelRow);
                    ionData.AddItem(new CustomTable.LabelItem
                    { Text = value, Bold = false, BackColor = (i % 2 == 1 && layoutMode != LayoutMode.FourCols) ? AppGeneral.HomeBackgroundGrey : BackgroundColor, Size = fontSize, LabelColor = Color.White }, valueColumn, valueRow);

                }
                ionData.Padding = DVPadding;
                // Not collapsible itself: it opens and closes with the atomic-data table through
                // the ShownEvent hook in RenderRest.
                return new CustomTable(null, false, ElementColor, ionData, 20) { TopPad = 0 };
            }
            return null;
        }

        /// <summary>
        /// Lists every bond in AppGeneral.AllBonds that involves this element, only above the
        /// Intermediate level, and returns null when there are none. One column repeats the bond,
        /// enthalpy and found labels for each bond in a four-row block; other layouts use one
        /// header row and two rows per bond.
        /// </summary>
        private CustomTable BondEnthalpies()
        {
            if (UserSettings.Instance.Bonds > UserMode.Intermediate)
            {
                List<Bond> bonds = new List<Bond>();
                foreach (Bond b in AppGeneral.AllBonds)
                    if (b.element1 == element.atomic_number || b.element2 == element.atomic_number)
                        bonds.Add(b);

                if (bonds.Count == 0)
                    return null;

                // With 3 bonds this gives 12 rows in one column and 3 * 2 + 1 = 7 rows otherwise.
                int[] heights = layoutMode == LayoutMode.OneCol ? new int[bonds.Count * 4] : new int[bonds.Count * 2 + 1];
                int[] columns = layoutMode == LayoutMode.OneCol ? new int[2] : new int[3];
                InitArray(heights, (int)(fontSize * 1.2));
                // Columns are equal: two of 45 percent in one-column mode, three of 30 percent
                // otherwise.
                InitArray(columns, layoutMode == LayoutMode.OneCol ? cellWidth(45, 2) : cellWidth(30, 3));
                CustomTable.TableContents table = new CustomTable.TableContents(columns, heights);

                if (layoutMode == LayoutMode.OneCol)
                {
                    int row = 0;
                    foreach (Bond b in bonds)
                    {
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.bond"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.enthalpy") + " (" + GC_XamarinLib.i18n.Translate("bonds.units") + ")", Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row + 1);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.found"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row + 2);
                        // A thin grey rule spanning both columns closes each bond block.
                        table.AddItem(new CustomTable.BlockItem { Height = 2, Width = CustomTable.AutoSize, Background = AppGeneral.HomeBackgroundGrey }, 0, row + 3, 2);
                        table.AddItem(Data(b.bond), 1, row);
                        table.AddItem(Data(b.e_x_y_pres), 1, row + 1);
                        table.AddItem(Data(b.compound_used), 1, row + 2);
                        row += 4;
                    }
                }
                else
                {
                    table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.bond"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, 0);
                    table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.enthalpy") + " (" + GC_XamarinLib.i18n.Translate("bonds.units") + ")", Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 1, 0);
                    table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("bonds.found"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 2, 0);
                    int row = 1;
                    foreach (Bond b in bonds)
                    {
                        table.AddItem(Data(b.bond), 0, row);
                        table.AddItem(Data(b.e_x_y_pres), 1, row);
                        table.AddItem(Data(b.compound_used), 2, row);
                        // A rule under each bond row runs across all three columns.
                        table.AddItem(new CustomTable.BlockItem { Height = 2, Width = CustomTable.AutoSize, Background = AppGeneral.HomeBackgroundGrey }, 0, row + 1, 3);
                        row += 2;
                    }
                }
                table.Padding = DVPadding;
                return new CustomTable(GC_XamarinLib.i18n.Translate("panel.bond"), true, ElementColor, table, subtitleSize) { InitiallyHidden = true };
            }
            return null;
        }

        /// <summary>
        /// Builds the collapsed oxidation panel: the common oxidation states and, when isotope data
        /// exists, the isotope, mass, abundance, half-life and decay mode of each isotope. Four
        /// columns use a five-column grid with one header row; other layouts repeat the five labels
        /// for each isotope in a six-row block.
        /// </summary>
        private CustomTable Oxidation()
        {
            // Gated on its own (Oxidation) level, as the settings offer it apart from Bonds.
            if (UserSettings.Instance.Oxidation > UserMode.Intermediate)
            {
                List<Elements.Isotope> isotopes = element.GetIsotopes();
                // With no isotopes, a single row holds the oxidation states. With 4 isotopes there
                // are 4 * 2 + 3 = 11 rows in four columns and 4 * 6 + 3 = 27 elsewhere.
                int[] heights = layoutMode == LayoutMode.FourCols ? new int[isotopes.Count == 0 ? 1 : isotopes.Count * 2 + 3] : new int[isotopes.Count == 0 ? 1 : isotopes.Count * 6 + 3];
                int[] columns = layoutMode == LayoutMode.FourCols ? new int[5] : new int[2];
                InitArray(heights, (int)(fontSize * 1.2));
                InitArray(columns, layoutMode == LayoutMode.FourCols ? cellWidth(18, 5) : cellWidth(45, 2));
                CustomTable.TableContents table = new CustomTable.TableContents(columns, heights);

                CustomTable.LabelItem commonLabel = new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.common"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White };
                AddGlossary(commonLabel, "oxidation_states");

                if (layoutMode == LayoutMode.FourCols)
                {
                    // The label spans two cells and the states fill the remaining three.
                    table.AddItem(commonLabel, 0, 0, 2);
                    table.AddItem(Data(element.oxidation_states), 2, 0, 3);
                    if (isotopes.Count > 0)
                    {
                        CustomTable.LabelItem labelModeOfDecay = new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.decay"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White };
                        AddGlossary(labelModeOfDecay, "mode_of_decay");

                        // An 8-pixel spacer in the panel colour separates the states from the
                        // isotope rows.
                        table.AddItem(new CustomTable.BlockItem { Height = 8, Width = CustomTable.AutoSize, Background = BackgroundColor }, 0, 1, 5);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.isotope"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, 2);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.mass"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 1, 2);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.abundance"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 2, 2);
                        table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.half_life"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 3, 2);
                        table.AddItem(labelModeOfDecay, 4, 2);
                        int row = 3;
                        foreach (Elements.Isotope isotope in isotopes)
                        {
                            table.AddItem(Data(isotope.isotope), 0, row);
                            table.AddItem(Data(isotope.atomic_mass), 1, row);
                            // A percent sign is appended unless the abundance is the dash
                            // placeholder.
                            table.AddItem(Data(isotope.abundance + (isotope.abundance == "–" ? "" : "%")), 2, row);
                            table.AddItem(Data(isotope.half_life_expanded), 3, row);
                            table.AddItem(Data(isotope.decay_mode), 4, row);
                            table.AddItem(new CustomTable.BlockItem { Height = 2, Width = CustomTable.AutoSize, Background = AppGeneral.HomeBackgroundGrey }, 0, row + 1, 5);
                            row += 2;
                        }
                    }
                }
                else
                {
                    table.AddItem(commonLabel, 0, 0);
                    table.AddItem(Data(element.oxidation_states), 1, 0);
                    if (isotopes.Count > 0)
                    {
                        table.AddItem(new CustomTable.BlockItem { Height = 8, Width = CustomTable.AutoSize, Background = BackgroundColor }, 0, 1);
                        int row = 2;
                        foreach (Elements.Isotope isotope in isotopes)
                        {
                            // Each block gets its own decay label, so every one carries its own
                            // glossary link.
                            CustomTable.LabelItem labelModeOfDecay = new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.decay"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White };
                            AddGlossary(labelModeOfDecay, "mode_of_decay");

                            table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.isotope"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row);
                            table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.mass"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row + 1);
                            table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.abundance"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row + 2);
                            table.AddItem(new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("oxidation.half_life"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White }, 0, row + 3);
                            table.AddItem(labelModeOfDecay, 0, row + 4);
                            table.AddItem(Data(isotope.isotope), 1, row);
                            table.AddItem(Data(isotope.atomic_mass), 1, row + 1);
                            table.AddItem(Data(isotope.abundance + (isotope.abundance == "–" ? "" : "%")), 1, row + 2);
                            table.AddItem(Data(isotope.half_life_expanded), 1, row + 3);
                            table.AddItem(Data(isotope.decay_mode), 1, row + 4);
                            table.AddItem(new CustomTable.BlockItem { Height = 2, Width = CustomTable.AutoSize, Background = AppGeneral.HomeBackgroundGrey }, 0, row + 5, 2);
                            row += 6;
                        }
                    }
                }
                table.Padding = DVPadding;
                return new CustomTable(GC_XamarinLib.i18n.Translate("panel.oxidation"), true, ElementColor, table, subtitleSize) { InitiallyHidden = true };
            }
            return null;
        }

        /// <summary>
        /// Formats an array property. Each inner list becomes its non-empty parts joined by spaces,
        /// with units after the last part, and the lists are joined with &lt;br&gt;. Parts 25,
        /// solid and then empty, liquid with units GPa give 25 solid GPa&lt;br&gt;liquid GPa; no
        /// lists give an empty string.
        /// </summary>
        private string GetMultipleValue(string field, string units)
        {
            string value = "";
            List<List<string>> values = element.GetArrayProperties(field);
            if (values.Count > 0)
            {
                foreach (List<string> parts in values)
                {
                    if (value != "")
                        value += "<br>";
                    int j = 0;
                    foreach (string s in parts)
                    {
                        if (!string.IsNullOrEmpty(s))
                            value += s + " ";
                        j++;
                        // Units follow the last part even when that part is empty.
                        if (j == parts.Count)
                            value += units;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Decides from the first supply entry only. No entries or an empty first entry give false;
        /// at Introductory and Intermediate a scarcity value is needed, and at Advanced any listed
        /// field will do. Any other level gives false.
        /// </summary>
        private bool ShowSupplyRisk(List<Elements.Supply> supply_data)
        {
            if (supply_data.Count > 0 && !supply_data[0].Empty)
            {
                // At Intermediate or Introductory only scarcity counts. Advanced accepts any of the
                // listed fields.
                if (UserSettings.Instance.Supply == UserMode.Intermediate || UserSettings.Instance.Supply == UserMode.Introductory)
                {
                    if (supply_data[0].scarcity != null)
                        return true;
                }
                else if (UserSettings.Instance.Supply == UserMode.Advanced)
                {
                    Elements.Supply e = supply_data[0];
                    if (e.scarcity != null ||
                       e.abundance != null ||
                       e.reserve_base != null ||
                       e.production_concentration != null ||
                       e.stability_producer != null ||
                       e.stability_reserve != null ||
                       e.recycling_rate != null ||
                       e.substitutability != null ||
                       e.country_mined != null ||
                       e.country_production != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the supply tables in display order: a collapsible title table, a row of buttons
        /// when there is more than one supply entry, then one table per entry. The buttons switch
        /// which entry's table is shown. The title table's ShownEvent saves and restores the
        /// visibility of the tables after it through supplyTableState.
        /// </summary>
        public List<CustomTable> SupplyRisk()
        {
            CustomTable buttonTable = null;
            CustomTable firstTable = null;
            List<CustomTable> result = new List<CustomTable>();
            List<Elements.Supply> supplyData = element.GetSupplyData();

            if (ShowSupplyRisk(supplyData))
            {
                List<CustomTable.LabelItem> buttons = new List<CustomTable.LabelItem>();
                // The title table has no cells; it carries only the panel heading and the
                // show/hide handling.
                CustomTable.TableContents title = new CustomTable.TableContents(new int[0], new int[0]);
                title.Padding = DVPadding;
                CustomTable titleTable = new CustomTable(GC_XamarinLib.i18n.Translate("panel.supply"), true, ElementColor, title, subtitleSize);
                titleTable.InitiallyHidden = true;
                titleTable.TopPad = 0;
                result.Add(titleTable);
                // create countries buttons
                if (supplyData.Count > 1)
                {
                    // One button per entry, each 25 percent of the width after four paddings in
                    // one and two columns, or 15 percent after six in four columns; a 2-pixel rule
                    // row runs under the buttons.
                    int[] widths = new int[supplyData.Count];
                    int width = layoutMode == LayoutMode.FourCols ? cellWidth(15, 6) : cellWidth(25, 4);
                    InitArray(widths, width);
                    CustomTable.TableContents buttonData = new CustomTable.TableContents(widths, new int[] { (int)(fontSize * 1.5), 2 });
                    int j = 0;
                    foreach (Elements.Supply supply in supplyData)
                    {
                        // Tag holds the entry index, which the click handler matches against the
                        // table index; the first button starts highlighted.
                        CustomTable.LabelItem button = new CustomTable.LabelItem
                        {
                            Text = "<br>" + supply.name + "<br>",
                            HCentre = true,
                            LabelColor = Color.White,
                            Bold = true,
                            BackColor = j == 0 ? AltElementColor : AppGeneral.HomeBackgroundGrey,
                            Width = width,
                            Tag = j,
                            Size = fontSize
                        };
                        buttons.Add(button);
                        buttonData.AddItem(button, j++, 0);
                    }
                    // Width 2000 with a span over every button column draws the rule across the
                    // whole row.
                    buttonData.AddItem(new CustomTable.BlockItem { Width = 2000, Height = 2, Background = AppGeneral.HomeBackgroundGrey }, 0, 1, supplyData.Count);
                    buttonData.Padding = DVPadding;
                    buttonTable = new CustomTable(null, false, ElementColor, buttonData, 20);
                    buttonTable.TopPad = 8;
                    buttonTable.InitiallyHidden = true;
                    result.Add(buttonTable);
                }
                int i = 0;
                List<CustomTable> supplyTables = new List<CustomTable>();
                foreach (Elements.Supply supply in supplyData)
                {
                    CustomTable.TableContents supplyContents = null;
                    List<CustomTable.AddHelper> AddList = new List<CustomTable.AddHelper>();
                    List<CustomTable.AddHelper> countryAddList = new List<CustomTable.AddHelper>();
                    CustomTable.LabelItem scarcityLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.scarcity"), "relative_supply_risk");
                    CustomTable.LabelItem crustalLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.abundance") + " (ppm)", "crustal_abundance", GC_XamarinLib.i18n.Translate("supply.abundance"));
                    CustomTable.LabelItem reserveLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.reserve_base"), "reserve_dist");
                    CustomTable.LabelItem prodLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.production_concentration"), "prod_concentration");
                    CustomTable.LabelItem stabilityLabel1 = DataLabel(GC_XamarinLib.i18n.Translate("supply.stability_producer"), "stability_top");
                    CustomTable.LabelItem stabilityLabel2 = DataLabel(GC_XamarinLib.i18n.Translate("supply.stability_reserve"), "stability_reserve");
                    CustomTable.LabelItem recyclingLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.recycling_rate"), "recycling_rate");
                    CustomTable.LabelItem substitutabilityLabel = DataLabel(GC_XamarinLib.i18n.Translate("supply.substitutability"), "substitutability");
                    CustomTable.LabelItem scarcityData = Data(supply.scarcity);
                    CustomTable.LabelItem crustalData = Data(supply.abundance);
                    CustomTable.LabelItem reserveData = Data(supply.reserve_base + (string.IsNullOrEmpty(supply.reserve_base) ? "" : "%"));
                    CustomTable.LabelItem prodData = Data(supply.production_concentration + (string.IsNullOrEmpty(supply.production_concentration) ? "" : "%"));
                    CustomTable.LabelItem stabilityData1 = Data(supply.stability_producer);
                    CustomTable.LabelItem stabilityData2 = Data(supply.stability_reserve);
                    CustomTable.LabelItem recyclingData = Data(supply.recycling_rate + (string.IsNullOrEmpty(supply.recycling_rate) ? "" : "%"));
                    CustomTable.LabelItem substitutabilityData = Data(supply.substitutability);

                    // Country lists are shown when either the producer list or the mined list has
                    // names.
                    bool showCountries = supply.country_mined.Count > 0 || supply.country_production.Count > 0;
                    // Scarcity is always listed; every other figure needs a level above
                    // Intermediate.
                    AddList.Add(new CustomTable.AddHelper { label = scarcityLabel, item = scarcityData, shown = true });
                    AddList.Add(new CustomTable.AddHelper { label = crustalLabel, item = crustalData, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = recyclingLabel, item = recyclingData, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = substitutabilityLabel, item = substitutabilityData, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = prodLabel, item = prodData, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = reserveLabel, item = reserveData, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = stabilityLabel1, item = stabilityData1, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    AddList.Add(new CustomTable.AddHelper { label = stabilityLabel2, item = stabilityData2, shown = UserSettings.Instance.Supply > UserMode.Intermediate });
                    if (showCountries)
                    {
                        // Producers and mined countries are each numbered with translated ordinals
                        // from 1; each country row spans two cells outside four columns.
                        int row = 1;
                        int countrySpan = layoutMode == LayoutMode.FourCols ? 1 : 2;
                        if (supply.country_production.Count > 0)
                        {
                            countryAddList.Add(new CustomTable.AddHelper
                            {
                                item = new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("supply.producers"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White },
                                itemSpan = countrySpan
                            });
                            foreach (string ctry in supply.country_production)
                            {
                                countryAddList.Add(new CustomTable.AddHelper { item = Data("<b>" + GC_XamarinLib.i18n.Translate("ordinal." + (row++).ToString()) + "</b> " + ctry), itemSpan = countrySpan });
                            }
                            // Font-high spacer between the producer and mined lists.
                            countryAddList.Add(new CustomTable.AddHelper { item = new CustomTable.BlockItem { Background = BackgroundColor, Height = fontSize, Width = 1 }, itemSpan = countrySpan });
                        }
                        if (supply.country_mined.Count > 0)
                        {
                            countryAddList.Add(new CustomTable.AddHelper
                            {
                                item = new CustomTable.LabelItem { Text = GC_XamarinLib.i18n.Translate("supply.mined"), Bold = true, BackColor = AppGeneral.HomeBackgroundGrey, Size = fontSize, LabelColor = Color.White },
                                itemSpan = countrySpan
                            });
                            row = 1;
                            foreach (string ctry in supply.country_mined)
                            {
                                countryAddList.Add(new CustomTable.AddHelper { item = Data("<b>" + GC_XamarinLib.i18n.Translate("ordinal." + (row++).ToString()) + "</b> " + ctry), itemSpan = countrySpan });
                            }
                        }
                        // Outside FourCols the country rows are appended below the figures. In
                        // FourCols they stay in countryAddList and are placed in their own column.
                        if (layoutMode != LayoutMode.FourCols)
                        {
                            AddList.AddRange(countryAddList);
                            countryAddList.Clear();
                        }
                    }

                    // tidy up any empty rows
                    if (layoutMode == LayoutMode.OneCol)
                    {
                        // One column: country rows keep a single entry narrowed to span 1, and
                        // every other pair becomes label then value, dropped entirely when the
                        // value is empty.
                        List<CustomTable.AddHelper> SingleColAddList = new List<CustomTable.AddHelper>();
                        foreach (CustomTable.AddHelper ah in AddList)
                        {
                            if (ah.itemSpan > 1) // 'supplied by' - only show in here if on their own row
                                SingleColAddList.Add(new CustomTable.AddHelper { item = ah.item, shown = ah.shown, itemSpan = 1 });
                            else if (!ah.item.Empty)
                            {
                                SingleColAddList.Add(new CustomTable.AddHelper { item = ah.label, shown = ah.shown });
                                SingleColAddList.Add(new CustomTable.AddHelper { item = ah.item, shown = ah.shown });
                            }
                        }
                        AddList = SingleColAddList;
                    }

                    if (layoutMode == LayoutMode.FourCols)
                    {
                        int colWidth = cellWidth(10, 9);
                        // Four columns: figures fill columns 0 and 1 and countries fill column 2,
                        // so the row count is the longer of the two lists. Widths at 800 are 216,
                        // 216 and 288.
                        int[] elementHeights = new int[Math.Max(AddList.Count, countryAddList.Count)];
                        InitArray(elementHeights, (int)(fontSize * 1.5));
                        supplyContents = new CustomTable.TableContents(new int[3] { colWidth * 3, colWidth * 3, colWidth * 4 }, elementHeights);
                        supplyContents.Padding = DVPadding;
                        supplyContents.AddItems(0, 0, AddList.ToArray(), 1);
                        supplyContents.AddItems(2, 0, countryAddList.ToArray(), 1);
                    }
                    else if (layoutMode == LayoutMode.TwoCols)
                    {
                        // Two equal columns of 45 percent each.
                        int colWidth = cellWidth(45, 2);
                        int[] elementHeights = new int[AddList.Count];
                        InitArray(elementHeights, (int)(fontSize * 1.5));
                        supplyContents = new CustomTable.TableContents(new int[2] { colWidth, colWidth }, elementHeights);
                        supplyContents.Padding = DVPadding;
                        supplyContents.AddItems(0, 0, AddList.ToArray(), 1);
                    }
                    else if (layoutMode == LayoutMode.OneCol)
                    {
                        // One column at 90 percent after one padding: width 300 gives (300 - 8) *
                        // 0.9 = 262.
                        int colWidth = cellWidth(90, 1);
                        int[] elementHeights = new int[AddList.Count];
                        InitArray(elementHeights, (int)(fontSize * 1.5));
                        supplyContents = new CustomTable.TableContents(new int[1] { colWidth }, elementHeights);
                        supplyContents.Padding = DVPadding;
                        supplyContents.AddItems(0, 0, AddList.ToArray(), 1);
                    }
                    supplyContents.removeEmptyRows();
                    // Entry tables have no heading and start hidden.
                    CustomTable t = new CustomTable(null, false, ElementColor, supplyContents, 20);
                    t.InitiallyHidden = true;
                    t.TopPad = 0;
                    result.Add(t);
                    supplyTables.Add(t);
                    // The first entry's table is remembered as the one shown by default.
                    if (i++ == 0)
                    {
                        firstTable = t;
                    }
                }
                if (buttons.Count > 0)
                {
                    foreach (CustomTable.LabelItem button in buttons)
                    {
                        // Shows the table whose index equals this button's Tag, hides the rest
                        // after that, and highlights only this button.
                        button.Click += (item) =>
                        {
                            int tableIndex = 0;
                            List<CustomTable> hides = new List<CustomTable>();
                            foreach (CustomTable supplyTable in supplyTables)
                            {
                                if (button.Tag == tableIndex)
                                    supplyTable.Shown = true;
                                else
                                    hides.Add(supplyTable);
                                tableIndex++;
                            }
                            foreach (CustomTable hide in hides)
                                hide.Shown = false;
                            foreach (CustomTable.LabelItem b in buttons)
                                if (button.Tag == b.Tag)
                                    b.BackColor = AltElementColor;
                                else
                                    b.BackColor = AppGeneral.HomeBackgroundGrey;
                        };
                    }
                }
                // Runs whenever the title table changes visibility. Opening restores each
                // following table from supplyTableState, in result order. The first hide in a
                // render only seeds the defaults, with the button row and the first entry shown
                // and the rest hidden. Later hides record each table's state and then hide it,
                // unless no state exists yet; in that case an all-false array is made and nothing
                // is hidden.
                titleTable.ShownEvent += (isShown) =>
                {
                    if (isShown)
                    {
                        // restore table state now it's visible
                        int j = 0;
                        // j walks supplyTableState in the same order the array was filled.
                        foreach (CustomTable t in result)
                            if (t != titleTable)
                                t.Shown = supplyTableState[j++];
                    }
                    else
                    {
                        if (!Shown) // been around the loop already if something is shown
                        {
                            Shown = true;
                            // leave first table shown
                            if (supplyTableState == null)
                            {
                                // One slot per table after the title; with two entries and buttons
                                // that is three slots, seeded as true, true, false.
                                supplyTableState = new bool[result.Count - 1];
                                int n = 0;
                                foreach (CustomTable t in result)
                                    if (t != titleTable)
                                    {
                                        if (t == firstTable || t == buttonTable)
                                            supplyTableState[n] = true;
                                        n++;
                                    }
                            }
                        }
                        else // remember table states and then hide
                        {
                            if (supplyTableState == null)
                            {
                                supplyTableState = new bool[result.Count - 1];
                                return; // later after all tables are rendered we're renavigated
                            }
                            else
                            {
                                // Records each table's current visibility before hiding it, so the
                                // next opening brings back the same selection.
                                int n = 0;
                                foreach (CustomTable t in result)
                                    if (t != titleTable)
                                    {
                                        supplyTableState[n++] = t.Shown;
                                        t.Shown = false;
                                    }
                            }
                        }
                    }
                };
            }
            return result;
        }

        /// <summary>
        /// Builds the collapsed pressure panel of heat capacity and the three moduli, only at the
        /// Advanced level and only when at least one of the four values exists; otherwise it
        /// returns null. Each value may list several readings through GetMultipleValue. A spacer
        /// follows, then a vapour-pressure heading when vapour data exists, and RenderRest adds the
        /// VapourPressure table after it.
        /// </summary>
        public CustomTable Pressure()
        {
            if (UserSettings.Instance.Pressure == UserMode.Advanced)
            {
                if (Elements.Empty(element.specific_heat_capacity) &&
                    Elements.Empty(element.bulk_modulus) &&
                    Elements.Empty(element.youngs_modulus) &&
                    Elements.Empty(element.shear_modulus))
                    return null;

                string gpa = " (" + GC_XamarinLib.i18n.Translate("general.gpa") + ")";
                string jkm = " (" + GC_XamarinLib.i18n.Translate("general.jkm") + ")";

                CustomTable.TableContents pressureData = null;
                List<CustomTable.AddHelper> AddList = new List<CustomTable.AddHelper>();
                AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("pressure.mhc") + jkm, "shc", GC_XamarinLib.i18n.Translate("pressure.mhc")), item = Data(GetMultipleValue("specific_heat_capacity", "")) });
                AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("pressure.shear") + gpa, "shear_modulus", GC_XamarinLib.i18n.Translate("pressure.shear")), item = Data(GetMultipleValue("shear_modulus", "")) });
                AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("pressure.young") + gpa, "youngs_modulus", GC_XamarinLib.i18n.Translate("pressure.young")), item = Data(GetMultipleValue("youngs_modulus", "")) });
                AddList.Add(new CustomTable.AddHelper { label = DataLabel(GC_XamarinLib.i18n.Translate("pressure.bulk") + gpa, "bulk_modulus", GC_XamarinLib.i18n.Translate("pressure.bulk")), item = Data(GetMultipleValue("bulk_modulus", "")) });
                // One column stacks label over value and leaves out pairs that have no value.
                if (layoutMode == LayoutMode.OneCol)
                {
                    List<CustomTable.AddHelper> SingleColAddList = new List<CustomTable.AddHelper>();
                    foreach (CustomTable.AddHelper ah in AddList)
                    {
                        // remove empty ones
                        if (!ah.item.Empty)
                        {
                            SingleColAddList.Add(new CustomTable.AddHelper { label = ah.label });
                            SingleColAddList.Add(new CustomTable.AddHelper { item = ah.item });
                        }
                    }
                    AddList = SingleColAddList;
                }
                int rowH = (int)((double)fontSize * 1.5);
                int lastRow = 0;
                if (layoutMode == LayoutMode.FourCols)
                {
                    // Four equal columns with two pairs per row, and five rows.
                    int colWidth = cellWidth(10, 9);
                    pressureData = new CustomTable.TableContents(new int[4] { colWidth * 3, colWidth * 3, colWidth * 3, colWidth * 3 }, new int[5] { rowH, rowH, rowH, rowH, rowH });
                    lastRow = pressureData.AddItems(0, 0, AddList.ToArray(), 2);
                }
                else if (layoutMode == LayoutMode.TwoCols)
                {
                    int colWidth = cellWidth(45, 2);
                    pressureData = new CustomTable.TableContents(new int[2] { colWidth, colWidth }, new int[6] { rowH, rowH, rowH, rowH, rowH, rowH });
                    lastRow = pressureData.AddItems(0, 0, AddList.ToArray(), 1);
                }
                else if (layoutMode == LayoutMode.OneCol)
                {
                    int colWidth = cellWidth(90, 1);
                    pressureData = new CustomTable.TableContents(new int[1] { colWidth }, new int[10] { rowH, rowH, rowH, rowH, rowH, rowH, rowH, rowH, rowH, rowH });
                    lastRow = pressureData.AddItems(0, 0, AddList.ToArray(), 1);
                }
                pressureData.Padding = DVPadding;
                // An 8-pixel spacer takes the first free row; lastRow then points at the row for
                // the vapour heading.
                pressureData.AddItem(new CustomTable.BlockItem { Height = 8, Width = CustomTable.AutoSize, Background = BackgroundColor }, 0, lastRow++);  // vertical space

                if (element.HasVapourPres())
                {
                    pressureData.AddItem(DataLabel(GC_XamarinLib.i18n.Translate("pressure.vapour"), "vapour_pressure"), 0, lastRow);
                }
                pressureData.removeEmptyRows();
                return new CustomTable(GC_XamarinLib.i18n.Translate("panel.pressure"), true, ElementColor, pressureData, subtitleSize) { InitiallyHidden = true };
            }
            return null;
        }


        /// <summary>
        /// Builds the vapour-pressure table at 200 to 2400 K in 200 K steps, twelve slots in all.
        /// The first slot carries the temperature and pressure headings, so values appear for 400
        /// to 2400 K. Four columns lay it out sideways in two rows; other layouts use two columns
        /// of twelve rows.
        /// </summary>
        private CustomTable VapourPressure()
        {
            if (UserSettings.Instance.Pressure > UserMode.Intermediate)
            {
                int[] columnWidths = new int[layoutMode == LayoutMode.FourCols ? 12 : 2];
                int[] rowHeights = new int[layoutMode == LayoutMode.FourCols ? 2 : 12];
                CustomTable.TableContents vapourData;
                if (layoutMode == LayoutMode.FourCols)
                {
                    // Twelve columns of 8 percent after thirteen paddings, with the first doubled
                    // for the headings: at width 800, (800 - 104) * 0.08 = 55, so 110 followed by
                    // eleven columns of 55.
                    InitArray(columnWidths, cellWidth(8, 13));
                    columnWidths[0] = columnWidths[0] * 2; // make first column bigger
                }
                else
                {
                    // Two equal columns: 45 percent each in two columns, 25 percent each in one
                    // column.
                    int colWidth = cellWidth(layoutMode == LayoutMode.TwoCols ? 45.0 : 25.0, 2);
                    columnWidths[0] = colWidth;
                    columnWidths[1] = colWidth;
                }
                vapourData = new CustomTable.TableContents(columnWidths, rowHeights);
                InitArray(rowHeights, (int)(fontSize * 1.5));

                int row = 0;
                for (int i = 200; i <= 2400; i += 200)
                {
                    // row is the slot index and, in the sideways form, also the column.
                    int labelColumn = layoutMode == LayoutMode.FourCols ? row : 0;
                    int labelRow = layoutMode == LayoutMode.FourCols ? 0 : row;
                    int valueColumn = layoutMode == LayoutMode.FourCols ? row : 1;
                    int valueRow = layoutMode == LayoutMode.FourCols ? 1 : row;
                    if (row == 0)
                    {
                        vapourData.AddItem(DataLabel(GC_XamarinLib.i18n.Translate("pressure.temp") + " (" + UserSettings.Instance.TempSymbol + ")"), labelColumn, labelRow);
                        vapourData.AddItem(DataLabel(GC_XamarinLib.i18n.Translate("pressure.pressure") + " (Pa)"), valueColumn, valueRow);
                    }
                    else
                    {
                        // A missing reading gives an empty cell.
                        string value = element.VapourPres(i) ?? "";
                        // Temperatures are shown in the user's unit, rounded with F0; odd slots
                        // are shaded, with the value cells shaded only outside four columns.
                        vapourData.AddItem(new CustomTable.LabelItem
                        { Text = UserSettings.Instance.KelvinToCurrentMode(i).ToString("F0"), Bold = true, BackColor = row % 2 == 1 ? AppGeneral.HomeBackgroundGrey : BackgroundColor, Size = fontSize, LabelColor = Color.White }, labelColumn, labelRow);
                        vapourData.AddItem(new CustomTable.LabelItem
                        { Text = value, Bold = false, BackColor = (row % 2 == 1 && layoutMode != LayoutMode.FourCols) ? AppGeneral.HomeBackgroundGrey : BackgroundColor, Size = fontSize, LabelColor = Color.White }, valueColumn, valueRow);
                    }
                    row++;
                }
                vapourData.Padding = DVPadding;
                return new CustomTable(null, false, ElementColor, vapourData, 20) { TopPad = 0 };
            }
            return null;
        }

        /// <summary>
        /// Fills every slot of arr with value, in place.
        /// </summary>
        private void InitArray(int[] arr, int value)
        {
            for (int i = 0; i < arr.Length; i++) arr[i] = value;
        }

        /// <summary>
        /// Base factory for text cells. A null text becomes empty, any color that is not a boxed
        /// Color becomes white, and the height is left to size itself.
        /// </summary>
        public CustomTable.LabelItem Label(string text, int size, bool bold, object color = null)
        {
            if (color == null || color.GetType() != Color.White.GetType())
                color = (object)Color.White; // nonsense but forms needs an object not a color
            return new CustomTable.LabelItem
            {
                Text = text ?? "",
                LabelColor = (Color)color,
                Bold = bold,
                Size = size,
                Height = CustomTable.AutoSize
            };
        }

        /// <summary>
        /// Bold white label at the title size.
        /// </summary>
        public CustomTable.LabelItem TitleLabel(string text)
        {
            return Label(text, titleSize, true, Color.White);
        }

        /// <summary>
        /// Label at the subtitle size in the element colour.
        /// </summary>
        public CustomTable.LabelItem SubHeadLabel(string text)
        {
            return Label(text, subtitleSize, false, ElementColor);
        }

        /// <summary>
        /// Bold label at the base font size, optionally linked to a glossary entry; underlineWords
        /// limits the underline to that part of the text.
        /// </summary>
        public CustomTable.LabelItem DataLabel(string text = "", string glossary = null, string underlineWords = null)
        {
            CustomTable.LabelItem item = Label(text, fontSize, true, Color.White);
            if (glossary != null)
            {
                AddGlossary(item, glossary, underlineWords);
            }
            return item;
        }
        /// <summary>
        /// Plain, non-bold text cell at the base font size; the default empty text leaves an empty
        /// cell.
        /// </summary>
        public CustomTable.LabelItem Data(string text = "")
        {
            return Label(text, fontSize, false, Color.White);
        }

        /// <summary>
        /// Empty filler cell at the base font size, used where a pair needs a second column with
        /// nothing in it.
        /// </summary>
        public CustomTable.Blank Blank()
        {
            return new CustomTable.Blank() { Text = "", Size = fontSize, Height = CustomTable.AutoSize };
        }
    }
}
