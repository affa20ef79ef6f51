/*
 * Builds a two-row DataTable and writes it through ExcelHelper into a new workbook saved in the
 * temp folder. It then opens that file with a second ExcelHelper, selects sheet 1, reads it back
 * and prints each row with tabs between the values.
 */
using System;
using System.Data;
using System.IO;
using ExcelService;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Age", typeof(int));
            dt.Rows.Add("Alice", 30);
            dt.Rows.Add("Bob", 25);
            string file = Path.Combine(Path.GetTempPath(), "example.xls");

            ExcelHelper writer = new ExcelHelper();
            writer.Open();
            Console.WriteLine("Rows written: " + writer.Write(1, 1, dt, true));
            writer.SaveAs(file);
            writer.Close();

            ExcelHelper reader = new ExcelHelper();
            reader.Open(file);
            reader.GetSheet(1);
            foreach (DataRow row in reader.Read().Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
            reader.Close();
        }
    }
}
