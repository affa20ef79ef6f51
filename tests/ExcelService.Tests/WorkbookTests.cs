using System.Collections.Generic;
using System.Data;
using System.IO;
using ExcelService;
using Xunit;

namespace ExcelService.Tests
{
    public class WorkbookTests
    {
        private string folder = Workbooks.Folder();

        [Fact]
        public void CreateAndExport()
        {
            string file = Path.Combine(this.folder, "out.xls");
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            Assert.Equal(4, excel.Write(2, 1, Workbooks.People(), true));
            Assert.Equal(0, excel.Write(1, 1, new DataTable(), true));
            DataTable withNull = Workbooks.People();
            withNull.Rows[0]["Age"] = System.DBNull.Value;
            excel.WriteDataTable(1, 4, withNull, true);
            excel.WriteColumns(1, 7, withNull);
            Assert.Equal(1, excel.WriteToCell(1, 1, "Title"));
            Assert.True(excel.SaveAs(file));
            excel.Close();

            Assert.True(excel.Open(file));
            excel.GetSheet(1);
            Assert.Equal(new List<object> { "Title", "", "", "Name", "Age", "", "Name", "Age" }, excel.Read(1));
            Assert.Equal(new List<object> { "Name", "Age", "", "Alice", "", "", "", "" }, excel.Read(2));
            Assert.Equal("25", excel.GetCell(4, 2));
            excel.Close();
        }

        [Fact]
        public void OpenAndRead()
        {
            string file = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            Assert.False(new ExcelHelper().Open(Path.Combine(this.folder, "missing.xls")));
            ExcelHelper excel = new ExcelHelper(file);
            Assert.True(excel.IsNull());
            Assert.True(excel.Open(false));
            Assert.False(excel.IsNull());
            Assert.Equal(2, excel.GetSheetCount());
            Assert.Equal(new[] { "Sheet1", "Second Sheet" }, excel.GetSheets());
            Assert.Equal("Second Sheet", excel.GetSheetObj(2).Name);
            excel.GetSheet("Sheet1");
            Assert.Equal(4, excel.RowsCount);
            DataTable all = excel.Read();
            Assert.Equal(4, all.Rows.Count);
            Assert.Equal("30", all.Rows[1][1]);
            Assert.Equal("Bob", excel.Read(3, 1, 4, 2).Rows[0][0]);
            Assert.Equal("41", excel.ReadWithColumn().Rows[2]["Age"]);
            Assert.Equal("Carol", excel.ReadWithColumn(1, 1).Rows[2]["Name"]);
            Assert.Equal("Bob", excel.ReadWithColumn(1, 1, 3, 2).Rows[1]["Name"]);
            excel.WriteToCell(5, 1, "Dan");
            excel.Save();
            excel.Close();

            excel.Open(file);
            excel.GetSheet((object)1);
            Assert.Equal("Dan", excel.GetCell(5, 1));
            excel.Close();
        }

        [Fact]
        public void ReadRulesAtTheEdges()
        {
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            excel.WriteToCell(2, 3, "x");
            excel.WriteToCell(3, 4, "y");
            // Read(row) starts at column A whatever the used range's first column.
            Assert.Equal(new List<object> { "", "", "x", "" }, excel.Read(2));
            // A missing header keeps the default name, except in ReadWithColumn(row, col).
            Assert.Equal("Column1", excel.ReadWithColumn().Columns[1].ColumnName);
            Assert.Equal("Column1", excel.ReadWithColumn(2, 3, 3, 4).Columns[1].ColumnName);
            Assert.Throws<System.NullReferenceException>(() => excel.ReadWithColumn(2, 3));
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => excel.GetSheet("Nope"));
            excel.Close();
        }

        [Fact]
        public void ManageSheets()
        {
            string file = Path.Combine(this.folder, "sheets.xls");
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            excel.AddSheet();
            excel.SetSheetName("Second");
            excel.AddFirstSheet();
            excel.SetSheetName("First");
            Assert.Equal(new[] { "First", "Sheet1", "Second" }, excel.GetSheets());
            Assert.ThrowsAny<System.Exception>(() => excel.SetSheetName("Second"));
            excel.GetSheet("Second");
            excel.SetSheetVisible(false);
            excel.GetSheet("Sheet1");
            excel.setVisible(false);
            excel.setVisible(true);
            excel.Protect("pw", false);
            excel.Protect("other", true);
            Assert.Equal(Microsoft.Office.Interop.Excel.XlEnableSelection.xlNoSelection, excel.GetSheetObj("Sheet1").EnableSelection);
            excel.SaveAs(file);
            excel.Close();

            excel.Open(file);
            Assert.Equal(new Dictionary<string, bool> { { "First", true }, { "Sheet1", true }, { "Second", false } }, excel.GetVisibleSheets());
            Assert.Equal(new Dictionary<string, bool> { { "First", false }, { "Sheet1", true }, { "Second", false } }, excel.GetProtectSheets());
            excel.GetSheet("Sheet1");
            excel.UnProtect("pw");
            Assert.False(excel.GetProtectSheets()["Sheet1"]);
            excel.Close();
        }

        [Fact]
        public void SplitIntoFilesPerSheet()
        {
            string file = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            ExcelHelper excel = new ExcelHelper();
            excel.Open(file);
            excel.CopySaveFile(Path.Combine(this.folder, "report.xls"));
            excel.Close();

            excel.Open(Path.Combine(this.folder, "report_Second Sheet.xls"));
            Assert.Equal(new[] { "Second Sheet" }, excel.GetSheets());
            excel.GetSheet(1);
            Assert.Equal("Paris", excel.GetCell(2, 1));
            excel.Close();
            Assert.True(File.Exists(Path.Combine(this.folder, "report_Sheet1.xls")));
        }

        [Fact]
        public void ControlTheInstance()
        {
            string file = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            ExcelHelper excel = new ExcelHelper();
            excel.Open(file, true);
            Assert.True(excel.GetApp().Visible);
            excel.AppHidden();
            Assert.False(excel.GetApp().Visible);
            excel.SetCheckCompatibility(true);
            Assert.True(excel.GetApp().ActiveWorkbook.CheckCompatibility);
            Assert.False(excel.FindExcel());

            Microsoft.Office.Interop.Excel.Workbook other = excel.GetApp().Workbooks.Add(true);
            Assert.True(excel.tranObject(other));
            Assert.Equal(new[] { "Sheet1" }, excel.GetSheets());
            using (excel)
            {
                excel.Dispose();
            }
            Assert.True(excel.IsNull());

            excel.Open(file);
            Microsoft.Office.Interop.Excel.Application app = excel.GetApp();
            Microsoft.Office.Interop.Excel.Workbook book = app.ActiveWorkbook;
            ExcelHelper.Close(excel.GetSheetObj(1), book, app);
            Assert.Null(app.ActiveWorkbook);
        }

        [Fact]
        public void CellAddress()
        {
            ExcelHelper excel = new ExcelHelper();
            Assert.Equal("A1", excel.ToExcelCellIndex(1, 1));
            Assert.Equal("Z3", excel.ToExcelCellIndex(3, 26));
            Assert.Equal("AB5", excel.ToExcelCellIndex(5, 28));
            Assert.Equal("AAA7", excel.ToExcelCellIndex(7, 703));
        }
    }
}
