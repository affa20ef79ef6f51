// Stand-in for Excel's worksheet: cells kept in memory by position, with the members that
// ExcelService calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    internal class Cell
    {
        public object Value;
        public Dictionary<string, object> Format = new Dictionary<string, object>();

        public Cell Clone()
        {
            Cell copy = new Cell();
            copy.Value = this.Value;
            copy.Format = new Dictionary<string, object>(this.Format);
            return copy;
        }
    }

    public class Worksheet
    {
        internal const int MaxRow = 1048576;
        internal const int MaxCol = 16384;
        internal Workbook Book;
        internal Dictionary<long, Cell> Data = new Dictionary<long, Cell>();
        internal List<Range> Merged = new List<Range>();
        internal List<Rectangle> Shapes = new List<Rectangle>();
        internal string Password;
        internal ChartObjects Charts;
        private string name;

        internal Worksheet(Workbook book, string name)
        {
            this.Book = book;
            this.name = name;
            this.Visible = XlSheetVisibility.xlSheetVisible;
            this.Charts = new ChartObjects(this);
        }

        internal static long Key(int row, int col)
        {
            return ((long)row << 16) + col;
        }

        internal static int RowOf(long key)
        {
            return (int)(key >> 16);
        }

        internal static int ColOf(long key)
        {
            return (int)(key & 0xFFFF);
        }

        internal Cell Cell(int row, int col, bool create)
        {
            Cell cell;
            if (!this.Data.TryGetValue(Key(row, col), out cell) && create)
            {
                cell = new Cell();
                this.Data[Key(row, col)] = cell;
            }
            return cell;
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.Book.List.Exists(s => s != this && s.Name.Equals(value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException("That name is already taken: " + value);
                }
                this.name = value;
            }
        }

        public XlSheetVisibility Visible { get; set; }

        public bool ProtectContents { get; internal set; }

        public XlEnableSelection EnableSelection { get; set; }

        public void Protect(object Password, object DrawingObjects, object Contents, object Scenarios, object UserInterfaceOnly, object AllowFormattingCells, object AllowFormattingColumns, object AllowFormattingRows, object AllowInsertingColumns, object AllowInsertingRows, object AllowInsertingHyperlinks, object AllowDeletingColumns, object AllowDeletingRows, object AllowSorting, object AllowFiltering, object AllowUsingPivotTables)
        {
            if (!this.ProtectContents)
            {
                this.ProtectContents = Contents is bool && (bool)Contents;
                this.Password = Password as string;
            }
        }

        public void Unprotect(object Password)
        {
            this.ProtectContents = false;
            this.Password = null;
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, MaxRow, MaxCol); }
        }

        public Range Rows
        {
            get { return new Range(this, 1, 1, MaxRow, MaxCol, 1); }
        }

        public Range Columns
        {
            get { return new Range(this, 1, 1, MaxRow, MaxCol, 2); }
        }

        public Range UsedRange
        {
            get
            {
                int r1 = MaxRow, c1 = MaxCol, r2 = 1, c2 = 1;
                foreach (KeyValuePair<long, Cell> pair in this.Data)
                {
                    if (pair.Value.Value == null && pair.Value.Format.Count == 0)
                    {
                        continue;
                    }
                    int row = RowOf(pair.Key), col = ColOf(pair.Key);
                    r1 = Math.Min(r1, row);
                    c1 = Math.Min(c1, col);
                    r2 = Math.Max(r2, row);
                    c2 = Math.Max(c2, col);
                }
                return r1 > r2 || c1 > c2 ? new Range(this, 1, 1, 1, 1) : new Range(this, r1, c1, r2, c2);
            }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            Range a = this.Parse(Cell1);
            Range b = Cell2 == null || Cell2 == Missing.Value ? a : this.Parse(Cell2);
            return new Range(this, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
        }

        private Range Parse(object cell)
        {
            if (cell is Range)
            {
                return (Range)cell;
            }
            string[] parts = ((string)cell).Replace("$", "").ToUpperInvariant().Split(':');
            int[] at = new int[4];
            for (int p = 0; p < 2; p++)
            {
                string text = parts[Math.Min(p, parts.Length - 1)];
                int i = 0;
                while (i < text.Length && char.IsLetter(text[i]))
                {
                    at[p * 2 + 1] = at[p * 2 + 1] * 26 + text[i++] - 'A' + 1;
                }
                at[p * 2] = int.Parse(text.Substring(i));
            }
            return new Range(this, at[0], at[1], at[2], at[3]);
        }

        public object ChartObjects(object Index)
        {
            if (Index == null || Index == Missing.Value)
            {
                return this.Charts;
            }
            ChartObject chart = Index is string ? this.Charts.List.Find(c => c.Name == (string)Index) : this.Charts.List[Convert.ToInt32(Index) - 1];
            if (chart == null)
            {
                throw new COMException("No chart named " + Index);
            }
            return chart;
        }

        public object Rectangles(object Index)
        {
            Rectangle shape = this.Shapes.Find(s => s.Name == (string)Index);
            if (shape == null)
            {
                throw new COMException("No rectangle named " + Index);
            }
            return shape;
        }

        public void Paste(object Destination, object Link)
        {
            ChartObject copied = (ChartObject)this.Book.App.Clipboard;
            Range to = (Range)Destination;
            ChartObject chart = this.Charts.Add((double)to.Left, (double)to.Top, copied.Width, copied.Height);
            chart.Chart.ChartType = copied.Chart.ChartType;
            chart.Chart.SetSourceData(copied.Chart.SourceData, null);
        }

        public void Copy(object Before, object After)
        {
            Workbook book = new Workbook(this.Book.App);
            book.Active = this.Clone(book);
            book.List.Add(book.Active);
            this.Book.App.Activate(book);
        }

        public void Move(object Before, object After)
        {
            Workbook to = ((Worksheet)(Before is Worksheet ? Before : After)).Book;
            this.Book.List.Remove(this);
            if (this.Book.Active == this)
            {
                this.Book.Active = this.Book.List.Count > 0 ? this.Book.List[0] : null;
            }
            string name = this.name;
            for (int n = 2; to.List.Exists(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); n++)
            {
                name = this.name + " (" + n + ")";
            }
            this.name = name;
            this.Book = to;
            to.List.Insert(Sheets.Place(to, Before, After), this);
            this.Activate();
        }

        public void Delete()
        {
            if (this.Book.List.Count == 1)
            {
                throw new COMException("A workbook must keep at least one sheet.");
            }
            this.Book.List.Remove(this);
            if (this.Book.Active == this)
            {
                this.Book.Active = this.Book.List[0];
            }
        }

        public void Activate()
        {
            this.Book.Active = this;
            this.Book.App.Activate(this.Book);
        }

        public object Select(object Replace)
        {
            this.Activate();
            return null;
        }

        internal Worksheet Clone(Workbook book)
        {
            Worksheet copy = new Worksheet(book, this.name);
            foreach (KeyValuePair<long, Cell> pair in this.Data)
            {
                copy.Data[pair.Key] = pair.Value.Clone();
            }
            foreach (Range area in this.Merged)
            {
                copy.Merged.Add(new Range(copy, area.R1, area.C1, area.R2, area.C2));
            }
            foreach (Rectangle shape in this.Shapes)
            {
                copy.Shapes.Add(new Rectangle(shape.Name, shape.Text, shape.Anchor));
            }
            copy.Visible = this.Visible;
            copy.ProtectContents = this.ProtectContents;
            copy.Password = this.Password;
            return copy;
        }
    }
}
