/*
 * Draws one periodic-table cell: a symbol label over a number label, a fill rising from the
 * bottom, and an overlay that carries a border. SetElement loads an ElementSummary, subscribes to
 * its redraw event and calls UpdateAppearance. UpdateAppearance builds an AnimationTarget of
 * colours and a fill fraction for the given mode. Most modes apply that target at once; trend
 * modes animate to it unless the element is in group mode. AnimationTarget.ApplyToWidget writes
 * the label, fill and background colours and the fill fraction, and ElementWidgetColours supplies
 * the per-group palette.
 */
using GC_XamarinLib;
using Xamarin.Forms;

namespace ObtaRo
{
    public class ElementWidget : RelativeLayout
    {
        /// <summary>
        /// Set by SetElement and read by UpdateAppearance for the palette lookups, so it must be
        /// assigned before the first redraw.
        /// </summary>
        public  int AtomicNumber;

        public static Color ColourHistoryStateOff = Color.FromHex("ead3a5");
        public static Color ColourHistoryStateOn  = Color.FromHex("db7629");
        public static Color ColourMatterStateGas  = Color.FromHex("abd950");
        public static Color ColourMatterStateLiquid = Color.FromHex("3EA5E4");
        public static Color ColourMatterStateSolid = Color.FromHex("BEEAFD");
        /// <summary>
        /// Grey used where no value is known: an unknown matter state, a trend value of -1, and the
        /// case in setMetalloid for atomic numbers 113 to 118.
        /// </summary>
        public static Color ColourMatterStateUnknown = AppGeneral.ButtonBackgroundGrey.WithLuminosity(0.3);

        private LabelPlus Name;
        private LabelPlus Number;
        private AbsoluteLayout TrendFill;
        private Metalloid metalloid;
        /// <summary>
        /// Fraction from 0 to 1 of the cell height that TrendFill covers. The layout lambdas read
        /// it only when layout is recomputed, so ApplyToWidget calls UpdateChildrenLayout after
        /// changing it.
        /// </summary>
        private double TrendFactor;
        private ElementSummary element;

        /// <summary>
        /// Last height passed to SetHeight. It starts at 0, so a call with height 0 changes
        /// nothing.
        /// </summary>
        private double AlreadySizedForHeight;

        /// <summary>
        /// Start and end of the running trend animation; AnimateTo replaces both on each call and
        /// the animation callback reads them every frame.
        /// </summary>
        private AnimationTarget AnimationStart;
        private AnimationTarget AnimationEnd;

        public ElementSummary GetElement() {
            return element;
        }

        /// <summary>
        /// Mode taken from the element in SetElement. Redraw events pass their own mode and do not
        /// update this field.
        /// </summary>
        private RenderingMode Rendering = RenderingMode.Normal;

        public ElementWidget ()
        {
            // The placeholder text shows until SetElement replaces it.
            Name = new LabelPlus { 
                Text = "He", 
                XAlign = TextAlignment.Center, 
                YAlign = TextAlignment.Center,
                FontFamily = "MuseoSans-700",
            };

            Number = new LabelPlus {
                Text = "1", 
                XAlign = TextAlignment.Center, 
                YAlign = TextAlignment.Center,
                FontFamily = "MuseoSans-700",
                A11yDefault = false
            };
            TrendFill = new AbsoluteLayout ();

            metalloid = new Metalloid ();
            metalloid.BackgroundColor = Color.Transparent;

            // TrendFill is anchored to the bottom. With height 90 and TrendFactor 0.25, its top is
            // at 67.5 and its height is 22.5. It is added first, so the labels and the overlay
            // draw over it.
            this.Children.Add(TrendFill,
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) =>{ return parent.Height * (1 - TrendFactor); }),
                    RelativeConstraint.layout_match_parent_width(),
                    Constraint.RelativeToParent((parent) =>{ return parent.Height * TrendFactor; })
                );
            // Name takes the top two thirds, e.g. 60 of a 90-high cell. Number is placed below it
            // and takes the remaining third, 30.
            this.Children.Add (Name, 
                    Constraint.Constant (0), 
                    Constraint.Constant (0), 
                    RelativeConstraint.layout_match_parent_width (),
                    Constraint.RelativeToParent ((parent) =>{ return parent.Height * 6/9; })
                );
            this.Children.Add (Number,
                    Constraint.Constant (0),
                    RelativeConstraint.layout_below (Name),
                    RelativeConstraint.layout_match_parent_width (),
                    Constraint.RelativeToParent ((parent) =>{ return parent.Height * 3/9; })
                );
            // Added last, so it covers the whole cell above the other children.
            this.Children.Add (metalloid,
                    Constraint.Constant (0),
                    Constraint.Constant (0),
                    RelativeConstraint.layout_match_parent_width (),
                    RelativeConstraint.layout_match_parent_height ()
                );
        }

        /// <summary>
        /// Sets the sizes directly without touching AlreadySizedForHeight, so a later SetHeight
        /// with a different height overwrites them.
        /// </summary>
        public void SetFontSizes(double nameFontSize,double numberFontSize){
            Name.FontSize = nameFontSize;
            Number.FontSize = numberFontSize;
        }

        /// <summary>
        /// Each call creates a new ElementSummary and subscribes to its RedrawEvent, so the widget
        /// redraws whenever that summary raises it. AtomicNumber and element must both be set
        /// before UpdateAppearance runs, because every branch reads them through the palette
        /// lookups or setMetalloid.
        /// </summary>
        public void SetElement(int atomicNumber) {
            element = new ElementSummary (atomicNumber);
            element.RedrawEvent += HandleRedrawEvent;
            
            AtomicNumber = atomicNumber;
            Name.Text = element.symbol;
            Name.A11y = element.name;
            Number.Text = atomicNumber.ToString ();
            Rendering = element.CurrentMode;
            
            UpdateAppearance (Rendering);
        }

        /// <summary>
        /// Redraws with the mode carried by the event, not with the stored Rendering value.
        /// </summary>
        private void HandleRedrawEvent( RenderingMode mode ){
            UpdateAppearance (mode);
        }

        /// <summary>
        /// Font sizes derive from the height. For 90, Name gets AppGeneral.FontSize(30) and Number
        /// gets AppGeneral.FontSize(20). Repeated calls with the same height skip the work.
        /// </summary>
        public void SetHeight(double height){
            if (height != AlreadySizedForHeight) {
                AlreadySizedForHeight = height;
                Name.FontSize = AppGeneral.FontSize (height * 1 / 3);
                Number.FontSize = AppGeneral.FontSize (height * 2 / 9);
            }
        }

        /// <summary>
        /// For atomic numbers 113 to 118 shown as metalloids, the target's label colours switch to
        /// the unknown grey with light text, and the method returns without touching the border.
        /// Otherwise the border is set straight on the overlay, not through the target, so in trend
        /// modes it changes at once while the rest animates.
        /// </summary>
        private void setMetalloid(bool isMetalloid, AnimationTarget target) {
            bool superHeavy = element.atomic_number >= 113 && element.atomic_number <= 118;
            if (superHeavy & isMetalloid) {
                target.NameBackgroundColor = ColourMatterStateUnknown;
                target.NumberBackgroundColor = ColourMatterStateUnknown;
                target.NameTextColor = Color.White.WithLuminosity(0.65f);
                target.NumberTextColor = Color.White.WithLuminosity(0.65f);
                return;
            }
            metalloid.BorderColour = isMetalloid ? Color.White : Color.Transparent;
        }

        /// <summary>
        /// Builds a target for the mode and applies or animates it; a mode that matches no branch
        /// leaves the widget unchanged. Every branch reaches element through setMetalloid, so
        /// SetElement must run first.
        /// </summary>
        public void UpdateAppearance(RenderingMode mode) {
            if (mode == RenderingMode.Normal || mode == RenderingMode.Metaloid) {
                AnimationTarget normal = new AnimationTarget ();
                normal.NameBackgroundColor = ElementWidgetColours.getNormalElementNameBackgroundColour (AtomicNumber);
                normal.NumberBackgroundColor = ElementWidgetColours.getNormalElementNumberBackgroundColour (AtomicNumber);
                normal.NameTextColor = Color.Black;
                normal.NumberTextColor = Color.White;
                normal.TrendFillBackgroundColor = Color.Transparent;
                normal.BackgroundColor = Color.Transparent;
                // Called after the colours are set, so the super-heavy metalloid case can override
                // them.
                setMetalloid (mode == RenderingMode.Metaloid, normal);
                normal.ApplyToWidget (this);
                return;
            }

            if (mode == RenderingMode.Off) {
                AnimationTarget off = new AnimationTarget ();
                // Passing false only clears the border, so calling it before the colours are set
                // changes nothing they depend on.
                setMetalloid (false, off);
                off.NameBackgroundColor = ElementWidgetColours.getSymbolOffBackgroundColour ();
                off.NumberBackgroundColor = ElementWidgetColours.getNumberOffBackgroundColour ();
                off.NameTextColor = Color.Gray.AddLuminosity (-0.15f);
                off.NumberTextColor = Color.Gray.AddLuminosity (-0.15f);
                off.TrendFillBackgroundColor = Color.Transparent;
                off.BackgroundColor = Color.Transparent;
                off.ApplyToWidget (this);
                return;
            }

            if (mode == RenderingMode.History) {
                AnimationTarget history = new AnimationTarget ();
                setMetalloid (false, history);
                history.NameBackgroundColor = Color.Transparent;
                history.NumberBackgroundColor = Color.Transparent;
                // Only the Off history state picks the pale colour; every other state picks the
                // strong one.
                if (element.HistoryState == ElementSummary.History.Off) {
                    history.BackgroundColor = ColourHistoryStateOff;
                } else {
                    history.BackgroundColor = ColourHistoryStateOn;
                }
                history.NameTextColor = Color.Black;
                history.NumberTextColor = Color.Black;
                history.TrendFillBackgroundColor = Color.Transparent;
                history.ApplyToWidget (this);
                return;
            }

            if (mode == RenderingMode.Temperature) {
                AnimationTarget temperature = new AnimationTarget ();
                setMetalloid (false, temperature);
                temperature.NameBackgroundColor = Color.Transparent;
                temperature.NumberBackgroundColor = Color.Transparent;
                // Matter states other than gas, solid and liquid fall through to the unknown grey.
                if (element.MatterState == ElementSummary.State.Gas) {
                    temperature.BackgroundColor = ColourMatterStateGas;
                } else if (element.MatterState == ElementSummary.State.Solid) {
                    temperature.BackgroundColor = ColourMatterStateSolid;
                } else if (element.MatterState == ElementSummary.State.Liquid) {
                    temperature.BackgroundColor = ColourMatterStateLiquid;
                } else {
                    temperature.BackgroundColor = ColourMatterStateUnknown;
                }
                temperature.NameTextColor = Color.Black;
                temperature.NumberTextColor = Color.Black;
                temperature.TrendFillBackgroundColor = Color.Transparent;
                temperature.ApplyToWidget (this);
                return;
            }

            if (mode == RenderingMode.Trend || mode == RenderingMode.TrendMetaloid) {
                AnimationTarget trend = new AnimationTarget ();
                trend.NameTextColor = element.TrendFgColor;
                trend.NumberTextColor = element.TrendFgColor;
                trend.BackgroundColor = ElementWidgetColours.getNumberOffBackgroundColour ();
                trend.NameBackgroundColor = Color.Transparent;
                trend.NumberBackgroundColor = Color.Transparent;
                // Color.Default on the element means it has no trend colour, so the fill uses the
                // dark number colour of the element's group.
                trend.TrendFillBackgroundColor = (element.TrendBgColor == Color.Default)
                    ? ElementWidgetColours.getNormalElementNumberBackgroundColour (AtomicNumber)
                    : element.TrendBgColor;

                // -1 marks an unknown value, and it is captured before clamping turns it into 0.
                // Values are clamped to 0..100, so 150 gives TrendFactor 1 and 40 gives 0.4.
                bool unknownValue = element.TrendPercent == -1f;
                double percent = element.TrendPercent;
                if (percent < 0) {
                    percent = 0;
                }
                if (percent > 100) {
                    percent = 100;
                }
                trend.TrendFactor = percent / 100;

                // An unknown value shows an empty fill on the grey background with light text.
                if (unknownValue) {
                    trend.BackgroundColor = ColourMatterStateUnknown;
                    trend.NameTextColor = Color.White.WithLuminosity (0.65f);
                    trend.NumberTextColor = Color.White.WithLuminosity (0.65f);
                }
                // Called after the trend colours are chosen, so the super-heavy metalloid case can
                // replace them.
                setMetalloid (mode == RenderingMode.TrendMetaloid, trend);

                // In group mode the target is applied at once instead of animated.
                if (element.GroupMode) {
                    trend.ApplyToWidget (this);
                    return;
                }
                AnimateTo (trend);
            }
        }

        #region Animations Stuff

        /// <summary>
        /// The start is read from the widget's current colours and fill, so a call made during a
        /// running animation continues from the partly tweened state. AbortAnimation stops the old
        /// animation first. The new one runs for 600 ms at a 16 ms frame rate, with x going
        /// linearly from 0 to 1.
        /// </summary>
        private void AnimateTo( AnimationTarget target )
        {
            AnimationStart = new AnimationTarget (this);
            AnimationEnd = target;

            this.AbortAnimation ("Animate");
            this.Animate ("Animate", new Animation (
                (x) => {
                    AnimationTarget tween = AnimationTarget.Tween (AnimationStart, AnimationEnd, x);
                    tween.ApplyToWidget (this);
                }, 0, 1, Easing.Linear
                ), 16, 600
                );
        }

        /// <summary>
        /// Holds every value ApplyToWidget writes: six colours and the fill fraction. The
        /// parameterless constructor leaves all fields at their defaults, so TrendFactor is 0.
        /// </summary>
        class AnimationTarget
        {
            public Color NameBackgroundColor;
            public Color NumberBackgroundColor;
            public Color NameTextColor;
            public Color NumberTextColor;
            public Color TrendFillBackgroundColor;
            public Color BackgroundColor;
            public double TrendFactor;

		    /// <summary>
		    /// Clamps factor to 0..1 and interpolates only TrendFactor. Every colour is taken from
		    /// end, so colours jump on the first frame. With start 0.2, end 0.8 and factor 0.5, the
		    /// result is 0.5.
		    /// </summary>
		    public static AnimationTarget Tween(AnimationTarget start, AnimationTarget end, double factor){
                if (factor > 1) {
                    factor = 1;
                }
                if (factor < 0) {
                    factor = 0;
                }

                return new AnimationTarget {
                    NameBackgroundColor = end.NameBackgroundColor,
                    NumberBackgroundColor = end.NumberBackgroundColor,
                    NameTextColor = end.NameTextColor,
                    NumberTextColor = end.NumberTextColor,
                    TrendFillBackgroundColor = end.TrendFillBackgroundColor,
                    BackgroundColor = end.BackgroundColor,
                    TrendFactor = TweenDouble(start.TrendFactor, end.TrendFactor, factor)
                };
            }

            /// <summary>
            /// Interpolates each channel linearly, e.g. R going from 0.2 to 0.6 at factor 0.5 gives
            /// 0.4.
            /// </summary>
            private static Color Tween(Color start, Color end, double factor){
                return new Color(
                    TweenDouble(start.R, end.R, factor),
                    TweenDouble(start.G, end.G, factor),
                    TweenDouble(start.B, end.B, factor),
                    TweenDouble(start.A, end.A, factor)
                );
            }

            /// <summary>
            /// Factor 0 returns start and factor 1 returns end.
            /// </summary>
            private static double TweenDouble( double start, double end, double factor ){
                return start + ((end - start) * factor);
            }

            public AnimationTarget(){
            }

            /// <summary>
            /// Captures the widget's current state by reading its private children, which the
            /// nested class can reach.
            /// </summary>
            public AnimationTarget(ElementWidget widget){
                this.NameBackgroundColor = widget.Name.BackgroundColor;
                this.NumberBackgroundColor = widget.Number.BackgroundColor;
                this.NameTextColor = widget.Name.TextColor;
                this.NumberTextColor = widget.Number.TextColor;
                this.TrendFillBackgroundColor = widget.TrendFill.BackgroundColor;
                this.BackgroundColor = widget.BackgroundColor;
                this.TrendFactor = widget.TrendFactor;
            }

            /// <summary>
            /// Writes only the values that differ from the widget's current ones.
            /// </summary>
            public void ApplyToWidget( ElementWidget widget ) {
                if (widget.Name.BackgroundColor != this.NameBackgroundColor) {
                    widget.Name.BackgroundColor = this.NameBackgroundColor;
                }
                if (widget.Number.BackgroundColor != this.NumberBackgroundColor) {
                    widget.Number.BackgroundColor = this.NumberBackgroundColor;
                }
                if (widget.Name.TextColor != this.NameTextColor) {
                    widget.Name.TextColor = this.NameTextColor;
                }
                if (widget.Number.TextColor != this.NumberTextColor) {
                    widget.Number.TextColor = this.NumberTextColor;
                }
                if (widget.TrendFill.BackgroundColor != this.TrendFillBackgroundColor) {
                    widget.TrendFill.BackgroundColor = this.TrendFillBackgroundColor;
                }
                if (widget.BackgroundColor != this.BackgroundColor) {
                    widget.BackgroundColor = this.BackgroundColor;
                }
                // The layout constraints read TrendFactor only when layout runs, so the fill moves
                // only after UpdateChildrenLayout.
                if (widget.TrendFactor != this.TrendFactor) {
                    widget.TrendFactor = this.TrendFactor;
                    widget.UpdateChildrenLayout();
                }
                // The font family is reassigned on every call, whether or not anything else
                // changed.
                widget.Name.FontFamily = "MuseoSans-700";
                widget.Number.FontFamily = "MuseoSans-700";
            }
        }
#endregion

        /// <summary>
        /// Palette for normal mode: a light colour for the symbol background and a darker one for
        /// the number, chosen by period, group and atomic number.
        /// </summary>
        public class ElementWidgetColours
        {
            private static Color Number1 = Color.FromHex("B5CAD5");
            private static Color Group1 = Color.FromHex("EBBFD8");
            private static Color Group2 = Color.FromHex("FBC9E5");
            private static Color Group3 = Color.FromHex("5BC2E7");
            private static Color Lanth = Color.FromHex("BFEAEC");
            private static Color Act = Color.FromHex("A2D34D");
            private static Color Group13 = Color.FromHex("CEDC00");
            private static Color Group14 = Color.FromHex("D1A2CB");
            private static Color Group15 = Color.FromHex("B5B9BA");
            private static Color Group16 = Color.FromHex("F0B323");
            private static Color Group17 = Color.FromHex("EAB37F");
            private static Color Group18 = Color.FromHex("EADA24");

            private static Color Number1Dark = Color.FromHex("4F758B");
            private static Color Group1Dark = Color.FromHex("910048");
            private static Color Group2Dark = Color.FromHex("E31C79");
            private static Color Group3Dark = Color.FromHex("166FB9");
            private static Color LanthDark = Color.FromHex("008C95");
            private static Color ActDark = Color.FromHex("458A05");
            private static Color Group13Dark = Color.FromHex("537300");
            private static Color Group14Dark = Color.FromHex("833177");
            private static Color Group15Dark = Color.FromHex("505759");
            private static Color Group16Dark = Color.FromHex("B72A00");
            private static Color Group17Dark = Color.FromHex("BE4D00");
            private static Color Group18Dark = Color.FromHex("9D6D00");

            private static Color SymbolOffBackgroundColour = Color.FromHex("222222");
            private static Color NumberOffBackgroundColour = Color.FromHex("111111");

            /// <summary>
            /// The checks run in order. Period 8 or atomic number 57 gives Lanth; period 9 or 89
            /// gives Act. Next, atomic number 1 gives Number1, and groups 3 to 12 share one colour.
            /// Groups 1, 2 and 13 to 18 each have their own, and anything unmatched gives black.
            /// Atomic number 1 is tested before the group switch, so it gets Number1 whatever group
            /// the helper reports, unless its period is 8 or 9.
            /// </summary>
            public static Color getNormalElementNameBackgroundColour(int atomicNumber) {
                int period = PeriodicTableHelper.Instance.getPeriod(atomicNumber);
                int group = PeriodicTableHelper.Instance.getGroup(atomicNumber);

                if (period == 8 || atomicNumber == 57) {
                    return Lanth;
                }
                if (period == 9 || atomicNumber == 89) {
                    return Act;
                }

                if (atomicNumber == 1) {
                    return Number1;
                } 
                if (group >= 3 && group <= 12){
                    return Group3;
                }
                switch (group) {

                    case 1:
                        return Group1;
                    case 2:
                        return Group2;
                    case 13:
                        return Group13;
                    case 14:
                        return Group14;
                    case 15:
                        return Group15;
                    case 16:
                        return Group16;
                    case 17:
                        return Group17;
                    case 18:
                        return Group18;
                }
                return Color.Black;
            }

            /// <summary>
            /// Same order of checks as the name lookup, returning the darker colour for each case.
            /// </summary>
            public static Color getNormalElementNumberBackgroundColour(int atomicNumber) {
                int period = PeriodicTableHelper.Instance.getPeriod(atomicNumber);
                int group = PeriodicTableHelper.Instance.getGroup(atomicNumber);

                if (period == 8 || atomicNumber == 57) {
                    return LanthDark;
                }
                if (period == 9 || atomicNumber == 89) {
                    return ActDark;
                }

                if (atomicNumber == 1) {
                    return Number1Dark;
                } 
                if (group >= 3 && group <= 12){
                    return Group3Dark;
                }
                switch (group) {
                    case 1:
                        return Group1Dark;
                    case 2:    
                        return Group2Dark;
                    case 13:
                        return Group13Dark;
                    case 14:
                        return Group14Dark;
                    case 15:
                        return Group15Dark;
                    case 16:
                        return Group16Dark;
                    case 17:
                        return Group17Dark;
                    case 18:
                        return Group18Dark;
                }
                return Color.Black;
            }

            /// <summary>
            /// Returns white for every atomic number.
            /// </summary>
            public static Color getNormalElementTextColour(int atomicNumber) {
                return Color.White;
            }

            public static Color getSymbolOffBackgroundColour() {
                return SymbolOffBackgroundColour;
            }

            /// <summary>
            /// Besides off mode, this colour is also the trend-mode cell background.
            /// </summary>
            public static Color getNumberOffBackgroundColour() {
                return NumberOffBackgroundColour;
            }
        }

    }
}
