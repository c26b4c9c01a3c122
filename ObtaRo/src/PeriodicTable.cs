/*
 * Draws the periodic table as one ElementWidget per element on an absolute layout and turns touch
 * positions into element events. The constructor creates and registers a widget for each atomic
 * number, then RedoLayout positions the widgets from the sizes it was given. Periods 1 to 7 share
 * a grid that sits above a band of Period89Height, and that band holds periods 8 and 9. OnTouched
 * and OnDoubleTapped map a point to the first widget whose bounds contain it and raise the
 * matching event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ObtaRo
{
    public class PeriodicTable : AbsoluteLayoutA11y
    {
        double Period89Height;
        double AvailableWidth;
        double AvailableHeight;
        /// <summary>
        /// Keyed by atomic number; filled once in the constructor and read by RedoLayout and both
        /// hit tests.
        /// </summary>
        Dictionary<int, ElementWidget> ElementLookup;

        public PeriodicTable(double width, double height, double heightOf89)
        {
            AvailableWidth = width;
            AvailableHeight = height;
            Period89Height = heightOf89;

            ElementLookup = new Dictionary<int, ElementWidget>();

            foreach (int n in PeriodicTableHelper.Instance.getAllAtomicNumbers())
            {
                ElementWidget ew = new ElementWidget();
                ew.SetElement(n);
                ElementLookup.Add(n, ew);
                // Every widget starts at the origin and RedoLayout sets its real bounds; if
                // RedoLayout returns early, the widgets all stay stacked there.
                Children.Add(ew, new Point(0,0));
            }

            RedoLayout();

            // Only the first widget the enumeration yields is reported to analytics, because the
            // break ends the loop after one pass.
            foreach (ElementWidget e in ElementLookup.Values)
            {
                AnalyticsHelper.Instance.MainPageName("Main");
                AnalyticsHelper.Instance.CurrentElementSelected(e.GetElement().name);
                break;
            }
        }

        public delegate void ElementTouchedHandler(PeriodicTable table, ElementWidget widget);
        public event ElementTouchedHandler ElementTouched;

        public delegate void ElementDoubleTapHandler(PeriodicTable table, ElementWidget widget);
        public event ElementDoubleTapHandler ElementDoubleTapped;

        public void OnTouched(Point pos)
        {
            foreach (ElementWidget widget in ElementLookup.Values)
            {
                // The first widget whose bounds hold the point wins, and the search stops there
                // even when nobody subscribes. Analytics are recorded only when a handler ran.
                if (widget.Bounds.Contains(pos))
                {
                    if (ElementTouched != null)
                    {
                        ElementTouched(this, widget);
                        AnalyticsHelper.Instance.CurrentElementSelected(widget.GetElement().name);
                        AnalyticsHelper.Instance.TrackItem("Element " + widget.GetElement().name, AnalyticsHelper.AnalyticsType.Event);
                    }
                    break;
                }
            }
        }

        public void OnDoubleTapped(Point pos)
        {
            foreach (ElementWidget widget in ElementLookup.Values)
            {
                if (widget.Bounds.Contains(pos))
                {
                    if (ElementDoubleTapped != null)
                        ElementDoubleTapped(this, widget);
                    break;
                }
            }
        }

        void RedoLayout()
        {
            if (Period89Height == 0 || AvailableWidth <= 0 || AvailableHeight <= 0)
                return;

            double hpad = HorizontalPadding(AvailableWidth);
            // This is the number of squares across this table
            int tableColumnWidthInCells = 17;
            // With width 360, HorizontalPadding gives 2.1176 and tiles are (360 - 36) / 18 = 18
            // wide, spaced 20.1176 apart. Column 17 then ends at exactly 360, so 17 gaps and 18
            // tiles fill the width.
            double tileWidth = (AvailableWidth - hpad * tableColumnWidthInCells ) / ( tableColumnWidthInCells + 1);
            double tileHSpacing = tileWidth + hpad;

            double p67height = AvailableHeight - Period89Height;

            double bHeight = Period89Height;
            double aHeight = p67height;
            double heightPer = p67height / 7;
            double halfTall = bHeight / 2;
            // With height 300 and Period89Height 60, the main block gets 240, and 240 / 7 = 34.3
            // loses to 60 / 2 = 30, so tiles are 30 tall. vertPad is max(1, 3) × 9/8 = 3.375,
            // which leaves 26.625 of drawn height and font sizes of 8.875 and 5.92.
            double tileHeight = Math.Min(heightPer, halfTall);
            double vertPad = Math.Max(1.0, tileHeight / 10.0);
            vertPad = vertPad * 9.0 / 8;
            double tileVSpacing = tileHeight - vertPad;
            double symbolSize = (tileVSpacing * 3) / 9;
            double atomicNumberSize = (tileVSpacing * 2) / 9;

            foreach (int n in PeriodicTableHelper.Instance.getAllAtomicNumbers())
            {
                int period = PeriodicTableHelper.Instance.getPeriod(n);
                // Groups are 1-based, but layout columns are 0-based.
                int group = PeriodicTableHelper.Instance.getGroup(n) - 1;
                int period0 = period - 1;
                ElementWidget ew = ElementLookup[n];
                // Continuing the example, period 1 lands at 240 - 7 × 30 = 30 and period 7 at 210,
                // so the main block ends at aHeight. Periods 8 and 9 are placed from the bottom at
                // 243.375 and 273.375, one vertPad below their grid lines.
                if (period < 8)
                {
                    AbsoluteLayout.SetLayoutBounds(ew, new Rectangle(new Point(group * tileHSpacing, aHeight - ((7 - period0) * tileHeight)), new Size(tileWidth, tileVSpacing)));
                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(ew, new Rectangle(new Point(group * tileHSpacing, (AvailableHeight - (9 - period0) * tileHeight) + vertPad), new Size(tileWidth, tileVSpacing)));
                }
                ew.SetFontSizes(symbolSize, atomicNumberSize);
            }
        }

        /// <summary>
        /// width / GroupMax is the tile width if 18 tiles shared the row. A tenth of it, at least
        /// 1, is scaled by 18/17 so that 17 gaps take up the padding that 18 would.
        /// </summary>
        public static double HorizontalPadding(double width)
        {
            double mtileWidth = width / PeriodicTableHelper.GroupMax;
            return Math.Max(1.0, mtileWidth / 10.0) * PeriodicTableHelper.GroupMax / 17.0;
        }
    }
}
