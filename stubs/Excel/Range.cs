// Stand-in for Excel's Range: a block of one sheet's cells, with their values and formats.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public partial class Range
    {
        internal Worksheet Sheet;
        internal int R1, C1, R2, C2;
        private int mode;

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, int mode = 0)
        {
            this.Sheet = sheet;
            this.R1 = r1;
            this.C1 = c1;
            this.R2 = r2;
            this.C2 = c2;
            this.mode = mode;
        }

        private int RowSpan
        {
            get { return this.R2 - this.R1 + 1; }
        }

        private int ColSpan
        {
            get { return this.C2 - this.C1 + 1; }
        }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = this.R1 + Convert.ToInt32(RowIndex) - 1, col = this.C1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(this.Sheet, row, col, row, col);
            }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        public object Value2
        {
            get
            {
                if (this.RowSpan == 1 && this.ColSpan == 1)
                {
                    return this.ValueAt(this.R1, this.C1);
                }
                object[,] values = (object[,])Array.CreateInstance(typeof(object), new int[] { this.RowSpan, this.ColSpan }, new int[] { 1, 1 });
                for (int r = 1; r <= this.RowSpan; r++)
                {
                    for (int c = 1; c <= this.ColSpan; c++)
                    {
                        values[r, c] = this.ValueAt(this.R1 + r - 1, this.C1 + c - 1);
                    }
                }
                return values;
            }
            // An array is written in full from the top-left corner whatever this range's size,
            // unlike Excel, which fills exactly the range.
            set
            {
                object[,] values = value as object[,];
                int rows = values == null ? this.RowSpan : values.GetLength(0), cols = values == null ? this.ColSpan : values.GetLength(1);
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        object v = values == null ? value : values[values.GetLowerBound(0) + r, values.GetLowerBound(1) + c];
                        this.Sheet.Cell(this.R1 + r, this.C1 + c, true).Value = Normalize(v);
                    }
                }
            }
        }

        private static object Normalize(object value)
        {
            if (value == null || value is DBNull || "".Equals(value))
            {
                return null;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToOADate();
            }
            return value is string || value is bool ? value : Convert.ToDouble(value);
        }

        private object ValueAt(int row, int col)
        {
            Cell cell = this.Sheet.Cell(row, col, false);
            return cell == null ? null : cell.Value;
        }

        /// <summary>
        /// The text is the raw value converted to a string, ignoring any number format, unlike
        /// Excel, which returns the displayed text.
        /// </summary>
        public object Text
        {
            get { return Convert.ToString(this.ValueAt(this.R1, this.C1)); }
        }

        public int Row
        {
            get { return this.R1; }
        }

        public int Column
        {
            get { return this.C1; }
        }

        public Range Rows
        {
            get { return new Range(this.Sheet, this.R1, this.C1, this.R2, this.C2, 1); }
        }

        public Range Columns
        {
            get { return new Range(this.Sheet, this.R1, this.C1, this.R2, this.C2, 2); }
        }

        public int Count
        {
            get { return this.mode == 1 ? this.RowSpan : this.mode == 2 ? this.ColSpan : this.RowSpan * this.ColSpan; }
        }

        public Range EntireRow
        {
            get { return new Range(this.Sheet, this.R1, 1, this.R2, Worksheet.MaxCol); }
        }

        public Range EntireColumn
        {
            get { return new Range(this.Sheet, 1, this.C1, Worksheet.MaxRow, this.C2); }
        }

        public object get_Item(object RowIndex, object ColumnIndex)
        {
            int i = Convert.ToInt32(RowIndex) - 1;
            if (this.mode == 1)
            {
                return new Range(this.Sheet, this.R1 + i, this.C1, this.R1 + i, this.C2);
            }
            if (this.mode == 2)
            {
                return new Range(this.Sheet, this.R1, this.C1 + i, this.R2, this.C1 + i);
            }
            return this[RowIndex, ColumnIndex];
        }

        /// <summary>
        /// Nothing is resized here, and the call always returns true, unlike Excel, which fits the
        /// row heights or column widths to their contents.
        /// </summary>
        public object AutoFit()
        {
            return true;
        }
    }
}
