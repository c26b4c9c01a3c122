/*
 * Builds Xamarin.Forms RelativeLayout constraints from short, Android-style helper names, and
 * offers a RelativeLayout subclass that places children with them. Each RelativeConstraint method
 * wraps a lambda in Constraint.RelativeToParent or Constraint.RelativeToView. The position or size
 * is therefore recomputed from the current geometry of the parent or sibling each time the layout
 * is solved, not fixed when the method is called. GCRelativeLayout's protected Add helpers combine
 * those constraints into Children.Add calls, passing null for any width or height they leave to
 * the child's own size request.
 */
using System;
using System.Resources;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GC_XamarinLib
{
    /// <summary>
    /// Stateless factory of constraints; a result can serve as an X, Y, width or height argument,
    /// depending on which axis its formula measures. Methods taking ourWidth or ourHeight need the
    /// placed view's size as a plain number, because a constraint sees only the parent and the
    /// sibling, never the view it positions.
    /// </summary>
    public class RelativeConstraint
    {
        public static Constraint layout_below(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                // Puts the top edge directly under the sibling: a sibling at Y 10 with height 30
                // gives 40, and the padding overload with 5 gives 45.
                return sibling.Y + sibling.Height;
            });
        }
	
        public static Constraint layout_below(View view, System.Double padding)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Y + sibling.Height + padding;
            });
        }

        public static Constraint layout_match_parent_width()
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            });
        }

        /// <summary>
        /// A width of 400 with indent 20 yields 380; the indent is subtracted once, so margins on
        /// both sides need their sum passed.
        /// </summary>
        public static Constraint layout_match_parent_width(System.Double indent)  // used to reduce width for margins
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - indent;
            });
        }

        public static Constraint layout_match_width(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Width;
            });
        }

        public static Constraint layout_match_parent_height()
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            });
        }

        public static Constraint layout_match_parent_height(System.Double indent)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Height - indent;
            });
        }

        public static Constraint layout_match_height(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Height;
            });
        }

        /// <summary>
        /// Top edge that puts a view of ourHeight flush with the parent's bottom: parent 600 and
        /// ourHeight 50 give 550, and the indent overload with 10 gives 540.
        /// </summary>
        public static Constraint layout_align_parent_bottom(System.Double ourHeight)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Height - ourHeight;
            });
        }

        public static Constraint layout_align_parent_bottom(System.Double ourHeight, System.Double indent)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Height - ourHeight - indent;
            });
        }

        /// <summary>
        /// Same scheme horizontally, for an X constraint: parent 400, ourWidth 100 and indent 10
        /// give 290.
        /// </summary>
        public static Constraint layout_align_parent_right(System.Double ourWidth, System.Double indent)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - ourWidth - indent;
            });
        }

        public static Constraint layout_align_parent_right(System.Double ourWidth)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Width - ourWidth;
            });
        }

        /// <summary>
        /// Centres using the supplied size: parent height 600 and ourHeight 100 give (600 - 100) /
        /// 2 = 250. If the view's real height differs from ourHeight, it sits off centre by half
        /// the difference.
        /// </summary>
        public static Constraint layout_centerInParentHeight(System.Double ourHeight)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return (parent.Height - ourHeight) / 2;
            });
        }

        public static Constraint layout_centerInParentWidth(System.Double ourWidth)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return (parent.Width - ourWidth) / 2;
            });
        }

        /// <summary>
        /// Left edge just past the sibling's right edge: a sibling at X 20 with width 80 gives 100.
        /// </summary>
        public static Constraint layout_toRightOf(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X + sibling.Width;
            });
        }

        public static Constraint layout_toRightOf(View view, double padding)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X + sibling.Width + padding;
            });
        }

        /// <summary>
        /// Left edge chosen so that our right edge meets the sibling's left edge: sibling X 200,
        /// ourWidth 50 and padding 10 give 140.
        /// </summary>
        public static Constraint layout_toLeftOf(View view, System.Double ourWidth)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X - ourWidth;
            });
        }
        	
        public static Constraint layout_toLeftOf(View view, System.Double ourWidth, System.Double padding)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X - ourWidth - padding;
            });
        }
        	
        public static Constraint layout_alignTop(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Y;
            });
        }
        	
        public static Constraint layout_alignTop(View view, System.Double offset)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Y + offset;
            });
        }

        /// <summary>
        /// Aligns our bottom with the sibling's bottom: sibling Y 100, height 40 and ourHeight 30
        /// give 110.
        /// </summary>
        public static Constraint layout_alignBottom(View view, System.Double ourHeight)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Y + sibling.Height - ourHeight;
            });
        }

        /// <summary>
        /// Puts our bottom indent units above the sibling's top: sibling Y 100, ourHeight 30 and
        /// indent 5 give 65.
        /// </summary>
        public static Constraint layout_above(View view, System.Double ourHeight, System.Double indent)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.Y - ourHeight - indent;
            });
        }

        public static Constraint layout_alignLeft(View view)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X;
            });
        }
        	
        public static Constraint layout_alignLeft(View view, System.Double offset)
        {
            return Constraint.RelativeToView(view, (parent, sibling) =>
            {
                return sibling.X + offset;
            });
        }
    }

    /// <summary>
    /// Base for layouts that add children from code; the helpers are protected, so only subclasses
    /// can call them.
    /// </summary>
    public class GCRelativeLayout : RelativeLayout
    {
        protected void AddAt(View view, double x, double y)
        {
            // Fixed position; null width and height leave the child at its requested size.
            Children.Add(view, Constraint.Constant(x), Constraint.Constant(y), null, null);
        }

        /// <summary>
        /// x is a fraction of the parent width, not a coordinate: x 0.25 in a 400-wide parent puts
        /// the left edge at 100. A missing y becomes the top, 0.
        /// </summary>
        protected void AddAtWidth(View view, double x, Constraint y = null)
        {
            if (y == null)
                y = Constraint.Constant(0);
            Children.Add(view, Constraint.RelativeToParent((parent) => { return parent.Width * x; }), y, null, null);
        }

        protected void AddAtWidthWithWidth(View view, double x, double width, Constraint y = null)
        {
            if (y == null)
                y = Constraint.Constant(0);
            // width is a fraction as well: width 0.5 in that 400-wide parent makes the child 200
            // wide, and both values follow the parent as it resizes.
            Children.Add(view, Constraint.RelativeToParent((parent) => { return parent.Width * x; }), y, Constraint.RelativeToParent((parent) => { return parent.Width * width; }), null);
        }
        
        /// <summary>
        /// Stacks view under below and shares its left edge; the constraints read below's geometry,
        /// so moving below moves view with it.
        /// </summary>
        protected void AddBelow(View view, View below, double padding = 0)
        {
            Children.Add(view, RelativeConstraint.layout_alignLeft(below), RelativeConstraint.layout_below(below, padding), null, null);
        }

        protected void AddBelowWithWidth(View view, View below, double width, double padding = 0)
        {
            // Works as AddBelow does, but sets the width as a fraction of the parent width instead
            // of leaving it to the child.
            Children.Add(view, RelativeConstraint.layout_alignLeft(below), RelativeConstraint.layout_below(below, padding), Constraint.RelativeToParent((parent) => { return parent.Width * width; }), null);
        }
    }
}
