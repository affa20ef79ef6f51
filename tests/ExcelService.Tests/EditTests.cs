using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ExcelService;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ExcelService.Tests
{
    public class EditTests
    {
        private string folder = Workbooks.Folder();

        private static ExcelHelper People()
        {
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            excel.Write(1, 1, Workbooks.People(), true);
            return excel;
        }

        private static Range Cell(ExcelHelper excel, int row, int col)
        {
            return (Range)excel.GetSheetObj(1).Cells[row, col];
        }

        [Fact]
        public void EditRowsAndColumns()
        {
            ExcelHelper excel = People();
            excel.SetBackColor(2, 1, System.Drawing.Color.Red);
            excel.InsertRow(2, 2);
            Assert.Equal(new List<object> { "", "" }, excel.Read(2));
            Assert.Equal("Alice", excel.GetCell(4, 1));
            Assert.Equal(255, Cell(excel, 4, 1).Interior.Color);
            excel.InsertColumn(1, 1);
            Assert.Equal("Name", excel.GetCell(1, 2));
            excel.InsertCopyRow(2, 6);
            Assert.Equal("Carol", excel.GetCell(2, 2));
            Assert.Equal("Carol", excel.GetCell(7, 2));
            excel.InsertCopyColumn(1, 3);
            Assert.Equal("Age", excel.GetCell(1, 1));
            Assert.Equal("Age", excel.GetCell(1, 4));
            excel.CopyRowRange(10, 1, 1, 3, 2);
            Assert.Equal(new List<object> { "Age", "", "Name", "" }, excel.Read(11));

            excel.DelRange(2, 1, 4, 1, true);
            Assert.Equal("Alice", excel.GetCell(2, 3));
            excel.DelRange(1, 1, 1, 1, false);
            Assert.Equal("30", excel.GetCell(1, 1));
            Assert.Equal("Name", excel.GetCell(1, 3));
            Assert.Equal("41", excel.GetCell(3, 1));

            string file = Path.Combine(this.folder, "merged.xls");
            excel.MergeCell(7, 1, 8, 3);
            Assert.Equal(new List<object> { "Age", "", "", "" }, excel.Read(7));
            excel.SaveAs(file);
            excel.Close();
            using (FileStream stream = File.OpenRead(file))
            {
                Assert.Equal(2, new NPOI.HSSF.UserModel.HSSFWorkbook(stream).GetSheetAt(0).NumMergedRegions);
            }
        }

        [Fact]
        public void FormatCells()
        {
            ExcelHelper excel = People();
            Hashtable format = new Hashtable();
            format["NumberFormat"] = "0.00";
            format["BoldFont"] = true;
            format["SetBorders"] = "细";
            format["FontName"] = "Arial";
            format["FontSize"] = 14;
            format["FontColor"] = 255;
            format["RowHeight"] = 20;
            format["ColumnWidth"] = 12;
            Assert.True(excel.SetFormat(2, 1, 3, 2, format));
            Range range = excel.GetSheetObj(1).get_Range("A2", "B3");
            Assert.Equal("0.00", range.NumberFormatLocal);
            Assert.Equal(true, range.Font.Bold);
            Assert.Equal("Arial", range.Font.Name);
            Assert.Equal(14, range.Font.Size);
            Assert.Equal(255, range.Font.Color);
            Assert.Equal(20, range.RowHeight);
            Assert.Equal(12, range.ColumnWidth);
            Assert.Equal(2, range.Borders.Weight);
            Assert.Null(excel.GetSheetObj(1).get_Range("A3", "A4").Font.Bold);
            excel.Close();
        }

        [Fact]
        public void BorderKeys()
        {
            ExcelHelper excel = People();
            Borders borders = excel.GetSheetObj(1).get_Range("A1", Type.Missing).Borders;
            excel.SetFormat(1, 1, 1, 1, new Hashtable { { "SetBorders", "粗" } });
            Assert.Equal(4, borders.Weight);
            excel.SetFormat(1, 1, 1, 1, new Hashtable { { "SetBorders", "other" } });
            Assert.Equal((int)XlBorderWeight.xlMedium, borders.Weight);

            excel.SetFormat(1, 1, 1, 1, new Hashtable { { "SetBorders", "细" }, { "LeftThickBorder", "加粗" }, { "BottomThickBorder", "加粗" } });
            Assert.Equal((int)XlBorderWeight.xlMedium, borders[XlBordersIndex.xlEdgeLeft].Weight);
            Assert.Equal(2, borders[XlBordersIndex.xlEdgeBottom].Weight);
            Assert.Null(borders.Weight);
            excel.SetFormat(1, 1, 1, 1, new Hashtable { { "BottomtThickBorder", "加粗" }, { "TopThickBorder", "yes" } });
            Assert.Equal((int)XlBorderWeight.xlMedium, borders[XlBordersIndex.xlEdgeBottom].Weight);
            Assert.Equal(2, borders[XlBordersIndex.xlEdgeTop].Weight);
            excel.Close();
        }

        [Fact]
        public void Charts()
        {
            ExcelHelper excel = People();
            excel.AddChart("xlLine", 6, 1, 15, 4, 1, 1, 4, 2);
            ChartObject chart = (ChartObject)excel.GetSheetObj(1).ChartObjects(1);
            Assert.Equal(new[] { 0.0, 75.0, 192.0, 150.0 }, new[] { chart.Left, chart.Top, chart.Width, chart.Height });
            Assert.Equal(XlChartType.xlLine, chart.Chart.ChartType);
            Assert.Equal(1, excel.GetChartIndex("Chart 1"));
            Assert.Equal(1, excel.GetChartIndex(15, 4));
            Assert.Equal(-1, excel.GetChartIndex(15, 5));
            Assert.Equal(-1, excel.GetChartIndex(1, 1));
            excel.SetChartSourceData("Chart 1", 2, 2, 4, 2);
            Assert.Equal(new[] { 2, 2, 3 }, new[] { chart.Chart.SourceData.Row, chart.Chart.SourceData.Column, chart.Chart.SourceData.Count });
            Assert.Equal(2, excel.CopyChart(1, 20, 2));
            Assert.Equal(2, excel.GetChartIndex(20, 2));
            Assert.Equal(chart.Chart.SourceData, ((ChartObject)excel.GetSheetObj(1).ChartObjects("Chart 2")).Chart.SourceData);
            Assert.Throws<ArgumentException>(() => excel.AddChart("Line", 1, 1, 2, 2, 1, 1, 2, 2));
            Assert.ThrowsAny<Exception>(() => excel.GetChartIndex("Chart 9"));
            excel.Close();
        }

        [Fact]
        public void FillNamedRectangle()
        {
            string file = Path.Combine(this.folder, "template.xlsx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "template.xlsx"), file);
            ExcelHelper excel = new ExcelHelper();
            excel.Open(file);
            excel.GetSheet(1);
            Assert.Equal(1, excel.WriteRectangleValue("Title", "Sales 2026"));
            Assert.ThrowsAny<Exception>(() => excel.WriteRectangleValue("Nope", "x"));
            excel.Save();
            excel.Close();

            excel.Open(file);
            Assert.Equal("Sales 2026", ((Microsoft.Office.Interop.Excel.Rectangle)excel.GetSheetObj(1).Rectangles("Title")).Text);
            Assert.Equal("Report", excel.GetCell(1, 1));
            excel.Close();
        }

        [Fact]
        public void CopySheetIntoAnother()
        {
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            excel.WriteToCell(2, 2, "a");
            excel.WriteToCell(3, 3, 5);
            excel.SetBackColor(2, 2, System.Drawing.Color.Red);
            excel.AddSheet();
            excel.WriteToCell(1, 1, "old");
            excel.WriteToCell(5, 5, "kept");
            excel.GetSheet(1);
            excel.CopySheet();
            excel.GetSheet(2);
            excel.PasteSheet();
            Assert.Equal(new List<object> { "a", "", "", "", "" }, excel.Read(1));
            Assert.Equal("5", excel.GetCell(2, 2));
            Assert.Equal("kept", excel.GetCell(5, 5));
            Assert.Equal(255, ((Range)excel.GetSheetObj(2).Cells[1, 1]).Interior.Color);
            excel.Close();
        }
    }
}
