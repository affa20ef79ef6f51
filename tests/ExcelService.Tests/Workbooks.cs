/*
 * Builds test fixtures: a unique temp folder per call, a three-row people table, and a two-sheet
 * workbook saved through ExcelHelper.
 */
using System;
using System.Data;
using System.IO;
using ExcelService;

namespace ExcelService.Tests
{
    // Makes workbooks for the tests through ExcelHelper itself.
    internal static class Workbooks
    {
        public static string Folder()
        {
            // The "N" GUID format gives 32 hex digits with no dashes, so each call gets its own
            // folder; nothing here deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "ExcelServiceTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static DataTable People()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            // Age is typed int, so its cells hold integers rather than strings.
            dt.Columns.Add("Age", typeof(int));
            dt.Rows.Add("Alice", 30);
            dt.Rows.Add("Bob", 25);
            dt.Rows.Add("Carol", 41);
            return dt;
        }

        // Sheet1 holds People() with its header; "Second Sheet" holds one header and one row.
        public static string Make(string file)
        {
            ExcelHelper excel = new ExcelHelper();
            excel.Open();
            excel.Write(1, 1, People(), true);
            // The sheet is added before it is named, so "Second Sheet" lands on the new sheet.
            excel.AddSheet();
            excel.SetSheetName("Second Sheet");
            excel.WriteToCell(1, 1, "City");
            excel.WriteToCell(2, 1, "Paris");
            // Saving comes before Close, and the path is returned unchanged for callers to reuse.
            excel.SaveAs(file);
            excel.Close();
            return file;
        }
    }
}
