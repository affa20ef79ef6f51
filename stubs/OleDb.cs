// Stand-in for the Excel OLE DB providers (ACE 12.0 and Jet 4.0), which are Windows drivers: opens
// the workbook through the Excel stand-in and runs the one select statement that ExcelHelper builds.
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal Workbook Book;
        internal bool Header;

        public OleDbConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            string provider = Regex.Match(this.ConnectionString, "Provider=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            string file = Regex.Match(this.ConnectionString, "Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            bool jet = provider.Equals("Microsoft.Jet.OleDb.4.0", StringComparison.OrdinalIgnoreCase);
            if (!jet && !provider.Equals("Microsoft.Ace.OleDb.12.0", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The '" + provider + "' provider is not registered on the local machine.");
            }
            if (jet)
            {
                byte[] head = new byte[4];
                using (FileStream stream = File.OpenRead(file))
                {
                    stream.Read(head, 0, 4);
                }
                if (BitConverter.ToUInt32(head, 0) != 0xE011CFD0)
                {
                    throw new InvalidOperationException("External table is not in the expected format.");
                }
            }
            Application reader = new ApplicationClass();
            this.Book = reader.Workbooks.Open(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            reader.Quit();
            this.Header = Regex.IsMatch(this.ConnectionString, "HDR=Yes", RegexOptions.IgnoreCase);
        }

        public void Close()
        {
            this.Book = null;
        }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            foreach (Worksheet sheet in this.Book.Sheets)
            {
                bool plain = Regex.IsMatch(sheet.Name, @"^[\p{L}\p{N}]*$");
                tables.Rows.Add(plain ? sheet.Name + "$" : "'" + sheet.Name + "$'");
            }
            return tables;
        }
    }

    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    internal class OleDbDataAdapter
    {
        private string sql;
        private OleDbConnection connection;

        public OleDbDataAdapter(string sql, OleDbConnection connection)
        {
            this.sql = sql;
            this.connection = connection;
        }

        public int Fill(DataTable table)
        {
            Match query = Regex.Match(this.sql, @"^\s*select\s+(?:top\s+(\d+)\s+)?(.+?)\s+from\s+\[(.+)\$\]\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!query.Success)
            {
                throw new InvalidOperationException("Syntax error in query: " + this.sql);
            }
            Range used = ((Worksheet)this.connection.Book.Sheets[query.Groups[3].Value]).UsedRange;
            int rows = used.Rows.Count, cols = used.Columns.Count, first = this.connection.Header ? 2 : 1;
            string[] names = new string[cols];
            for (int c = 1; c <= cols; c++)
            {
                string header = this.connection.Header ? (string)((Range)used[1, c]).Text : "";
                names[c - 1] = header == "" ? "F" + c : header;
            }
            string[] wanted = query.Groups[2].Value.Trim() == "*" ? names : query.Groups[2].Value.Split(',');
            int[] picked = new int[wanted.Length];
            for (int i = 0; i < wanted.Length; i++)
            {
                string name = wanted[i].Trim().Trim('[', ']');
                picked[i] = Array.FindIndex(names, n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) + 1;
                if (picked[i] == 0)
                {
                    throw new InvalidOperationException("No value given for one or more required parameters.");
                }
                bool numbers = true;
                for (int r = first; r <= rows; r++)
                {
                    object value = ((Range)used[r, picked[i]]).Value2;
                    numbers &= value == null || value is double;
                }
                table.Columns.Add(names[picked[i] - 1], numbers ? typeof(double) : typeof(string));
            }
            int top = query.Groups[1].Success ? int.Parse(query.Groups[1].Value) : int.MaxValue;
            for (int r = first; r <= rows && table.Rows.Count < top; r++)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < picked.Length; i++)
                {
                    object value = ((Range)used[r, picked[i]]).Value2;
                    row[i] = value == null ? DBNull.Value : table.Columns[i].DataType == typeof(double) ? value : Convert.ToString(value);
                }
                table.Rows.Add(row);
            }
            return table.Rows.Count;
        }
    }
}
