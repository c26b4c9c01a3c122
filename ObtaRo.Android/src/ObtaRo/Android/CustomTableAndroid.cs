/*
 * Renders a Xamarin.Forms CustomTable as a native Android view: a RelativeLayout holds an optional
 * title line, a TableLayout built from the element's cell grid, and overlay widgets stacked on top
 * of placeholder cells. OnElementChanged builds everything once, in this order: makeTitle, the
 * table, ProcessTable, then updateView. updateView measures the layout, moves each overlay onto
 * its anchor cell and copies the measured height back into the element's HeightRequest. Title
 * taps, or ToggleShown, flip the table and overlays between visible and gone. Cells with glossary
 * text pop up a single note view when tapped.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms.Platform.Android;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using Bugsnag;

using Xamarin.Forms;

using View = Android.Views.View;
using RelativeLayout = Android.Widget.RelativeLayout;

[assembly: ExportRenderer(typeof(ObtaRo.CustomTable), typeof(ObtaRo.Android.CustomTableAndroid))]

namespace ObtaRo.Android
{
    public class CustomTableAndroid : ViewRenderer, CustomTable.IRenderer
    {
        protected override void Dispose(bool disposing)
        {
            // Title controls have ToggleVisibility attached in makeTitle, so it is detached here. The
            // element's back-reference to this renderer is cleared before the element is disposed.
            if(disposing) {
                // Each RemoveAllViews is wrapped so that a failure while detaching children does
                // not stop the remaining fields from being released.
                if (layout != null) {
                    try {
                        layout.RemoveAllViews();
                    } catch (Exception) {}

                    layout = null;
                }
                if (table != null) {
                    try {
                        table.RemoveAllViews();
                    } catch (Exception) {}

                    table = null;
                }
                rows.Clear();
                rows = null;
                if (title != null) {
                    try {
                        title.RemoveAllViews();
                    } catch (Exception) {}

                    title = null;
                }
                foreach (View v in titleControls) {
                    v.Click -= ToggleVisibility;
                }
                titleControls.Clear();
                titleControls = null;
                if (titleView != null) {
                    titleView = null;
                }
                toBePlaced.Clear();
                toBePlaced = null;
                views.Clear();
                views = null;
                if (glossaryView != null) {
                    glossaryView = null;
                }    
                // Element is read before base.Dispose, so the element can still be reached here.
                if (Element != null) {
                    CustomTable ctv = (CustomTable)Element;
                    ctv.PlatformRenderer = null;
                    ctv.Dispose();
                }
            }
            // The base renderer is disposed only after this renderer's own views and lists have
            // been dropped.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lets a plain TextView serve as the element's ILabelItem, so shared code can recolour a
        /// label's background with a Forms colour.
        /// </summary>
        public class LabelItemAndroid : TextView, CustomTable.ILabelItem
        {
            public LabelItemAndroid(Context a) : base(a) {}

            public void SetBackColor(Xamarin.Forms.Color color)
            {
                this.SetBackgroundColor(color.ToAndroid());
            }
        }

        /// <summary>
        /// Tappable counterpart of LabelItemAndroid. GetWidget uses it for labels that carry
        /// glossary text.
        /// </summary>
        public class TapLabelItemAndroid : TapTextView, CustomTable.ILabelItem
        {
            public TapLabelItemAndroid(Context a) : base(a) {}

            public void SetBackColor(Xamarin.Forms.Color color)
            {
                this.SetBackgroundColor(color.ToAndroid());
            }
        }

        private RelativeLayout layout;
        private TableLayout table;
        private RelativeLayout title;
        /// <summary>
        /// Holds the same TableRow objects that ProcessTable adds to table, in row order.
        /// </summary>
        private List<TableRow> rows;
        /// <summary>
        /// Id of the view that the table is placed below. makeTitle sets it to the divider line's
        /// id when there is a title. Without a title it keeps its default value.
        /// </summary>
        private int TitleId;
        /// <summary>
        /// Fixed id for the TableLayout so that it can be referenced by RelativeLayout rules.
        /// </summary>
        private int TableId = 16;

        /// <summary>
        /// Pairs an overlay widget (Place), which lives directly in the root layout, with the
        /// placeholder cell (Anchor) in a table row that it covers. updateView uses the anchor's
        /// row and column to compute the overlay's margins.
        /// </summary>
        private struct PlaceCells {
            public View Anchor;
            public View Place;

            public PlaceCells(View place, View anchor)
            {
                Anchor = anchor;
                Place = place;
            }
        }

        /// <summary>
        /// Running id counter. Every title, cell, placeholder and widget view takes the next value,
        /// so RelativeLayout rules can refer to each view separately.
        /// </summary>
        private int baseId = 256;
        /// <summary>
        /// Multiplier from Forms units to pixels, taken from AppGeneral.Instance.Scale when the
        /// layout is built. For example, a padding of 8 with a factor of 2 gives 16-pixel margins.
        /// </summary>
        private double factor = 1.0;
        private List<View> titleControls = new List<View>();
        /// <summary>
        /// Every overlay created by ProcessTable, kept so that updateView can reposition it and
        /// ToggleVisibility can show or hide it along with the table.
        /// </summary>
        private List<PlaceCells> toBePlaced = new List<PlaceCells>();
        private List<View> views;

        private TextView titleView;
        /// <summary>
        /// The glossary note that is currently shown, if any. GetWidget replaces it on each
        /// glossary tap, and HideGlossary hides it.
        /// </summary>
        public TextView glossaryView;

        public CustomTableAndroid() : base()
        {
            views = new List<View>();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            // Captured before the base call so that the native views are built only on the first
            // element assignment. Later element changes leave the existing layout in place.
            bool createLayout = layout == null;

            base.OnElementChanged(e);

            if(createLayout && e.NewElement != null) {
                // factor must be set before makeTitle and ProcessTable, because both scale margins
                // and sizes by it.
                factor = AppGeneral.Instance.Scale;
			    layout = new RelativeLayout(Context);
                layout.SetClipChildren(false);
        		SetNativeControl(layout);
                // The title goes in first because the table's layout rules refer to TitleId, which
                // makeTitle sets.
                makeTitle();
                rows = new List<TableRow>();
                table = new TableLayout(Context);
                RelativeLayout.LayoutParams tableParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);
                table.Id = TableId;
                tableParams.AddRule(LayoutRules.Below, TitleId);
                tableParams.AddRule(LayoutRules.AlignLeft, TitleId);
                layout.AddView(table, tableParams);
                // ProcessTable fills the rows and registers overlays. updateView then needs the
                // populated table in order to place those overlays and measure the height.
                ProcessTable();
                updateView();
            }
        }

        /// <summary>
        /// Draws the expand indicator as the title's background. When open, the triangle points
        /// down, with points (0,o), (b/2,b+o) and (b,o). When closed, it points right. At a Scale
        /// of 2 the base b is 20 pixels, and the offset o is 20 when open or 10 when closed.
        /// TrianglePlot resizes the shape again when it draws.
        /// </summary>
        private void setTitleDrawable(bool open)
        {
            float triangleBase = 10.0F * (float)AppGeneral.Instance.Scale;
            float offset = open ? 10 : 5;
            offset *= (float)AppGeneral.Instance.Scale;
            CustomTable ct = (CustomTable)Element;
            Path p = new Path();
            if(open) {
                p.MoveTo(0, offset);
                p.LineTo(triangleBase/2, triangleBase + offset);
                p.LineTo(triangleBase, offset);
                p.LineTo(0, offset);
            } else {
                p.MoveTo(0, offset);
                p.LineTo(0, triangleBase + offset);
                p.LineTo(triangleBase/2, offset + triangleBase/2);
                p.LineTo(0, offset);
            }
            ShapeDrawable ts = new TrianglePlot(new global::Android.Graphics.Drawables.Shapes.PathShape(p, triangleBase, triangleBase), ct.TitleColor.ToAndroid(), open);
            titleView.SetBackgroundDrawable(ts);
        }

        private void makeTitle()
        {
            CustomTable ct = (CustomTable)Element;
            // Gives the element a reference back to this renderer. Dispose clears it again.
            ct.PlatformRenderer = this;
            title = new RelativeLayout(Context);
            title.Id = TitleId;
            // With no title, an empty placeholder layout is pinned top-left and the method
            // returns. In that case titleView stays null and titleControls stays empty, so
            // updateView adds no title height.
            if(ct.Title == null) {
                RelativeLayout.LayoutParams embl = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                embl.AddRule(LayoutRules.AlignParentTop);
                embl.AddRule(LayoutRules.AlignParentLeft);
                layout.AddView(title, embl);
                return;
            }
            titleView = new TextView(Context);
            titleView.Id = baseId++;
            titleView.SetTextSize(global::Android.Util.ComplexUnitType.Dip, 20);
            // The leading spaces leave room for the triangle, which is drawn as the background at
            // the left edge of the text.
            titleView.Text = "    " + ct.Title;
            titleView.SetTextColor(ct.TitleColor.ToAndroid());
            setTitleDrawable(true);

            RelativeLayout.LayoutParams mblvl = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);
            mblvl.AddRule(LayoutRules.AlignParentTop);
            mblvl.AddRule(LayoutRules.AlignParentLeft);
            mblvl.SetMargins((int)(ct.Contents.Padding * factor), (int)(ct.Contents.Padding * factor), (int)(ct.Contents.Padding * factor), (int)(ct.Contents.Padding * factor));
            layout.AddView(titleView, mblvl);

            // A 2-pixel line in the title colour under the title text. Its id becomes TitleId, so
            // the table sits directly below this line.
            View hd = new View(Context);
            hd.Id = baseId++;
            hd.SetBackgroundColor(ct.TitleColor.ToAndroid());
            RelativeLayout.LayoutParams hlvl = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, 2);
            hlvl.AddRule(LayoutRules.Below, titleView.Id);
            hlvl.AddRule(LayoutRules.AlignParentLeft);
            layout.AddView(hd, hlvl);
            TitleId = hd.Id;
            // Both title views are counted in titleControls, so updateView adds both of their
            // heights when it offsets overlays.
            titleControls.Add(titleView);
            titleControls.Add(hd);

            // Tapping the title toggles the table only when the element allows expanding.
            // Otherwise the title is static.
            if(ct.Expand) {
                 titleView.Click += ToggleVisibility;
                hd.Click += ToggleVisibility;
            }
        }

        /// <summary>
        /// Public entry point used to toggle from outside a click. Exceptions are logged, not
        /// thrown.
        /// </summary>
        public void ToggleShown()
        {
            try {
                ToggleVisibility(null, null);
            } catch (Exception) {AppGeneral.ConsoleOutS("Exception during ToggleShown");}
        }

        private void ToggleVisibility(object sender, EventArgs e)
        {
            try {
                // Overlays are not children of the table, so each one is toggled separately to
                // follow the table's state.
                table.Visibility = (table.Visibility == ViewStates.Visible) ? ViewStates.Gone : ViewStates.Visible;
                foreach (PlaceCells pc in toBePlaced) {
                    pc.Place.Visibility = (pc.Place.Visibility == ViewStates.Visible) ? ViewStates.Gone : ViewStates.Visible;
                }
                // The layout is re-measured so that HeightRequest reflects the collapsed or
                // expanded size.
                updateView();
                CustomTable ctb = (CustomTable)Element;
                if (ctb.Title != null) {
                    // The indicator is redrawn from the new table state: it points down when
                    // visible and right when gone.
                    setTitleDrawable(table.Visibility == ViewStates.Visible);
                    titleView.Text = "    " + ctb.Title;
                }
                // Tells the element whether the table is now shown.
                ctb.OnShown(table.Visibility == ViewStates.Visible);
            } catch (Exception) {AppGeneral.ConsoleOutS("Exception during hide");}
         }

        /// <summary>
        /// Positions the overlays and updates the element's height. For each overlay, top is the
        /// sum of (height + padding) over the title views, plus the heights of the rows above the
        /// anchor's row, plus one more padding. With title heights of 60 and 2, scaled padding of 8
        /// and 100 pixels of rows above, top is 68 + 10 + 100 + 8 = 186. left adds (width + 2 ×
        /// padding) for each cell before the anchor in its row.
        /// </summary>
        private void updateView()
        {
            try {
            CustomTable ctb = (CustomTable)Element;
            // The layout must be measured first, because the loop reads MeasuredHeight and
            // MeasuredWidth.
            layout.Measure(LayoutParams.MatchParent, LayoutParams.MatchParent);
            foreach (PlaceCells pc in toBePlaced) {
                int top = 0;
                foreach (View v in titleControls) {
                    top += v.MeasuredHeight + (int)(ctb.Contents.Padding * factor);
                }
                TableRow tr = (TableRow) pc.Anchor.Parent;
                for (int row = 0; row < table.ChildCount; row++) {
                    TableRow rw = (TableRow) table.GetChildAt(row);
                    if (rw != null) {
                        if (rw == tr) break;
                        top += rw.MeasuredHeight;
                    }
                }
                top += (int)(ctb.Contents.Padding * factor);
                int left = 0;
                for (int col = 0; col < tr.ChildCount; col++) {
                    View tc = tr.GetChildAt(col);
                    if (tc != null) {
                        if(tc == pc.Anchor) break;
                        left += tc.MeasuredWidth + (int)(ctb.Contents.Padding * 2 * factor);
                    }
                }
                RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams)pc.Place.LayoutParameters;
                lp.LeftMargin = left;
                lp.TopMargin = top;
                pc.Place.LayoutParameters = lp;
            }
            // The layout is measured again after the margins change, so the height below includes
            // the moved overlays.
            layout.Measure(LayoutParams.MatchParent, LayoutParams.MatchParent);
            // The pixel height is converted back to Forms units. 10 more units are added when a
            // title is shown.
            Element.HeightRequest = (layout.MeasuredHeight/factor) + ((ctb.Title == null) ? 0 : 10);
            // The flag is cleared before the hide is scheduled, so the delayed hide is requested
            // only on the first pass.
            if(ctb.InitiallyHidden) {
                 ctb.InitiallyHidden = false;
                ctb.HideAfterDelay(500);
            }
            } catch (Exception) {AppGeneral.ConsoleOutS("Exception during updateView");}
        }

        /// <summary>
        /// Builds one TableRow per content row. Each cell falls into one of three cases. A cell
        /// with active placed content gets a blank placeholder sized to the cell, and the placed
        /// widget is laid over it in the root layout. An unused cell gets a blank spacer. Any other
        /// cell gets its own widget. A cell's ColSpan skips the columns it covers.
        /// </summary>
        private void ProcessTable()
        {
			CustomTable ct = (CustomTable)Element;

            for (int row = 0; row < ct.Contents.Rows; row++) {
                TableRow tr = new TableRow(this.Context);
                for (int col = 0; col < ct.Contents.Cols; col++) {
                    // Half the padding goes on each side of a cell. Row 0 also gets TopPad. For
                    // example, with a padding of 10, a factor of 1.5 and a TopPad of 4, gap =
                    // (int)7.5 = 7 and row 0's top = 7 + 6 = 13.
                    var top = (int)((double)ct.Contents.Padding * factor / 2.0) + (int)((row == 0 ? (double)ct.TopPad : 0) * factor);
                    var gap = (int)((double)ct.Contents.Padding * factor / 2.0);
                    CustomTable.CellContents cell = ct.Contents.cellContents[col, row];
                    CustomTable.CellContents placed = ct.Contents.placedContents[col, row];
                    RelativeLayout.LayoutParams plvcp = null;
                    View v2 = null;
                    TableRow.LayoutParams lpcp = null;
                    View v = null;

                    if (placed != null && !placed.Unused) {
                        v = new View(this.Context);
                        v.Id = baseId; baseId++;
                        lpcp = new TableRow.LayoutParams((int)((cell.Width)*factor), (int)((cell.Height)*factor));
                        (lpcp).SetMargins(gap, top, gap, gap);
                        lpcp.Column = col;
                        // The cell's _Platform points at the placeholder, not at the overlay
                        // widget. The overlay is stored on the placed contents further down.
                        cell._Platform = v;
                        v2 = GetWidget(placed);
                    } else if (cell.Unused) {
                         v = new View(this.Context);
                         v.Id = baseId; baseId++;
                         lpcp = new TableRow.LayoutParams((int)((cell.Width)*factor), (int)((cell.Height)*factor));
                        (lpcp).SetMargins(gap, top, gap, gap);
                        lpcp.Column = col;
                        cell._Platform = v;
                    } else {
                        v = GetWidget(cell);
                        if(v != null) {
                            // AutoSize maps to WrapContent in either dimension. Other sizes are
                            // scaled to pixels.
                            lpcp = new TableRow.LayoutParams((cell.Width == CustomTable.AutoSize ? LinearLayout.LayoutParams.WrapContent : (int)(cell.Width * factor)), (cell.Height == CustomTable.AutoSize ? LinearLayout.LayoutParams.WrapContent : (int)(cell.Height * factor)));
  						    // Text cells always use the cell's scaled width and wrap their height,
  						    // replacing the sizing above.
  						    if(v is TextView) lpcp = new TableRow.LayoutParams((int)(cell.Width * factor), TableRow.LayoutParams.WrapContent);
                            lpcp.Span = cell.ColSpan;
                            lpcp.Column = col;
                            // Text cells skip horizontal gravity here, because GetWidget already
                            // centres the text inside the TextView.
                            if((cell.Content.HCentre && !(v is TextView))) lpcp.Gravity = GravityFlags.CenterHorizontal;
                            if(cell.Content.VCentre) {
                                if(cell.Content.HCentre) lpcp.Gravity = GravityFlags.Center;
                                else lpcp.Gravity = GravityFlags.CenterVertical;
                            }
							cell._Platform = v;
                            lpcp.SetMargins(gap, top, gap, gap);
                        }
                    }

                    // Advancing col by ColSpan - 1 means the loop's own increment lands on the
                    // first column after the span. A span of 3 at column 1 moves on to column 4.
                    if (cell.ColSpan > 1) {
                        col += cell.ColSpan - 1;
                    }

                    if (v != null && lpcp != null) {      
                        tr.AddView(v, lpcp);
                    }

                    if (v2 != null) {
                        // The overlay is sized from the placed contents, while its placeholder was
                        // sized from the underlying cell.
                        plvcp = new RelativeLayout.LayoutParams((placed.Width == CustomTable.AutoSize ? RelativeLayout.LayoutParams.WrapContent : (int)(placed.Width * factor)), (placed.Height == CustomTable.AutoSize ? RelativeLayout.LayoutParams.WrapContent : (int)(placed.Height * factor)));
                        placed._Platform = v2;
                        plvcp.SetMargins(gap, top, gap, gap);
                        // It is aligned to the placeholder's id, and it is also recorded in
                        // toBePlaced, where updateView later sets explicit margins from the
                        // measured row and column sizes.
                        plvcp.AddRule(LayoutRules.AlignTop, v.Id);
                        plvcp.AddRule(LayoutRules.AlignLeft, v.Id);
                        layout.AddView(v2, plvcp);
                        toBePlaced.Add(new PlaceCells(v2, v));
                    }
                    
                }
                TableLayout.LayoutParams lp = new TableLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                table.AddView(tr, lp);
                rows.Add(tr);
            }
        }

        /// <summary>
        /// Creates the native view for one cell's content by its item type. The view is a coloured
        /// block, a label, a hosted Forms control's renderer, or an image. Each view takes the next
        /// id and gets a click handler. The handler first calls the item's onClick. For items with
        /// glossary text, it then shows a note view near the tapped cell.
        /// </summary>
        private View GetWidget(CustomTable.CellContents contents)
        {
			CustomTable ct = (CustomTable)Element;
            CustomTable.Item item = contents.Content;
            View v = null;
            if(contents.Content is CustomTable.BlockItem) {
                CustomTable.BlockItem b = (CustomTable.BlockItem)contents.Content;
                v = new View(this.Context);
                v.SetBackgroundColor(b.Background.ToAndroid());
            } else if(contents.Content is CustomTable.LabelItem) {
                CustomTable.LabelItem li = (CustomTable.LabelItem)contents.Content;
                TextView tcv = null;
                // Labels with glossary text use the tappable TextView subclass. Other labels use
                // the plain one.
                if(li.GlossaryInfo == null) {
                    tcv = new LabelItemAndroid(this.Context);
                } else {
                    tcv = new TapLabelItemAndroid(this.Context);
                }

                tcv.TextSize = (float)li.Size;
                tcv.Typeface = GetFont("MuseoSans-500");
                tcv.SetTextColor(li.LabelColor.ToAndroid());
                tcv.SetBackgroundColor(li.BackColor.ToAndroid());
                if(contents.Content.HCentre) {
                    tcv.Gravity = GravityFlags.CenterHorizontal;
                }
                string formattedText = li.Text;
                // Bold is expressed as markup, so it takes effect when formatHTML renders the
                // string.
                if(li.Bold) {
                    formattedText = "<b>" + formattedText + "</b>";
                }
                LabelPlusRenderer.formatHTML(formattedText, tcv, li.LabelColor.ToAndroid());
                if(li.Underline != Xamarin.Forms.Color.Default) {
                    ControlledUnderlineSpan uls = new ControlledUnderlineSpan(li.Underline);
                    global::Android.Text.SpannableStringBuilder ssb = new global::Android.Text.SpannableStringBuilder(tcv.TextFormatted);
                    int start = 0;
                    int length = ssb.Length();
                    // With no UnderlineItem the whole text is underlined; otherwise only the first
                    // occurrence of that substring is.
                    if(li.UnderlineItem != null) {
                        start = tcv.Text.IndexOf(li.UnderlineItem);
                        length = li.UnderlineItem.Length;
                    }
                    ssb.SetSpan(uls, start, start + length, global::Android.Text.SpanTypes.InclusiveInclusive);
                    tcv.TextFormatted = ssb;
                }
                v = tcv;
            } else if(contents.Content is CustomTable.XFItem) {
                CustomTable.XFItem xf = (CustomTable.XFItem)contents.Content;
                v = (View)RendererFactory.GetRenderer(xf.XFControl);
                // The hosted control is sized to the cell's Forms size. Scaling happens later,
                // through the table's layout parameters.
                xf.XFControl.HeightRequest = contents.Height;
                xf.XFControl.WidthRequest = contents.Width;
            } else if(contents.Content is CustomTable.ImgItem) {
                CustomTable.ImgItem image = (CustomTable.ImgItem)contents.Content;
                ImageView Iv = new ImageView(this.Context);
                Iv.SetScaleType(ImageView.ScaleType.FitCenter);
                global::Android.Content.Res.Resources res = this.Context.Resources;
                if (image.Source != null) {
                    // The part before the first '.' is looked up as a drawable in the app package.
                    // If no drawable has that name, identifier 0 is returned and the source is
                    // loaded as a file path instead.
                    String[] sa = image.Source.Split('.');
                    int resourceID = res.GetIdentifier(sa[0], "drawable", "org.torratia.periodictable");
                    if (resourceID == 0) {
                        Iv.SetImageURI(global::Android.Net.Uri.Parse("file://" + image.Source));
                    } else {
                        Iv.SetImageResource(resourceID);
                    }
                }
                v = Iv;
            } else if(contents.Content is CustomTable.ImgButton) {
                CustomTable.ImgButton image = (CustomTable.ImgButton)contents.Content;
                ImageView Iv = new ImageView(this.Context);
                global::Android.Content.Res.Resources res = this.Context.Resources;
                if(image.Normal != null) {
                    String[] sa = image.Normal.Split('.');
                    int resourceID = res.GetIdentifier(sa[0], "drawable", "org.torratia.periodictable");
                    if (resourceID == 0) {
                        Iv.SetImageURI(global::Android.Net.Uri.Parse("file://" + image.Normal));
                    } else {
                        Iv.SetImageResource(resourceID);
                    }
                }
                v = Iv;
            }
            // Every content type shares this id, enabling and click setup. The id is later used to
            // find the view's row when the glossary note is positioned.
            v.Id = baseId;
             baseId++;
            v.Enabled = true;
            v.Clickable = true;
            v.Click += (sender, e) => {
                contents.Content.onClick(contents.Content);
                if(item.GlossaryInfo != null) {
                    // Only one glossary note is shown at a time. The previous note is hidden and
                    // removed before a new one is created.
                    if(glossaryView != null) {
                        glossaryView.Visibility = ViewStates.Gone;
                        layout.RemoveView(glossaryView);
                        glossaryView = null;
                       }
                    glossaryView = new TextView(this.Context);
                    glossaryView.TextSize = 14f;
                    glossaryView.Typeface = GetFont("MuseoSans-500");
                    glossaryView.SetTextColor(Xamarin.Forms.Color.White.ToAndroid());
                    glossaryView.SetBackgroundColor(Xamarin.Forms.Color.Red.ToAndroid());
                    glossaryView.SetPadding((int)(4.0 * AppGeneral.Instance.Scale), (int)(12.0 * AppGeneral.Instance.Scale), (int)(4.0 * AppGeneral.Instance.Scale), (int)(12.0 * AppGeneral.Instance.Scale));
                    float padding = 4.0F * (float)AppGeneral.Instance.Scale;
                    ShapeDrawable isd = new IxneZo.CustomShapeDrawable(new global::Android.Graphics.Drawables.Shapes.RoundRectShape(new float[] {padding, padding, padding, padding, padding, padding, padding, padding}, null, null), AppGeneral.HomeBackgroundGrey.ToAndroid(), ct.TitleColor.ToAndroid(), 2.0F * (float)AppGeneral.Instance.Scale);
                    glossaryView.SetBackgroundDrawable(isd);
                    LabelPlusRenderer.formatHTML(item.GlossaryInfo, glossaryView);
                    bool phone = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone;
                    // The note is 90% of the usable width on phones and 70% otherwise. For
                    // example, a usable width of 400 at Scale 2 on a phone gives 720 pixels.
                    RelativeLayout.LayoutParams derl = new RelativeLayout.LayoutParams((int)(AppGeneral.Instance.UsableWidth * (phone ? 0.9 : 0.7) * AppGeneral.Instance.Scale), LinearLayout.LayoutParams.WrapContent);
                    int left = (int)(8.0 * AppGeneral.Instance.Scale);
                    int top = 0;
                    // Sums the heights of the rows above the row that holds the tapped view, so
                    // the note starts near that row.
                    for (int row = 0; row < table.ChildCount; row++) {
                        TableRow tr = (TableRow) table.GetChildAt(row);
                        if (tr != null) {
                            bool found = false;
                            for(int col = 0; col < tr.ChildCount; col++) {
                                View vcol = tr.GetChildAt(col);
                                if(vcol != null && vcol.Id == v.Id) {
                                    found = true;
                                    break;
                                }
                            }
                            if(found) break;
                            top += tr.MeasuredHeight;
                        }
                    }
                    top += (int)(ct.Contents.Padding * factor);
                    // The top is clamped to leave at least 200 scaled units below it on phones, or
                    // 150 on other devices. It is then floored at 0, for views shorter than that.
                    if(top > this.Height - (int)((AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 200 : 150) * factor)) top = this.Height - (int)((AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 200 : 150) * factor);
                    if(top < 0) top = 0;
                    derl.SetMargins(left, top, left, left);
                    derl.AddRule(LayoutRules.Above, v.Id);
                    derl.AddRule(LayoutRules.AlignParentLeft);
                    glossaryView.LayoutParameters = derl;
                    layout.AddView(glossaryView, derl);
                    glossaryView.Enabled = true;
                    glossaryView.Clickable = true;
                    glossaryView.BringToFront();
                    // Tapping the note only hides it. It stays in the layout until the next
                    // glossary tap removes it.
                    glossaryView.Click += delegate(object s, EventArgs ea)
                    {
                        glossaryView.Visibility = ViewStates.Gone;
                    };
                }
            };

            return v;
        }

        /// <summary>
        /// Hides the note without removing it from the layout. The next glossary tap removes it
        /// before creating a new one.
        /// </summary>
        public void HideGlossary()
        {
            if (glossaryView != null) {
                glossaryView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Static caches, so each font file is loaded from the app assets at most once and is
        /// shared by all instances of this renderer.
        /// </summary>
        private static Typeface museo500;
        private static Typeface museo700;

        /// <summary>
        /// Returns a cached typeface for the two known font names and falls back to SansSerif for
        /// any other name.
        /// </summary>
        private static Typeface GetFont(String font)
        {
            if(font == "MuseoSans-500") {
                if (museo500 == null) {
                    museo500 = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "MuseoSans_500-webfont.ttf");
                }

                return museo500;
            } else if (font == "MuseoSans-700") {
                if (museo700 == null) {
                    museo700 = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "MuseoSans_700-webfont.ttf");
                }

                return museo700;
            } else  {
                return Typeface.SansSerif;
            }
        }
            
		/// <summary>
		/// Fills the title triangle. The shape's Paint is copied and given the title colour. At
		/// draw time, the shape is resized to 10 units when open or 15 when closed, multiplied by
		/// the app scale, and filled with that copy instead of the passed paint.
		/// </summary>
		public class TrianglePlot : ShapeDrawable
		{
		    private Paint fillpaint;
            private bool open;

			public TrianglePlot(global::Android.Graphics.Drawables.Shapes.Shape s, global::Android.Graphics.Color fill, bool open) : base(s)
			{
                fillpaint = new Paint(Paint);
				fillpaint.Color = fill;
                this.open = open;
			}

            protected override void OnDraw(global::Android.Graphics.Drawables.Shapes.Shape shape, Canvas canvas, Paint paint)
			{
                float scale = open ? 10 : 15;
				shape.Resize(scale * (float)AppGeneral.Instance.Scale, scale * (float)AppGeneral.Instance.Scale);
				shape.Draw(canvas, fillpaint);
			}
		}

        /// <summary>
        /// Span used to underline a label's text. OnClick does nothing. UpdateDrawState turns
        /// underlining on and sets the paint's link colour to the chosen colour.
        /// </summary>
        private class ControlledUnderlineSpan : global::Android.Text.Style.ClickableSpan
        {
            Xamarin.Forms.Color color;

            public ControlledUnderlineSpan(Xamarin.Forms.Color color)
            {
                this.color = color;
            }

            public override void OnClick(View widget)
            {
            }

            public override void UpdateDrawState(global::Android.Text.TextPaint ds)
            {
                ds.UnderlineText = true;
                ds.LinkColor = color.ToAndroid().ToArgb();
            }
        }
	}
}
