// Stand-in for Microsoft Excel, which can't run here: the application, its workbooks and their
// sheets, as plain in-memory objects with the members that ExcelService calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class _Application
    {
        internal List<Workbook> Books = new List<Workbook>();
        internal Workbook Active;
        internal object Clipboard;

        // Instances started and not yet quit on this thread, as COM objects belong to the thread
        // that made them.
        [ThreadStatic]
        internal static int Running;

        public _Application()
        {
            Running++;
            this.Workbooks = new Workbooks((Application)this);
        }

        /// <summary>
        /// Visible, DisplayAlerts and ScreenUpdating are only stored here and change nothing,
        /// whereas in Excel they show the window, suppress prompts and pause redrawing.
        /// </summary>
        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public bool ScreenUpdating { get; set; }

        public Application Application
        {
            get { return (Application)this; }
        }

        public Workbooks Workbooks { get; private set; }

        public Workbook ActiveWorkbook
        {
            get { return this.Active; }
        }

        public Sheets Worksheets
        {
            get { return this.Active.Worksheets; }
        }

        public Range Cells
        {
            get { return this.Active.Active.Cells; }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            return this.Active.Active.get_Range(Cell1, Cell2);
        }

        public void Quit()
        {
            Running--;
            this.Workbooks.Close();
        }

        internal void Activate(Workbook book)
        {
            if (!this.Books.Contains(book))
            {
                this.Books.Add(book);
            }
            this.Active = book;
        }
    }

    public class Application : _Application
    {
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        private Application app;

        internal Workbooks(Application app)
        {
            this.app = app;
        }

        /// <summary>
        /// Only Filename is used; ReadOnly, Password and every other argument are ignored, unlike
        /// Excel, which honours them.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            Workbook book = Files.Load(this.app, Filename);
            this.app.Activate(book);
            return book;
        }

        public Workbook Add(object Template)
        {
            Workbook book = new Workbook(this.app);
            book.Active = new Worksheet(book, "Sheet1");
            book.List.Add(book.Active);
            this.app.Activate(book);
            return book;
        }

        public void Close()
        {
            this.app.Books.Clear();
            this.app.Active = null;
        }
    }

    public class Workbook
    {
        internal Application App;
        internal List<Worksheet> List = new List<Worksheet>();
        internal Worksheet Active;
        internal string Path;
        internal bool Xlsx;

        internal Workbook(Application app)
        {
            this.App = app;
            this.Sheets = new Sheets(this);
        }

        public Sheets Sheets { get; private set; }

        public Sheets Worksheets
        {
            get { return this.Sheets; }
        }

        public object ActiveSheet
        {
            get { return this.Active; }
        }

        public bool CheckCompatibility { get; set; }

        public bool Saved { get; set; }

        /// <summary>
        /// Only Filename and FileFormat count here: an XlFileFormat other than xlOpenXMLWorkbook is
        /// written as .xls, and Password and the access mode are ignored, unlike Excel.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            this.Path = (string)Filename;
            this.Xlsx = FileFormat is XlFileFormat ? (XlFileFormat)FileFormat == XlFileFormat.xlOpenXMLWorkbook : this.Path.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase);
            this.Save();
        }

        public void Save()
        {
            Files.Write(this, this.Path, this.Xlsx);
            this.Saved = true;
        }

        public void SaveCopyAs(object Filename)
        {
            Files.Write(this, (string)Filename, ((string)Filename).EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// SaveChanges and Filename are ignored, so closing never saves, unlike Excel, which saves
        /// when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            this.App.Books.Remove(this);
            if (this.App.Active == this)
            {
                this.App.Active = this.App.Books.Count > 0 ? this.App.Books[this.App.Books.Count - 1] : null;
            }
        }
    }

    public class Sheets : IEnumerable
    {
        private Workbook book;

        internal Sheets(Workbook book)
        {
            this.book = book;
        }

        public object this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    Worksheet found = this.book.List.Find(s => s.Name.Equals((string)Index, StringComparison.OrdinalIgnoreCase));
                    if (found == null)
                    {
                        throw new COMException("No sheet named " + Index);
                    }
                    return found;
                }
                return this.book.List[Convert.ToInt32(Index) - 1];
            }
        }

        public int Count
        {
            get { return this.book.List.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.book.List.ToArray().GetEnumerator();
        }

        /// <summary>
        /// Count and Type are ignored, so exactly one worksheet is added whatever Count says,
        /// unlike Excel, which adds Count sheets.
        /// </summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            int n = this.book.List.Count + 1;
            while (this.book.List.Exists(s => s.Name == "Sheet" + n))
            {
                n++;
            }
            Worksheet sheet = new Worksheet(this.book, "Sheet" + n);
            this.book.List.Insert(Place(this.book, Before, After), sheet);
            sheet.Activate();
            return sheet;
        }

        internal static int Place(Workbook book, object before, object after)
        {
            if (before is Worksheet)
            {
                return book.List.IndexOf((Worksheet)before);
            }
            if (after is Worksheet)
            {
                return book.List.IndexOf((Worksheet)after) + 1;
            }
            return Math.Max(0, book.List.IndexOf(book.Active));
        }
    }

    public enum XlSheetVisibility
    {
        xlSheetHidden = 0,
        xlSheetVeryHidden = 2,
        xlSheetVisible = -1
    }

    public enum XlEnableSelection
    {
        xlNoRestrictions = 0,
        xlNoSelection = -4142,
        xlUnlockedCells = 1
    }

    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143,
        xlOpenXMLWorkbook = 51,
        xlExcel8 = 56
    }

    public enum XlSaveAsAccessMode
    {
        xlExclusive = 3,
        xlNoChange = 1,
        xlShared = 2
    }
}
