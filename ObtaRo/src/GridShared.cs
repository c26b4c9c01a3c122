/*
 * Small model and view types used to lay out the element grid. HeaderInfo describes one column
 * heading: its text, its relative column widths and optional category labels. From those widths
 * and GridTable's row and header sizes it derives WidthRowElement. ColumnDivider is a coloured
 * strip aligned to the left that fills the full height, with its width taken from a total.
 * ElementCategoryLabels looks up a label by index. PropertyDisplay holds the two enum types that
 * tag a heading's table kind and details kind.
 */
using Xamarin.Forms;
using SolteLin;

namespace ObtaRo
{
    public class HeaderInfo
    {
        public string Heading
        {
            get;
        }

        /// <summary>
        /// Scaled width of a row element, computed in the constructor from the widths passed to it.
        /// </summary>
        public double WidthRowElement;

        private int MinColumns;
        /// <summary>
        /// The number of entries in Widths, or the count stored at construction when Widths is
        /// null.
        /// </summary>
        private int Columns
        {
            get
            {
                if (Widths == null)
                {
                    return MinColumns;
                }
                else
                {
                    return Widths.Length;
                }
            }
        }
        public int[] Widths
        {
            get;
        }
        public ElementCategoryLabels CategoryLabels
        {
            get;
        }
        public bool HasByCategory
        {
            get
            {
                return CategoryLabels != null;
            }
        }
        public PropertyDisplay.DetailsType DetailsType
        {
            get;
        }
        public PropertyDisplay.TableType TableType
        {
            get;
        }

        public HeaderInfo(string heading, PropertyDisplay.TableType tableType, PropertyDisplay.DetailsType detailsType, params int[] widths)
        {
            Heading = heading;
            TableType = tableType;
            DetailsType = detailsType;
            MinColumns = widths.Length;
            Widths = widths;
            // The total is the sum of the relative widths; for example, widths 2, 1, 1 give 4, so
            // WidthRowElement = RowWidth / 4 × HeaderElementWidth. When no widths are given, the
            // total is 0 and the floating-point division gives infinity or NaN instead of
            // throwing.
            double totalWidth = 0;
            if (widths != null)
            {
                foreach (double width in widths)
                {
                    totalWidth = totalWidth + width;
                }
            }
            WidthRowElement = (GridTable.RowWidth / totalWidth * GridTable.HeaderElementWidth);
        }

        /// <summary>
        /// A one-column heading whose text is the label at consolidatedIndex. The single width of 1
        /// makes WidthRowElement equal to RowWidth × HeaderElementWidth.
        /// </summary>
        public HeaderInfo(ElementCategoryLabels labels, PropertyDisplay.TableType tableType, PropertyDisplay.DetailsType detailsType, int consolidatedIndex, int totalNb)
             : this(labels.LabelSingle(consolidatedIndex), tableType, detailsType, 1)
        {
            CategoryLabels = labels;
        }
    }

    public class ColumnDivider : BoxView
    {
        /// <summary>
        /// The strip is sized only by total. Start alignment keeps it at the left edge, and Fill
        /// stretches it to the full height.
        /// </summary>
        public ColumnDivider(Color colour, double total, double width)
        {
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Fill;
            BackgroundColor = colour;
            WidthRequest = total;
        }

        /// <summary>
        /// Changes the strip's width after creation, for example when the column layout changes.
        /// </summary>
        public void Reset(double total, double width)
        {
            WidthRequest = total;
        }
    }

    /// <summary>
    /// The category labels of a HeaderInfo, one per consolidated index.
    /// </summary>
    public class ElementCategoryLabels
    {
        private readonly string[] labels;

        public ElementCategoryLabels(params string[] labels)
        {
            this.labels = labels;
        }

        /// <summary>
        /// An index outside the range of labels given to the constructor throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string LabelSingle(int index)
        {
            return labels[index];
        }
    }

    /// <summary>
    /// The kinds of table and detail a HeaderInfo is for.
    /// </summary>
    public class PropertyDisplay
    {
        public enum DetailsType { }
        public enum TableType { }
    }
}
