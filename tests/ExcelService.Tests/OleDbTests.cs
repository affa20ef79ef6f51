using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using ExcelService;
using Xunit;

namespace ExcelService.Tests
{
    public class OleDbTests
    {
        private string folder = Workbooks.Folder();

        [Fact]
        public void QueryIntoDataTable()
        {
            string xls = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            DataTable all = ExcelHelper.GetDataTable(xls, "Sheet1");
            Assert.Equal(new object[] { "Bob", 25.0 }, all.Rows[1].ItemArray);
            Assert.Equal(typeof(double), all.Columns["Age"].DataType);

            SheetData query = new SheetData();
            query.FileName = xls;
            query.SheetName = "Sheet1";
            query.Columns = "[Age], Name";
            query.Top = "2";
            DataTable chosen = ExcelHelper.GetDataTable(query);
            Assert.Equal(new[] { "Age", "Name" }, new[] { chosen.Columns[0].ColumnName, chosen.Columns[1].ColumnName });
            Assert.Equal(2, chosen.Rows.Count);

            DataTable noHeader = ExcelHelper.GetDataTable(xls, "Second Sheet", "*", null, false);
            Assert.Equal("F1", noHeader.Columns[0].ColumnName);
            Assert.Equal(new object[] { "City" }, noHeader.Rows[0].ItemArray);
            Assert.Equal(2, noHeader.Rows.Count);

            string xlsx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "template.xlsx");
            Assert.Equal("Report", ExcelHelper.GetDataTable(xlsx, "Label").Columns[0].ColumnName);
        }

        [Fact]
        public void QueryRules()
        {
            string xls = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            Assert.Equal(3, ExcelHelper.GetDataTable(xls, "Sheet1", "many").Rows.Count);
            Assert.Equal(1, ExcelHelper.GetDataTable(xls, "Sheet1", "[Name]", "1", true).Rows.Count);
            Exception unknown = Assert.ThrowsAny<Exception>(() => ExcelHelper.GetDataTable(xls, "Sheet1", "Height", null));
            Assert.Equal(typeof(Exception), unknown.GetType());
            Assert.ThrowsAny<Exception>(() => ExcelHelper.GetDataTable(xls, "Nope"));
            Assert.ThrowsAny<Exception>(() => ExcelHelper.GetDataTable(Path.Combine(this.folder, "missing.xls"), "Sheet1"));
        }

        [Fact]
        public void ListSheetNames()
        {
            string file = Workbooks.Make(Path.Combine(this.folder, "in.xls"));
            Assert.Equal(new[] { "Sheet1", "Second Sheet" }, ExcelHelper.GetSheetNames(file));
            Assert.Equal("A$", ExcelHelper.DelEnd("A$$", "$"));
            Assert.Equal("A", ExcelHelper.DelEnd("A", "$"));
        }

        [Fact]
        public void MergeColumns()
        {
            string a = Workbooks.Make(Path.Combine(this.folder, "a.xls"));
            string b = Workbooks.Make(Path.Combine(this.folder, "b.xls"));
            DataTable merge = new DataTable();
            merge.Columns.Add("Name");
            merge.Columns.Add("City");
            merge.Rows.Add("Full name", "Town");
            merge.Rows.Add("", "");
            merge.Rows.Add("Sheet1", "Second Sheet");
            merge.Rows.Add(a, b);
            DataGridView grid = new DataGridView();
            grid.Columns.Add("Name", "Name");
            grid.Columns.Add("City", "City");
            ProgressBar bar = new ProgressBar();

            string output = Path.Combine(this.folder, "merged.xlsx");
            Assert.Equal("导出成功", ExcelHelper.MergeColumn(bar, output, true, grid.Columns, merge));
            Assert.Equal(2, bar.Value);
            DataTable merged = ExcelHelper.GetDataTable(output, "Sheet1");
            Assert.Equal(new[] { "Full name", "Town" }, new[] { merged.Columns[0].ColumnName, merged.Columns[1].ColumnName });
            Assert.Equal(new object[] { "Alice", "Paris" }, merged.Rows[0].ItemArray);
            Assert.Equal(3, merged.Rows.Count);

            ExcelHelper.MergeColumn(bar, output, false, grid.Columns, merge);
            Assert.Equal(new object[] { "Alice", "Paris" }, ExcelHelper.GetDataTable(output, "Sheet1", "*", null, false).Rows[0].ItemArray);

            merge.Rows[2]["City"] = "No such sheet";
            int running = Microsoft.Office.Interop.Excel.Application.Running;
            Assert.ThrowsAny<Exception>(() => ExcelHelper.MergeColumn(bar, output, true, grid.Columns, merge));
            Assert.Equal(running, Microsoft.Office.Interop.Excel.Application.Running);
        }

        [Fact]
        public void MergeSheets()
        {
            DataTable list = new DataTable();
            list.Columns.Add("FilePath");
            list.Columns.Add("SheetName");
            string a = Workbooks.Make(Path.Combine(this.folder, "a.xls"));
            list.Rows.Add(a, "Sheet1");
            list.Rows.Add(a, "Second Sheet");
            list.Rows.Add(Workbooks.Make(Path.Combine(this.folder, "b.xls")), "Sheet1");
            string output = Path.Combine(this.folder, "merged.xls");

            Assert.Equal(output, ExcelHelper.MergeSheet(list, output));
            Assert.Equal(new[] { "Sheet1 (2)", "Second Sheet", "Sheet1 (3)" }, ExcelHelper.GetSheetNames(output));
            Assert.Equal("Carol", ExcelHelper.GetDataTable(output, "Sheet1 (3)").Rows[2]["Name"]);
            Assert.Equal(3, ExcelHelper.GetDataTable(a, "Sheet1").Rows.Count);
        }
    }
}
