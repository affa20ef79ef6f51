// Stand-in for Excel's cell formats and for editing a Range: insert, delete, copy, paste, merge.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    public partial class Range
    {
        /// <summary>
        /// Positions come from a fixed 48 points per column and 15 per row, so ColumnWidth and
        /// RowHeight set here never change Left, Top, Width or Height, unlike Excel.
        /// </summary>
        public object Left
        {
            get { return (this.C1 - 1) * 48.0; }
        }

        public object Top
        {
            get { return (this.R1 - 1) * 15.0; }
        }

        public object Width
        {
            get { return this.ColSpan * 48.0; }
        }

        public object Height
        {
            get { return this.RowSpan * 15.0; }
        }

        public Interior Interior
        {
            get { return new Interior(this); }
        }

        public Font Font
        {
            get { return new Font(this); }
        }

        public Borders Borders
        {
            get { return new Borders(this, 7, 8, 9, 10); }
        }

        public object NumberFormatLocal
        {
            get { return this.GetFormat("NumberFormatLocal"); }
            set { this.SetFormat("NumberFormatLocal", value); }
        }

        /// <summary>
        /// RowHeight and ColumnWidth are kept per cell of this range, not for whole rows or columns
        /// as in Excel, so other cells in the same row or column still read null.
        /// </summary>
        public object RowHeight
        {
            get { return this.GetFormat("RowHeight"); }
            set { this.SetFormat("RowHeight", value); }
        }

        public object ColumnWidth
        {
            get { return this.GetFormat("ColumnWidth"); }
            set { this.SetFormat("ColumnWidth", value); }
        }

        /// <summary>
        /// A format never set reads as null here, whereas Excel reports the default, such as the
        /// standard font or column width.
        /// </summary>
        internal object GetFormat(string key)
        {
            object first = null;
            for (int r = this.R1; r <= this.R2; r++)
            {
                for (int c = this.C1; c <= this.C2; c++)
                {
                    Cell cell = this.Sheet.Cell(r, c, false);
                    object value = null;
                    if (cell != null)
                    {
                        cell.Format.TryGetValue(key, out value);
                    }
                    if (r == this.R1 && c == this.C1)
                    {
                        first = value;
                    }
                    else if (!object.Equals(first, value))
                    {
                        return null;
                    }
                }
            }
            return first;
        }

        internal void SetFormat(string key, object value)
        {
            for (int r = this.R1; r <= this.R2; r++)
            {
                for (int c = this.C1; c <= this.C2; c++)
                {
                    this.Sheet.Cell(r, c, true).Format[key] = value;
                }
            }
        }

        public object Merge(object Across)
        {
            bool across = Across is bool && (bool)Across;
            for (int r = this.R1; r <= (across ? this.R2 : this.R1); r++)
            {
                Range area = new Range(this.Sheet, r, this.C1, across ? r : this.R2, this.C2);
                object value = area.ValueAt(r, this.C1);
                area.Value2 = null;
                this.Sheet.Cell(r, this.C1, true).Value = value;
                this.Sheet.Merged.Add(area);
            }
            return null;
        }

        /// <summary>
        /// Only the sheet is activated and no selection is kept, unlike Excel, which selects this
        /// range.
        /// </summary>
        public object Select()
        {
            this.Sheet.Activate();
            return null;
        }

        /// <summary>
        /// A missing Shift always shifts cells up, and merged areas and rectangles stay put, unlike
        /// Excel, which picks the direction from the range's shape and moves merged areas with the
        /// cells.
        /// </summary>
        public object Delete(object Shift)
        {
            this.Clear(true, true);
            if (Shift is XlDeleteShiftDirection && (XlDeleteShiftDirection)Shift == XlDeleteShiftDirection.xlShiftToLeft)
            {
                this.Shift(this.R1, this.C2 + 1, this.R2, Worksheet.MaxCol, 0, -this.ColSpan);
            }
            else
            {
                this.Shift(this.R2 + 1, this.C1, Worksheet.MaxRow, this.C2, -this.RowSpan, 0);
            }
            return null;
        }

        /// <summary>
        /// Without Shift, cells always move down, and merged areas and rectangles do not move,
        /// unlike Excel.
        /// </summary>
        public object Insert(object Shift, object CopyOrigin)
        {
            bool rows = this.C1 == 1 && this.C2 == Worksheet.MaxCol, cols = this.R1 == 1 && this.R2 == Worksheet.MaxRow;
            Range copied = rows || cols ? this.Sheet.Book.App.Clipboard as Range : null;
            int height = copied == null ? this.RowSpan : copied.RowSpan, breadth = copied == null ? this.ColSpan : copied.ColSpan;
            if (Shift is XlInsertShiftDirection && (XlInsertShiftDirection)Shift == XlInsertShiftDirection.xlShiftToRight)
            {
                this.Shift(this.R1, this.C1, this.R2, Worksheet.MaxCol, 0, breadth);
            }
            else
            {
                this.Shift(this.R1, this.C1, Worksheet.MaxRow, this.C2, height, 0);
            }
            if (copied != null)
            {
                copied.CopyTo(this.Sheet, this.R1, this.C1, height, breadth, true, true);
                this.Sheet.Book.App.Clipboard = null;
            }
            return null;
        }

        /// <summary>
        /// With no Destination, the copy goes to a field of this application object, not to the
        /// system clipboard as in Excel, so other programs and other Application instances never
        /// see it.
        /// </summary>
        public object Copy(object Destination)
        {
            if (Destination == null || Destination == Missing.Value)
            {
                Worksheet snapshot = new Worksheet(this.Sheet.Book, "");
                this.CopyTo(snapshot, 1, 1, this.RowSpan, this.ColSpan, true, true);
                this.Sheet.Book.App.Clipboard = new Range(snapshot, 1, 1, this.RowSpan, this.ColSpan);
                return true;
            }
            Range to = (Range)Destination;
            int height = to.RowSpan % this.RowSpan == 0 ? to.RowSpan : this.RowSpan, breadth = to.ColSpan % this.ColSpan == 0 ? to.ColSpan : this.ColSpan;
            this.CopyTo(to.Sheet, to.R1, to.C1, height, breadth, true, true);
            return true;
        }

        /// <summary>
        /// Operation, SkipBlanks and Transpose are ignored. With nothing copied, the call throws
        /// NullReferenceException, where Excel raises a COMException.
        /// </summary>
        public object PasteSpecial(XlPasteType Paste, XlPasteSpecialOperation Operation, object SkipBlanks, object Transpose)
        {
            Range copied = (Range)this.Sheet.Book.App.Clipboard;
            bool all = Paste == XlPasteType.xlPasteAll;
            copied.CopyTo(this.Sheet, this.R1, this.C1, copied.RowSpan, copied.ColSpan, all || Paste == XlPasteType.xlPasteValues, all || Paste == XlPasteType.xlPasteFormats);
            return null;
        }

        // Copies this block's cells over a block of the given size at (row, col) of the sheet,
        // repeating the source to fill it; the target's old values or formats go first.
        internal void CopyTo(Worksheet sheet, int row, int col, int height, int breadth, bool values, bool formats)
        {
            List<KeyValuePair<long, Cell>> source = new List<KeyValuePair<long, Cell>>();
            foreach (KeyValuePair<long, Cell> pair in this.Sheet.Data)
            {
                if (this.Holds(pair.Key))
                {
                    source.Add(new KeyValuePair<long, Cell>(pair.Key, pair.Value.Clone()));
                }
            }
            new Range(sheet, row, col, row + height - 1, col + breadth - 1).Clear(values, formats);
            foreach (KeyValuePair<long, Cell> pair in source)
            {
                int dr = Worksheet.RowOf(pair.Key) - this.R1, dc = Worksheet.ColOf(pair.Key) - this.C1;
                for (int r = row + dr; r < row + height; r += this.RowSpan)
                {
                    for (int c = col + dc; c < col + breadth; c += this.ColSpan)
                    {
                        Cell cell = sheet.Cell(r, c, true);
                        if (values)
                        {
                            cell.Value = pair.Value.Value;
                        }
                        if (formats)
                        {
                            cell.Format = new Dictionary<string, object>(pair.Value.Format);
                        }
                    }
                }
            }
        }

        private bool Holds(long key)
        {
            int row = Worksheet.RowOf(key), col = Worksheet.ColOf(key);
            return row >= this.R1 && row <= this.R2 && col >= this.C1 && col <= this.C2;
        }

        private void Clear(bool values, bool formats)
        {
            foreach (KeyValuePair<long, Cell> pair in this.Sheet.Data)
            {
                if (this.Holds(pair.Key))
                {
                    if (values)
                    {
                        pair.Value.Value = null;
                    }
                    if (formats)
                    {
                        pair.Value.Format.Clear();
                    }
                }
            }
        }

        // Moves the cells of rows r1..r2 and columns c1..c2 by (dr, dc).
        private void Shift(int r1, int c1, int r2, int c2, int dr, int dc)
        {
            Range block = new Range(this.Sheet, r1, c1, r2, c2);
            List<KeyValuePair<long, Cell>> moving = new List<KeyValuePair<long, Cell>>();
            foreach (KeyValuePair<long, Cell> pair in this.Sheet.Data)
            {
                if (block.Holds(pair.Key))
                {
                    moving.Add(pair);
                }
            }
            foreach (KeyValuePair<long, Cell> pair in moving)
            {
                this.Sheet.Data.Remove(pair.Key);
            }
            foreach (KeyValuePair<long, Cell> pair in moving)
            {
                int row = Worksheet.RowOf(pair.Key) + dr, col = Worksheet.ColOf(pair.Key) + dc;
                if (row >= 1 && row <= Worksheet.MaxRow && col >= 1 && col <= Worksheet.MaxCol)
                {
                    this.Sheet.Data[Worksheet.Key(row, col)] = pair.Value;
                }
            }
        }
    }

    public class Interior
    {
        private Range range;

        internal Interior(Range range)
        {
            this.range = range;
        }

        public object Color
        {
            get { return this.range.GetFormat("Interior.Color"); }
            set { this.range.SetFormat("Interior.Color", value); }
        }
    }

    public class Font
    {
        private Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public object Bold
        {
            get { return this.range.GetFormat("Font.Bold"); }
            set { this.range.SetFormat("Font.Bold", value); }
        }

        public object Name
        {
            get { return this.range.GetFormat("Font.Name"); }
            set { this.range.SetFormat("Font.Name", value); }
        }

        public object Size
        {
            get { return this.range.GetFormat("Font.Size"); }
            set { this.range.SetFormat("Font.Size", value); }
        }

        public object Color
        {
            get { return this.range.GetFormat("Font.Color"); }
            set { this.range.SetFormat("Font.Color", value); }
        }
    }

    public class Border
    {
        private Range range;
        private int[] edges;

        internal Border(Range range, params int[] edges)
        {
            this.range = range;
            this.edges = edges;
        }

        public object Weight
        {
            get
            {
                object weight = this.range.GetFormat("Border" + this.edges[0]);
                foreach (int edge in this.edges)
                {
                    if (!object.Equals(weight, this.range.GetFormat("Border" + edge)))
                    {
                        return null;
                    }
                }
                return weight;
            }
            set
            {
                foreach (int edge in this.edges)
                {
                    this.range.SetFormat("Border" + edge, Convert.ToInt32(value));
                }
            }
        }
    }

    public class Borders : Border
    {
        private Range range;

        internal Borders(Range range, params int[] edges) : base(range, edges)
        {
            this.range = range;
        }

        public Border this[XlBordersIndex Index]
        {
            get { return new Border(this.range, (int)Index); }
        }
    }

    public enum XlBordersIndex
    {
        xlEdgeLeft = 7,
        xlEdgeTop = 8,
        xlEdgeBottom = 9,
        xlEdgeRight = 10
    }

    public enum XlBorderWeight
    {
        xlHairline = 1,
        xlThin = 2,
        xlMedium = -4138,
        xlThick = 4
    }

    public enum XlDeleteShiftDirection
    {
        xlShiftToLeft = -4159,
        xlShiftUp = -4162
    }

    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121,
        xlShiftToRight = -4161
    }

    public enum XlPasteType
    {
        xlPasteAll = -4104,
        xlPasteFormats = -4122,
        xlPasteValues = -4163
    }

    public enum XlPasteSpecialOperation
    {
        xlPasteSpecialOperationNone = -4142
    }
}
