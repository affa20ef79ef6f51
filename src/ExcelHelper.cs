/*
 * Wraps Excel in two ways: static methods read sheets through an OLE DB connection to the file,
 * and instance methods drive a running Excel application over COM. Every static GetDataTable
 * overload ends in the SheetData version, which builds a select statement and runs it on a
 * connection from GetConnection. An instance holds one application, one workbook and a current
 * worksheet. An Open overload must run first, a GetSheet call picks the sheet after
 * Open(fileName), and the cell, chart, format and read methods then act on that sheet. Close, also
 * reached through Dispose, releases the COM references and quits Excel, and MergeColumn and
 * MergeSheet combine these pieces to build a new workbook from several source files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;

namespace ExcelService
{
    /// <summary>
    /// Instances own the Excel application they start in Open; only Close or Dispose quits it, and
    /// until then the process keeps running.
    /// </summary>
    public class ExcelHelper : IDisposable
    {
        /// <summary>
        /// Set by the Open overloads; AppHidden, DelRange, AddSheet, CopySaveFile and GetApp use
        /// it, so they need an Open call first.
        /// </summary>
        private Excel.Application xApp;//Excel应用程序
        private Excel.Workbook xBook;//工作簿
        /// <summary>
        /// Scratch range reused by many methods, each one overwriting it; Close releases only the
        /// range held at that moment.
        /// </summary>
        private Excel.Range range;
        /// <summary>
        /// Current worksheet that the cell, chart and format methods act on. Open() sets it to the
        /// new workbook's active sheet, and GetSheet, GetSheetObj, AddSheet and AddFirstSheet
        /// replace it. Open(fileName) leaves it as it was, so a GetSheet call must follow.
        /// </summary>
        private Excel.Worksheet xSheet;//工作表
        /// <summary>
        /// Holds the last rectangle shape found by WriteRectangleValue so that Close can release
        /// it.
        /// </summary>
        private Excel.Rectangle rectangle;
        /// <summary>
        /// Read by Open(bool) and overwritten by a successful Open(string, bool).
        /// </summary>
        public string fileName;

        /// <summary>
        /// Creates a helper with no file; use Open() to start a new workbook or Open(string) to
        /// load one.
        /// </summary>
        public ExcelHelper()
        {
            
        }

        /// <summary>
        /// True before any Open succeeds, after Close, or after tranObject was given null.
        /// </summary>
        public bool IsNull()
        {
            return xBook == null;
        }

        /// <summary>
        /// Only stores the path; nothing is opened until Open(bool) is called.
        /// </summary>
        public ExcelHelper(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Reads with the first row as headers (IsColumn true). columns goes into the select list
        /// as given, and top is the row limit as text.
        /// </summary>
        public static System.Data.DataTable GetDataTable(string fileName, string sheetName, string columns, string top)
        {
            SheetData sd = new SheetData();
            sd.FileName = fileName;
            sd.SheetName = sheetName;
            sd.Columns = columns;
            sd.Top = top;
            sd.IsColumn = true;
            return GetDataTable(sd);
        }

        /// <summary>
        /// Same as the four-argument overload, but the caller chooses whether the first row holds
        /// headers; with isColumn false the provider supplies the column names.
        /// </summary>
        public static System.Data.DataTable GetDataTable(string fileName, string sheetName, string columns, string top, bool isColumn)
        {
            SheetData sd = new SheetData();
            sd.FileName = fileName;
            sd.Top = top;
            sd.IsColumn = isColumn;
            sd.SheetName = sheetName;
            sd.Columns = columns;
            return GetDataTable(sd);
        }

        //读取工作表数据
        public static System.Data.DataTable GetDataTable(SheetData s)
        {
            // GetConnection returns a connection that is already open, and the finally block
            // closes it whether the query succeeds or fails.
            OleDbConnection conn = GetConnection(s.FileName, s.IsColumn);

            DataTable dt = new DataTable();
            try
            {
                int topCount;
                // Top only takes effect when it parses as an integer: "10" gives " top 10", while
                // null, "" or "ten" give no limit.
                string strTop = (!String.IsNullOrEmpty(s.Top) && int.TryParse(s.Top, out topCount)) ? " top " + topCount : "";

                // Example: Columns "[Name],[Age]", SheetName "Data" and Top "5" produce "select
                // top 5 [Name],[Age] from [Data$]". Columns goes in unchanged, so names with
                // spaces must arrive bracketed, and the sheet name gets the trailing $ the Excel
                // provider uses for a whole sheet.
                string strSql = "select " + strTop + " " + s.Columns + " from [" + s.SheetName + "$]";
                OleDbDataAdapter ada = new OleDbDataAdapter(strSql, conn);
                ada.Fill(dt);
            }
            catch (Exception exp)
            {
                // Callers receive a plain Exception that holds only the message text, not the
                // original exception type.
                throw new Exception(exp.Message);
            }//结束catch
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return dt;
        }

        //得到工作簿中的工作表名
        public static String[] GetSheetNames(string fileName)
        {
            // Opens a connection only to read the workbook's schema table of tables.
            OleDbConnection conn = GetConnection(fileName, true);
            // The fourth restriction is TABLE_TYPE, so only rows of type TABLE come back; catalog,
            // schema and name are left unrestricted.
            DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            List<String> list = new List<string>();
            foreach (DataRow r in dt.Rows)
            {
                // Quotes are stripped before the trailing $ is removed, so "'My Sheet$'" becomes
                // "My Sheet" and "Data$" becomes "Data".
                string name = DelEnd(r["Table_Name"].ToString().Replace("'", ""), "$");
                // Entries whose trimmed name ends in "$FilterDatabase" or "$_" are left out of the
                // returned names.
                if (!name.EndsWith("$FilterDatabase") && !name.EndsWith("$_"))
                {
                    list.Add(name);
                }
            }
            conn.Close();
            return list.ToArray();
        }

        /// <summary>
        /// Removes one trailing occurrence of endwith: DelEnd("a$$", "$") gives "a$", and a string
        /// without that ending comes back unchanged. An empty endwith always matches but removes
        /// nothing.
        /// </summary>
        public static string DelEnd(string str, string endwith)
        {
            if (str.EndsWith(endwith))
            {
                str = str.Substring(0, str.Length - endwith.Length);
            }
            return str;
        }


        /// <summary>
        /// Returns an opened connection that the caller must close. HDR=Yes makes the first row the
        /// column names, and HDR=No reads it as data.
        /// </summary>
        public static OleDbConnection GetConnection(string fileName, bool isColumn)
        {
            string con = String.Format("Provider=Microsoft.Ace.OleDb.12.0;Data Source={0};Extended Properties=\"Excel 12.0;HDR={1}\";", fileName, isColumn ? "Yes" : "No");
            OleDbConnection conn = new OleDbConnection(con);
            try
            {
                conn.Open();
            }
            catch
            {
                // Any failure to open with the ACE 12.0 provider, whether the provider is missing
                // or the file can't be read, triggers one retry with Jet 4.0 and Excel 8.0
                // settings. If that retry also fails, its exception reaches the caller.
                conn.ConnectionString = String.Format("Provider=Microsoft.Jet.OleDb.4.0;Data Source={0};Extended Properties=\"Excel 8.0;HDR={1}\";", fileName, isColumn ? "Yes" : "No");
                conn.Open();
            }
            return conn;
        }

        /// <summary>
        /// Reads every column of the sheet, with headers and no row limit.
        /// </summary>
        public static System.Data.DataTable GetDataTable(string fileName, string sheetName)
        {
            return GetDataTable(fileName, sheetName, "*", null);
        }

        /// <summary>
        /// Reads every column with headers, limited to top rows when top parses as an integer.
        /// </summary>
        public static System.Data.DataTable GetDataTable(string fileName, string sheetName, string top)
        {
            return GetDataTable(fileName, sheetName, "*", top);
        }

        /// <summary>
        /// 使原来的对象更改引用
        /// </summary>
        /// <param name="xBook">Excel.Workbook对象</param>
        /// <returns></returns>
        public bool tranObject(Excel.Workbook xBook)
        {
            // Replaces only the workbook reference; xApp and xSheet keep their values, and the
            // result is always true.
            this.xBook = xBook;
            return true;
        }

        /// <summary>
        /// 隐藏excel
        /// </summary>
        public void AppHidden()
        {
            // Dereferences xApp, so an Open overload must have run first.
            xApp.Visible = false;
        }

        /// <summary>
        /// 列转换为Excel标识列名
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public string ToExcelCellIndex(int row, int col)
        {
            // Converts a 1-based row and column to A1 notation with a bijective base-26 loop. For
            // col 28, 27 gives 'B' and leaves 1, then 0 gives 'A', so (3, 28) yields "AB3", while
            // col 26 yields "Z". Each pass decrements first, so 26 maps to Z instead of carrying.
            string colIndex = "";
            do
            {
                col--;
                // 65 is the character code of 'A'; each letter is prepended, so the letters are
                // built from the last one backwards.
                colIndex = (char)(65 + col % 26) + colIndex;
                col = col / 26;
            }
            while (col > 0);

            return colIndex += row;
        }

        /// <summary>
        /// 工作表操作
        /// </summary>
        public void Protect(string pwd, bool isSelect)
        {
            // Does nothing when the sheet's contents are already protected, so an existing
            // password is never replaced.
            if (!xSheet.ProtectContents)
            {
                // Arguments follow Worksheet.Protect: password, DrawingObjects, Contents,
                // Scenarios, UserInterfaceOnly, then eleven Allow options. Contents is always
                // protected, isSelect also drives the drawing, scenario and interface-only flags,
                // and every Allow option is off.
                xSheet.Protect(pwd, isSelect, true, isSelect, isSelect, false, false, false, false, false, false, false, false, false, false, false);

                // Selection is blocked entirely when isSelect is false and left unrestricted when
                // it is true.
                if (!isSelect)
                {
                    xSheet.EnableSelection = Excel.XlEnableSelection.xlNoSelection;
                }
                else
                {
                    xSheet.EnableSelection = Excel.XlEnableSelection.xlNoRestrictions;
                }
            }
        }

        public void UnProtect(string pwd)
        {
            // Skips the call when the contents are not protected, so a wrong password only raises
            // an error on a protected sheet.
            if (xSheet.ProtectContents)
            {
                xSheet.Unprotect(pwd);
            }
        }

        /// <summary>
        /// 打开Excel文件，准备操作
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>bool</returns>
        public bool Open(string fileName)
        {
            // Opens the file with Excel hidden.
            return Open(fileName, false);
        }

        /// <summary>
        /// Returns false without starting Excel when the file does not exist. On success the
        /// workbook is loaded, but xSheet is not set.
        /// </summary>
        public bool Open(string fileName, bool isVisible)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    return false;
                }
                xApp = new Excel.ApplicationClass(); //启动Excel
                if (null == xApp)
                {
                    return false;
                }
                xApp.Visible = isVisible;
                // Alerts are switched off so that prompts do not stop the automation waiting for a
                // user.
                xApp.DisplayAlerts = false;

                xBook = xApp.Workbooks.Open(
                        fileName, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value);

                // Screen updating stays off for the rest of the session; only CopySaveFile turns
                // it back on.
                xApp.ScreenUpdating = false; //关闭屏幕更新
                xApp.DisplayAlerts = false;
                if (null == xBook)
                {
                    return false;
                }

                // The path is stored only after the workbook has opened.
                this.fileName = fileName;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void AddChart(string chartType, int chartStartRow, int chartStartCol, int chartEndRow, int chartEndCol, int dataStartRow, int dataStartCol, int dataEndRow, int dataEndCol)
        {
            // Passing Type.Missing returns the current sheet's whole ChartObjects collection.
            ChartObjects chartObjects = (ChartObjects)xSheet.ChartObjects(Type.Missing);
            // The chart is sized to cover the block from the start cell to the end cell, taking
            // its left, top, width and height in points.
            range = xSheet.get_Range(ToExcelCellIndex(chartStartRow, chartStartCol), ToExcelCellIndex(chartEndRow, chartEndCol));
            ChartObject chartObject = chartObjects.Add((double)range.Left, (double)range.Top, (double)range.Width, (double)range.Height);
            Chart chart = chartObject.Chart;

            range = xSheet.get_Range(ToExcelCellIndex(dataStartRow, dataStartCol), ToExcelCellIndex(dataEndRow, dataEndCol));
            chart.SetSourceData(range, Type.Missing);
            // chartType must be an XlChartType member name such as "xlLine" or
            // "xlColumnClustered". Enum.Parse throws for any other text, and by then the chart has
            // already been added.
            chart.ChartType = (XlChartType)Enum.Parse(typeof(XlChartType), chartType);

        }

        /// <summary>
        /// index may be a chart name or its 1-based position in the sheet's ChartObjects
        /// collection.
        /// </summary>
        public void SetChartSourceData(object index, int startRow, int startCol, int endRow, int endCol)
        {
            ChartObject chartObject = (ChartObject)xSheet.ChartObjects(index);
            Chart chart = chartObject.Chart;
            chart.SetSourceData(xSheet.get_Range(ToExcelCellIndex(startRow, startCol), ToExcelCellIndex(endRow, endCol)), Type.Missing);
        }

        /// <summary>
        /// Returns true when any process named EXCEL is running, including ones this helper did not
        /// start.
        /// </summary>
        public bool FindExcel()
        {
            bool isExist = false;
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("EXCEL");

            if (processes.Length > 0)
            {
                isExist = true;
                return isExist;
            }

            return isExist;


        }

        /// <summary>
        /// Looks the chart up by name; a missing name raises a COM error.
        /// </summary>
        public int GetChartIndex(string chartName)
        {
            ChartObject chartObject = (ChartObject)xSheet.ChartObjects(chartName);
            return chartObject.Index;
        }

        /// <summary>
        /// Returns the index of the first chart whose bounds, edges included, contain the
        /// bottom-right corner of cell (row, col), or -1 when no chart does.
        /// </summary>
        public int GetChartIndex(int row, int col)
        {

            ChartObjects chartObjects = (ChartObjects)xSheet.ChartObjects(Type.Missing);
            range = (Excel.Range)xSheet.Cells[row, col];
            // x and y are the cell's right and bottom edges in points. A cell with Left 48, Width
            // 48, Top 15 and Height 15 gives the point (96, 30).
            double x = (double)range.Left + (double)range.Width;
            double y = (double)range.Top + (double)range.Height;
            foreach (ChartObject chartObject in chartObjects)
            {
                double chartObjectLeft = chartObject.Left;
                double chartObjectRight = chartObject.Left + chartObject.Width;
                double chartObjectTop = chartObject.Top;
                double chartObjectBottom = chartObject.Top + chartObject.Height;
                if (x <= chartObjectRight && x >= chartObjectLeft && y >= chartObjectTop && y <= chartObjectBottom)
                {
                    return chartObject.Index;
                }


            }
            return -1;
        }

        /// <summary>
        /// ColorTranslator.ToOle turns the color into the OLE color integer that Interior.Color
        /// takes.
        /// </summary>
        public void SetBackColor(int row, int col, System.Drawing.Color color)
        {
            range = (Excel.Range)xSheet.Cells[row, col];
            range.Interior.Color = System.Drawing.ColorTranslator.ToOle(color);
        }

        /// <summary>
        /// Copies the chart through the clipboard, pastes it with its top-left corner at the target
        /// cell, and returns the sheet's chart count after the paste.
        /// </summary>
        public int CopyChart(object index, int toRow, int toCol)
        {
            ChartObject chartObject = (ChartObject)xSheet.ChartObjects(index);
            chartObject.Copy();
            xSheet.Paste(xSheet.get_Range(ToExcelCellIndex(toRow, toCol), Type.Missing), Type.Missing);
            return ((ChartObjects)xSheet.ChartObjects(Type.Missing)).Count;

        }

        /// <summary>
        /// Makes one COM call per cell, so it is slower than Write for large tables. With isColumn
        /// true the column names go on beginRow and the data starts one row lower.
        /// </summary>
        public void WriteDataTable(int beginRow, int beginCol, System.Data.DataTable dt, bool isColumn)
        {
            if (isColumn)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                    xSheet.Cells[beginRow, beginCol + j] = dt.Columns[j].ColumnName;
                beginRow++;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {

                    xSheet.Cells[beginRow + i, beginCol + j] = dt.Rows[i][j];
                }
            }
        }

        /// <summary>
        /// Writes only the header row: the column names run across from (beginRow, beginCol).
        /// </summary>
        public void WriteColumns(int beginRow, int beginCol, System.Data.DataTable dt)
        {
            for (int j = 0; j < dt.Columns.Count; j++)
                xSheet.Cells[beginRow, beginCol + j] = dt.Columns[j].ColumnName;
        }

        /// <summary>
        /// Writes the whole table with one assignment of a 2-D array to a range and returns the
        /// number of sheet rows used. A null or empty table writes nothing, not even headers, and
        /// returns 0.
        /// </summary>
        public int Write(int beginRow, int beginCol, DataTable dt, bool isColumn)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return 0;
            }
            int n = dt.Rows.Count;
            if (isColumn)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                    xSheet.Cells[beginRow, beginCol + j] = dt.Columns[j].ColumnName;
                beginRow++;
                // Example: 3 rows, 2 columns, start (1, 1) and isColumn true put the names in
                // A1:B1 and the data in A2:B4, and the method returns 4.
                n++;
            }
            // The array is 0-based, and the range is sized to exactly Rows.Count by Columns.Count
            // cells, so each element lands in one cell.
            object[,] objData = new object[dt.Rows.Count, dt.Columns.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {

                    objData[i, j] = dt.Rows[i][j];
                }
            }
            range = xSheet.get_Range(ToExcelCellIndex(beginRow, beginCol), ToExcelCellIndex(beginRow + dt.Rows.Count - 1, beginCol + dt.Columns.Count - 1));
            range.Value2 = objData;
            return n;
        }

        /// <summary>
        /// 删除范围内所有单元格，并将单元格下方的所有内容上移动
        /// </summary>
        /// <returns></returns>
        /// <param name="startRow">起始行</param>
        /// <param name="startColumn">起始列</param>
        /// <param name="endRow">终止行</param>
        /// <param name="endColumn">终止列</param>
        /// <param name="IsDeleteEntireRow">是否删除整行</param>
        public void DelRange(int startRow, int startColumn, int endRow, int endColumn, bool IsDeleteEntireRow)
        {
            // Uses xApp.Cells and xApp.get_Range, which address the application's active sheet
            // rather than xSheet; Select also needs that sheet to be active.
            range = xApp.get_Range(xApp.Cells[startRow, startColumn], xApp.Cells[endRow, endColumn]);
            range.Select();
            if (IsDeleteEntireRow)
            {
                // With IsDeleteEntireRow, every row the range touches is removed whole; otherwise
                // only the cells go, and the cells below shift up.
                range.EntireRow.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
            }
            else
            {
                range.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
            }
        }

        /// <summary>
        /// 写入单元格
        /// </summary>
        /// <returns>写入条数</returns>
        public int WriteToCell(int row, int col, object o)
        {
            // Always returns 1, the number of cells written.
            xSheet.Cells[row, col] = o;
            return 1;
        }

        /// <summary>
        ///  写入标签
        /// </summary>
        public int WriteRectangleValue(string objName, string value)
        {
            // Finds the rectangle shape by name on the current sheet and keeps it in the field for
            // Close to release.
            rectangle = (Excel.Rectangle)xSheet.Rectangles(objName);
            rectangle.Text = value.ToString();
            return 1;
        }

        /// <summary>
        /// 关闭Excel
        /// </summary>
        /// <returns></returns>
        public void Close()
        {
            // Releases objects from the smallest up: the shape and range first, then the sheet,
            // the workbook and the application. Each field is set to null, so a second Close or
            // Dispose skips it.
            if (null != rectangle)
            {
                Marshal.ReleaseComObject(rectangle);
                rectangle = null;
            }
            if (null != range)
            {
                Marshal.ReleaseComObject(range);
                range = null;
            }
            if (null != xSheet)
            {
                Marshal.ReleaseComObject(xSheet);
                xSheet = null;
            }
            if (null != xBook)
            {
                Marshal.ReleaseComObject(xBook);
                xBook = null;
            }
            if (null != xApp)
            {
                // Closes every workbook the application has open, then quits it.
                xApp.Application.Workbooks.Close();
                xApp.Quit();
                Marshal.ReleaseComObject(xApp);
                xApp = null;
            }
            // Forces a collection so the runtime wrappers still reachable only through garbage are
            // finalized and the Excel process can exit.
            GC.Collect();

        }


        /// <summary>
        /// 关闭Excel
        /// </summary>
        /// <returns></returns>
        public static void Close(Excel.Worksheet sheet, Excel.Workbook book, Excel.Application app)
        {

            // Setting the parameters to null changes only this method's copies; the caller's
            // variables still hold the released objects.
            if (null != sheet)
            {
                Marshal.ReleaseComObject(sheet);
                sheet = null;
            }
            if (null != book)
            {
                // Unlike the instance Close, this closes the workbook itself before releasing it,
                // passing Type.Missing for every argument.
                book.Close(Type.Missing, Type.Missing, Type.Missing);
                Marshal.ReleaseComObject(book);
                book = null;
            }
            if (null != app)
            {
                app.Application.Workbooks.Close();
                app.Quit();
                Marshal.ReleaseComObject(app);
                app = null;
            }
            //操作完成之后释放资源，避免Excel进程没有退出
            GC.Collect();
        }

        public void SetCheckCompatibility(bool value)
        {
            // Sets whether the compatibility checker runs automatically when the workbook is
            // saved.
            xBook.CheckCompatibility = value;
        }

        /// <summary>
        /// 创建Excel对象
        /// </summary>
        /// <returns></returns>
        public void Open()
        {
            // Starts a hidden Excel with alerts off, adds a new workbook and makes its active
            // sheet current, so the cell methods can run straight away.
            xApp = new Excel.ApplicationClass();
            xApp.Visible = false;
            xApp.DisplayAlerts = false;
            xBook = xApp.Workbooks.Add(true);
            // A failure to set CheckCompatibility is ignored, so creating the workbook still
            // succeeds.
            try
            {
                xBook.CheckCompatibility = false;
            }
            catch
            {
            }
            xSheet = xBook.ActiveSheet as Excel.Worksheet;
        }

        /// <summary>
        /// 添加工作表
        /// </summary>
        public void AddSheet()
        {
            // Falls back to the active sheet when no sheet is current, then adds a new sheet after
            // the current one and makes the new sheet current.
            if (xSheet == null)
            {
                xSheet = xBook.ActiveSheet as Excel.Worksheet;
            }
            // Worksheets.Add takes Before, After, Count and Type; here the current sheet is the
            // After argument.
            xSheet = xApp.Worksheets.Add(Type.Missing, xSheet, Type.Missing, Type.Missing) as Excel.Worksheet;
        }

        /// <summary>
        /// 更新第一页为工作表
        /// </summary>
        public void AddFirstSheet()
        {
            // GetSheet(1) makes the first sheet current so that the new sheet is added before it;
            // the new sheet then becomes current.
            GetSheet(1);
            xSheet = xApp.Worksheets.Add(xSheet, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;
        }

        /// <summary>
        /// Uses the path given to the constructor or stored by an earlier successful Open.
        /// </summary>
        public bool Open(bool isVisible)
        {
            return Open(fileName, isVisible);
        }


        public void CopySaveFile(string path)
        {
            // Each Copy with neither Before nor After puts the sheet into a new workbook, which
            // becomes the active workbook that the loop then saves.
            xApp.ScreenUpdating = false;
            foreach (Excel.Worksheet sheet in xBook.Sheets)
            {
                sheet.Copy(Type.Missing, Type.Missing);
                string fileName = Path.GetFileNameWithoutExtension(path);
                string directory = Path.GetDirectoryName(path) + "\\";
                // Example: path "out\report.xls" and sheet "Data" give "out\report_Data.xls". The
                // extension of path is dropped, and .xls is always used.
                string newFileName = fileName + "_" + sheet.Name + ".xls";
                string fullPath = directory + newFileName;
                // The new workbooks are saved but not closed here; they stay open in the
                // application until it quits.
                xApp.ActiveWorkbook.SaveAs(fullPath, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            // Screen updating comes back on only after every sheet has been saved.
            xApp.ScreenUpdating = true;
        }

        /// <summary>
        /// 复制表单
        /// </summary>
        public void CopySheet()
        {
            xSheet.Activate();
            xSheet.Select(Type.Missing);
            // The used range goes to the clipboard for a later PasteSheet, which may target
            // another current sheet.
            xSheet.UsedRange.Copy(Type.Missing);
        }

        public void PasteSheet()
        {
            // Pastes the clipboard at A1 of the current sheet, formats first and values second, so
            // formulas from the source arrive as their computed values. A copy such as CopySheet
            // must come first.
            xSheet.Activate();
            xSheet.Select(Type.Missing);
            xSheet.get_Range("A1", Type.Missing).PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing);
            xSheet.get_Range("A1", Type.Missing).PasteSpecial(XlPasteType.xlPasteValues, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="Page">工作表</param>
        public void GetSheet(int Page)
        {
            // Sheets is 1-based, and the cast fails if the sheet at that position is a chart sheet
            // rather than a worksheet.
            xSheet = (Excel.Worksheet)xBook.Sheets[Page];
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="sheetName">工作表名</param>
        public void GetSheet(string sheetName)
        {
            // Looks the sheet up by name; an unknown name raises a COM error.
            xSheet = (Excel.Worksheet)xBook.Sheets[sheetName];
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="sheet">工作表</param>
        public void GetSheet(object sheet)
        {
            // Accepts either a 1-based index or a name, passed straight to the Sheets indexer.
            xSheet = (Excel.Worksheet)xBook.Sheets[sheet];
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="Page">工作表</param>
        public Excel.Worksheet GetSheetObj(int Page)
        {
            // Like GetSheet(int), this also makes the sheet current before returning it.
            xSheet = (Excel.Worksheet)xBook.Sheets[Page];
            return xSheet;
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="sheetName">工作表名</param>
        public Excel.Worksheet GetSheetObj(string sheetName)
        {
            // Like GetSheet(string), this also makes the named sheet current.
            xSheet = (Excel.Worksheet)xBook.Sheets[sheetName];
            return xSheet;
        }

        /// <summary>
        /// 读取一行
        /// </summary>
        /// <param name="row">行号</param>
        /// <example>
        /// <code>
        /// ExcelHelper eh = new ExcelHelper(source_msExcel);
        /// eh.Open();
        /// eh.GetSheet(1);
        /// List&lt;object&gt; list = eh.Read(1);
        /// foreach(object name in list)
        /// {
        ///   Console.WriteLine(name);
        /// }
        ///  </code>
        /// </example>
        /// <returns>返回该行各单元格的文本</returns>
        public List<object> Read(int row)
        {
            List<object> colList = new List<object>();

            // Reads from column 1 through the last used column: a used range that starts in column
            // 3 and spans 4 columns gives i from 1 to 6. Each value is the cell's displayed Text,
            // not its stored value.
            for (int i = 1; i < xSheet.UsedRange.Columns.Count + xSheet.UsedRange.Column; i++)
            {
                colList.Add(((Excel.Range)xSheet.Cells[row, i]).Text);
            }
            return colList;
        }

        /// <summary>
        /// 获取工作表的页数
        /// </summary>
        /// <returns>页数</returns>
        public int GetSheetCount()
        {
            // Counts every sheet, chart sheets included.
            return xBook.Sheets.Count;
        }

        /// <summary>
        /// 获取工作表名
        /// </summary>
        /// <returns>获取工作表名的数组</returns>
        public string[] GetSheets()
        {
            string[] names = new string[xBook.Sheets.Count];
            // Sheets is 1-based, so the 0-based array slot Page holds sheet Page + 1.
            for (int Page = 0; Page < xBook.Sheets.Count; Page++)
            {
                names[Page] = ((Excel.Worksheet)xBook.Sheets[Page + 1]).Name;
            }
            return names;
        }

        public Dictionary<string, bool> GetProtectSheets()
        {
            // Maps each sheet name to whether its contents are protected; sheet names are unique
            // within a workbook, so Add never meets a duplicate key.
            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            for (int Page = 0; Page < xBook.Sheets.Count; Page++)
            {
                Excel.Worksheet sheet = (Excel.Worksheet)xBook.Sheets[Page + 1];
                dic.Add(sheet.Name, sheet.ProtectContents);
            }
            return dic;
        }

        public Dictionary<string, bool> GetVisibleSheets()
        {
            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            for (int Page = 0; Page < xBook.Sheets.Count; Page++)
            {
                Excel.Worksheet sheet = (Excel.Worksheet)xBook.Sheets[Page + 1];
                // Hidden and very hidden sheets both map to false; only xlSheetVisible counts as
                // visible.
                bool isVisible = sheet.Visible == XlSheetVisibility.xlSheetVisible;
                dic.Add(sheet.Name, isVisible);
            }
            return dic;
        }

        /// <summary>
        /// Treats the first used row as column names and the rest as data. Value2 of a multi-cell
        /// range is a 1-based object[,], while a single-cell used range gives a scalar, so the cast
        /// needs at least two used cells.
        /// </summary>
        public System.Data.DataTable ReadWithColumn()
        {
            object[,] objData = (object[,])xSheet.UsedRange.Value2;
            DataTable data = new DataTable();
            for (int j = 0; j < objData.GetLength(1); j++)
            {
                data.Columns.Add();
                // Blank header cells keep the default names DataTable assigns (Column1, Column2
                // …); the same header text twice makes the DataTable throw.
                if (objData[1, j + 1] != null)
                {
                    data.Columns[j].ColumnName = objData[1, j + 1].ToString();
                }
            }
            // Example: a 3-by-2 used range takes its columns from array row 1, and i runs over 1
            // and 2 to read data from array rows 2 and 3.
            for (int i = 1; i < objData.GetLength(0); i++)
            {
                DataRow dr = data.NewRow();
                for (int j = 0; j < objData.GetLength(1); j++)
                {
                    dr[j] = objData[i + 1, j + 1];
                }
                data.Rows.Add(dr);
            }
            return data;
        }

        /// <summary>
        /// 读取含列头的数据
        /// </summary>
        /// <param name="beginRow">起始行</param>
        /// <param name="beginCol">起始列</param>
        /// <returns></returns>
        public System.Data.DataTable ReadWithColumn(int beginRow, int beginCol)
        {
            // The end cell comes from the used range's row and column counts, so it is the last
            // used cell only when the used range starts at A1.
            range = xSheet.get_Range(ToExcelCellIndex(beginRow, beginCol), ToExcelCellIndex(xSheet.UsedRange.Rows.Count, xSheet.UsedRange.Columns.Count));
            object[,] objData = (object[,])range.Value2;
            DataTable data = new DataTable();
            for (int j = 0; j < objData.GetLength(1); j++)
            {
                data.Columns.Add();
                // Every header cell must hold a value: a blank one is null, and ToString then
                // throws.
                data.Columns[j].ColumnName = objData[1, j + 1].ToString();
            }
            for (int i = 1; i < objData.GetLength(0); i++)
            {
                DataRow dr = data.NewRow();
                for (int j = 0; j < objData.GetLength(1); j++)
                {
                    dr[j] = objData[i + 1, j + 1];
                }
                data.Rows.Add(dr);
            }
            return data;
        }

        /// <summary>
        /// 读取含列头的数据
        /// </summary>
        /// <param name="beginRow">起始行</param>
        /// <param name="beginCol">起始列</param>
        /// <param name="endRow">结束行</param>
        /// <param name="endCol">结束列</param>
        /// <returns></returns>
        public System.Data.DataTable ReadWithColumn(int beginRow, int beginCol, int endRow, int endCol)
        {
            range = xSheet.get_Range(ToExcelCellIndex(beginRow, beginCol), ToExcelCellIndex(endRow, endCol));
            object[,] objData = (object[,])range.Value2;
            DataTable data = new DataTable();
            for (int j = 0; j < objData.GetLength(1); j++)
            {
                data.Columns.Add();
                // Null or empty header cells keep the DataTable's default column names.
                if (objData[1, j + 1] != null && objData[1, j + 1].ToString() != "")
                {
                    data.Columns[j].ColumnName = objData[1, j + 1].ToString();
                }
            }
            for (int i = 1; i < objData.GetLength(0); i++)
            {
                DataRow dr = data.NewRow();
                for (int j = 0; j < objData.GetLength(1); j++)
                {
                    dr[j] = objData[i + 1, j + 1];
                }
                data.Rows.Add(dr);
            }
            return data;
        }

        /// <summary>
        /// 读取Excel数据
        /// </summary>
        public System.Data.DataTable Read()
        {
            // Reads the used range with no header row: every array row becomes a DataRow, and the
            // columns keep their default names.
            object[,] objData = (object[,])xSheet.UsedRange.Value2;

            DataTable data = new DataTable();
            for (int j = 0; j < objData.GetLength(1); j++)
            {
                data.Columns.Add();
            }
            for (int i = 0; i < objData.GetLength(0); i++)
            {
                DataRow dr = data.NewRow();
                for (int j = 0; j < objData.GetLength(1); j++)
                {

                    // The array is 1-based in both dimensions, hence the +1 on each index.
                    dr[j] = objData[i + 1, j + 1];
                }
                data.Rows.Add(dr);
            }
            return data;
        }

        /// <summary>
        /// 读取Excel数据
        /// </summary>
        /// <param name="beginRow">开始的行数</param>
        /// <param name="beginCol">开始的列数</param>
        /// <param name="endRow">结束的行数</param>
        /// <param name="endCol">结束的列数</param>
        /// <returns></returns>
        public System.Data.DataTable Read(int beginRow, int beginCol, int endRow, int endCol)
        {
            // Reads the block from (beginRow, beginCol) to (endRow, endCol) with no header; a
            // single-cell block gives a scalar Value2, and the cast then fails.
            range = xSheet.get_Range(ToExcelCellIndex(beginRow, beginCol), ToExcelCellIndex(endRow, endCol));
            object[,] objData = (object[,])range.Value2;
            DataTable data = new DataTable();
            DataRow dr = null;
            for (int j = 0; j < objData.GetLength(1); j++)
            {
                data.Columns.Add();
            }
            for (int i = 0; i < objData.GetLength(0); i++)
            {
                dr = data.NewRow();
                for (int j = 0; j < objData.GetLength(1); j++)
                {

                    dr[j] = objData[i + 1, j + 1];
                }
                data.Rows.Add(dr);
            }

            return data;
        }

        /// <summary>
        /// 另存为Excel文件
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>成功则返回true,失败则返回false</returns>
        public bool SaveAs(string fileName)
        {
            // Saved is set first, marking the workbook clean. The method returns true on every
            // path, since failures surface as exceptions from SaveAs.
            xBook.Saved = true;
            // xlWorkbookNormal is the file format, and xlNoChange keeps the current access mode.
            xBook.SaveAs(fileName, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            return true;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <returns></returns>
        public void Save()
        {
            // Saves to the path the workbook already has.
            xBook.Saved = true;
            xBook.Save();
        }

        /// <summary>
        /// 获得一个单元格的内容
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        public object GetCell(int row, int col)
        {
            // Returns the displayed Text, so a number shown with format 0.00 comes back as the
            // string "1.50" rather than 1.5.
            return ((Excel.Range)xSheet.Cells[row, col]).Text;
        }

        /// <summary>
        /// 是否可视
        /// </summary>
        /// <param name="isVisible">true为可用,false为不可视</param>
        /// <returns></returns>
        public void setVisible(bool isVisible)
        {
            // Same effect as SetSheetVisible; hiding uses xlSheetHidden, not very hidden.
            if (isVisible == false)
                xSheet.Visible = XlSheetVisibility.xlSheetHidden;
            else
                xSheet.Visible = XlSheetVisibility.xlSheetVisible;
        }


        /// <summary>
        /// 插入行数
        /// </summary>
        /// <param name="startRow">开始行</param>
        /// <param name="count">插入行数</param>
        public void InsertRow(int startRow, int count)
        {
            // The same row range is inserted count times, and each insert pushes the rows below
            // down by one. With count 3 at row 5, rows 5 to 7 are new and the old row 5 ends up at
            // row 8.
            Excel.Range xlRow = (Excel.Range)xSheet.Rows.get_Item(startRow, Missing.Value);
            for (int i = 0; i < count; i++)
            {
                xlRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, Missing.Value);
            }
            xlRow = null;

        }

        /// <summary>
        /// 插入列
        /// </summary>
        /// <param name="startCol">开始列</param>
        /// <param name="count">插入个数</param>
        public void InsertColumn(int startCol, int count)
        {
            // Same pattern for columns: count 2 at column 3 moves the old column C to E.
            Excel.Range xlCol = (Excel.Range)xSheet.Columns.get_Item(startCol, Missing.Value);
            for (int i = 0; i < count; i++)
            {
                xlCol.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, Missing.Value);

            }
            xlCol = null;
        }

        /// <summary>
        /// 合并单元格 
        /// </summary>
        /// <param name="beginrow">起始行</param>
        /// <param name="begincol">起始列</param>
        /// <param name="endrow">结束行</param>
        /// <param name="endcol">结束列</param>
        public void MergeCell(int beginrow, int begincol, int endrow, int endcol)
        {
            // Merge(true) merges across, so each row of the block becomes its own merged cell
            // instead of one merged block.
            xSheet.get_Range(xSheet.Cells[beginrow, begincol], xSheet.Cells[endrow, endcol]).Merge(true);
        }

        /// <summary>
        /// 复制行并插入
        /// </summary>
        /// <param name="targetRow"></param>
        /// <param name="copyRow"></param>
        public void InsertCopyRow(int targetRow, int copyRow)
        {
            // Copies the source row to the clipboard; inserting at the target row while that copy
            // is pending inserts the copied row there and shifts the rows below down.
            Excel.Range copyRanges = (Excel.Range)xSheet.Rows.get_Item(copyRow, Missing.Value);
            copyRanges.Copy(Missing.Value);
            Excel.Range targetRanges = (Excel.Range)xSheet.Rows.get_Item(targetRow, Missing.Value);
            targetRanges.Insert(Excel.XlInsertShiftDirection.xlShiftDown, Missing.Value);
        }


        /// <summary>
        /// 复制行部分范围
        /// </summary>
        public void CopyRowRange(int targetRow, int sourceRow, int startCol, int colCount, int rowCount)
        {
            // Copies one row segment into a block rowCount rows high, and Excel repeats the source
            // to fill it. Example: sourceRow 5, startCol 2, colCount 3, rowCount 4 and targetRow
            // 10 copy B5:D5 into B10:D13.
            Excel.Range xlRange = xSheet.get_Range(ToExcelCellIndex(sourceRow, startCol), ToExcelCellIndex(sourceRow, startCol + colCount - 1));
            Excel.Range xlRange2 = xSheet.get_Range(ToExcelCellIndex(targetRow, startCol), ToExcelCellIndex(targetRow + rowCount - 1, startCol + colCount - 1));
            xlRange.Copy(xlRange2);
        }

        /// <summary>
        /// 已用行数
        /// </summary>
        public int RowsCount
        {
            get
            {
                // Row count of the used range, taken from its Value2 array. It counts from the
                // first used row, not from row 1, and needs more than one used cell.
                return ((object[,])xSheet.UsedRange.Value2).GetLength(0);
            }
        }

        /// <summary>
        /// 复制列并插入
        /// </summary>
        /// <param name="targetCol"></param>
        /// <param name="copyCol"></param>
        public void InsertCopyColumn(int targetCol, int copyCol)
        {
            // Same as InsertCopyRow, but for a column, shifting the existing columns to the right.
            Excel.Range copyRanges = (Excel.Range)xSheet.Columns.get_Item(copyCol, Missing.Value);
            copyRanges.Copy(Missing.Value);
            Excel.Range targetRanges = (Excel.Range)xSheet.Columns.get_Item(targetCol, Missing.Value);
            targetRanges.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, Missing.Value);
        }

        /// <summary>
        /// 格式化
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startCol"></param>
        /// <param name="endRow"></param>
        /// <param name="endCol"></param>
        /// <param name="htFormat"></param>
        /// <returns></returns>
        public bool SetFormat(int startRow, int startCol, int endRow, int endCol, Hashtable htFormat)
        {
            // Applies only the keys present in htFormat. Values go to the COM properties
            // unchanged, so they must already be of a type Excel accepts, and the method always
            // returns true.
            range = xSheet.get_Range(ToExcelCellIndex(startRow, startCol), ToExcelCellIndex(endRow, endCol));

            if (htFormat.Contains("NumberFormat"))
            {
                // NumberFormatLocal takes the format code in the user's locale.
                range.NumberFormatLocal = htFormat["NumberFormat"];
            }
            if (htFormat.Contains("BoldFont"))
            {
                range.Font.Bold = htFormat["BoldFont"];
            }
            if (htFormat.Contains("SetBorders"))
            {
                // The weight applies to the borders of every cell in the range: 粗 selects xlThick
                // and 细 selects xlThin.
                if (htFormat["SetBorders"].Equals("粗"))
                {
                    // Any other SetBorders value gives xlMedium.
                    range.Borders.Weight = Excel.XlBorderWeight.xlThick;
                }
                else if (htFormat["SetBorders"].Equals("细"))
                {
                    range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                }
                else
                {
                    range.Borders.Weight = Excel.XlBorderWeight.xlMedium;
                }
            }
            // Each edge key takes effect only when its value is exactly 加粗, and it then sets that
            // outer edge to xlMedium; the bottom key must be spelled BottomtThickBorder.
            if (htFormat.Contains("LeftThickBorder") && htFormat["LeftThickBorder"].Equals("加粗"))
            {
                range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = Excel.XlBorderWeight.xlMedium;
            }
            if (htFormat.Contains("RightThickBorder") && htFormat["RightThickBorder"].Equals("加粗"))
            {
                range.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = Excel.XlBorderWeight.xlMedium;
            }
            if (htFormat.Contains("BottomtThickBorder") && htFormat["BottomtThickBorder"].Equals("加粗"))
            {
                range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = Excel.XlBorderWeight.xlMedium;
            }
            if (htFormat.Contains("TopThickBorder") && htFormat["TopThickBorder"].Equals("加粗"))
            {
                range.Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = Excel.XlBorderWeight.xlMedium;
            }
            if (htFormat.Contains("FontName"))
            {
                range.Font.Name = htFormat["FontName"];
            }
            if (htFormat.Contains("FontSize"))
            {
                range.Font.Size = htFormat["FontSize"];
            }
            if (htFormat.Contains("FontColor"))
            {
                range.Font.Color = htFormat["FontColor"];
            }
            if (htFormat.Contains("RowHeight"))
            {
                // RowHeight and ColumnWidth change the whole rows and columns that the range
                // covers.
                range.RowHeight = htFormat["RowHeight"];
            }
            if (htFormat.Contains("ColumnWidth"))
            {
                range.ColumnWidth = htFormat["ColumnWidth"];
            }
            return true;
        }

        /// <summary>
        /// 设置sheet特性
        /// </summary>
        /// <param name="name"></param>
        public void SetSheetName(string name)
        {
            // Excel raises an error when the name is already used by another sheet in the
            // workbook.
            xSheet.Name = name;
        }
        /// <summary>
        /// Same as setVisible, with the flag read the same way.
        /// </summary>
        public void SetSheetVisible(bool visible)
        {
            if (visible)
            {
                xSheet.Visible = XlSheetVisibility.xlSheetVisible;
            }
            else
            {
                xSheet.Visible = XlSheetVisibility.xlSheetHidden;
            }
        }

        #region IDisposable 成员

        /// <summary>
        /// Only calls Close, so a using block quits the Excel that this instance started.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion



        /// <summary>
        /// Builds a new workbook by pulling one column from each source sheet. Column i of dtMerge
        /// names the source column by its Caption: its row 3 holds the file path, row 2 the sheet
        /// name and row 0 the header to write. Grid column i picks the target column through
        /// DisplayIndex + 1, so cols and dtMerge must line up, and dtMerge needs at least four
        /// rows.
        /// </summary>
        public static string MergeColumn(System.Windows.Forms.ProgressBar pbar
            , string filePath, bool isColumn, System.Windows.Forms.DataGridViewColumnCollection cols, DataTable dtMerge)
        {
            Excel.Application app = new Excel.ApplicationClass();
            Excel.Workbook book = app.Workbooks.Add(true);
            Excel.Worksheet sheet = (Excel.Worksheet)book.Worksheets[1];
            try
            {
                pbar.Value = 0;
                // The maximum is the table's column count while the loop runs over cols.Count, so
                // the bar fills only when the two counts match.
                pbar.Maximum = dtMerge.Columns.Count;
                for (int i = 0; i < cols.Count; i++)
                {
                    string columnName = dtMerge.Columns[i].Caption;
                    int newCol = cols[i].DisplayIndex + 1;
                    int newRow = 1;
                    string excelPath = dtMerge.Rows[3][columnName].ToString();
                    string sheetName = dtMerge.Rows[2][columnName].ToString();

                    if (isColumn)
                    {
                        string oldName = dtMerge.Rows[0][columnName].ToString();
                        sheet.Cells[newRow, newCol] = oldName;
                        newRow++;
                    }
                    // The source is read with headers on whatever isColumn says, so the source
                    // sheet needs a header cell equal to columnName; the brackets let that name
                    // contain spaces.
                    DataTable dt = ExcelHelper.GetDataTable(excelPath, sheetName, "[" + columnName + "]", null);
                    for (int row = 0; row < dt.Rows.Count; row++)
                    {
                        // Values are written cell by cell, starting below the header row when one
                        // was written.
                        sheet.Cells[row + newRow, newCol] = dt.Rows[row][columnName];
                    }
                    pbar.Value += 1;
                    // DoEvents lets the form repaint the progress bar between columns.
                    System.Windows.Forms.Application.DoEvents();
                }
                // Column widths are fitted once, after every column has been written.
                sheet.Columns.EntireColumn.AutoFit();

                try
                {
                    book.Saved = true;
                    // SaveCopyAs writes the file to filePath while the workbook in memory keeps no
                    // path of its own.
                    book.SaveCopyAs(filePath);
                    return "导出成功";
                }
                catch (Exception e)
                {
                    // A save failure becomes an error message with the exception text instead of
                    // an exception; any other failure propagates after the finally block.
                    return "导出文件时出错,文件可能正被打开！\n" + e.Message;
                }
            }
            finally
            {
                // Runs on every path, including the returns inside the inner try, closing the
                // workbook and quitting Excel.
                book.Close(true, Type.Missing, Type.Missing);
                app.Quit();
                //操作结束后释放资源
                GC.Collect();
            }
        }

        /// <summary>
        /// Exposes the application that Open started, so MergeSheet can open more workbooks in the
        /// same instance.
        /// </summary>
        public Excel.Application GetApp()
        {
            return xApp;
        }

        /// <summary>
        /// Moves the sheets listed in dt (columns FilePath and SheetName) into one new workbook,
        /// saves it as filePath and returns that path.
        /// </summary>
        public static string MergeSheet(System.Data.DataTable dt, string filePath)
        {
            ExcelHelper excel = new ExcelHelper();

            string nfilePath = null;
            Excel.Workbook nbook = null;
            string excelPath = null;
            try
            {
                excel.Open();
                Excel.Application napp = excel.GetApp();
                // The new workbook's first sheet is only a placeholder; it is deleted once the
                // listed sheets have been moved in.
                Excel.Worksheet sheet0 = excel.GetSheetObj(1);
                foreach (DataRow dr in dt.Rows)
                {
                    string path = dr["FilePath"].ToString();
                    string name = dr["SheetName"].ToString();
                    try
                    {
                        // A source workbook is opened only when the path differs from the previous
                        // row's, so rows for one file should be adjacent. The first row always
                        // opens, because excelPath starts as null.
                        if (excelPath != path)
                        {
                            nbook = napp.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }
                        Excel.Worksheet sheet = (Excel.Worksheet)nbook.Sheets[name];
                        // Move with After set to the current last sheet appends the sheet at the
                        // end and takes it out of the source workbook in memory; GetSheetObj also
                        // makes that last sheet current.
                        sheet.Move(Type.Missing, excel.GetSheetObj(excel.GetSheetCount()));
                        excelPath = path;
                    }
                    catch (Exception ex)
                    {
                        throw (ex);
                    }
                }
                nfilePath = filePath;
                // Deleting the placeholder needs at least one moved sheet, since a workbook cannot
                // lose its only sheet; with alerts off, no confirmation appears.
                sheet0.Delete();

                // The source workbooks are never saved, so their files on disk still contain the
                // moved sheets.
                excel.SaveAs(nfilePath);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                // Close quits Excel, which closes the source workbooks as well.
                excel.Close();
            }
            return nfilePath;
        }
    }
}
