// Stand-in for Excel's file reading and writing: .xls and .xlsx through NPOI. Sheets, values,
// visibility, protection, merged cells and rectangles are kept; other formats and charts are not.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal static class Files
    {
        internal static Workbook Load(Application app, string file)
        {
            IWorkbook source;
            using (FileStream stream = File.OpenRead(file))
            {
                source = WorkbookFactory.Create(stream);
            }
            Workbook book = new Workbook(app);
            book.Path = file;
            book.Xlsx = source is XSSFWorkbook;
            for (int i = 0; i < source.NumberOfSheets; i++)
            {
                ISheet from = source.GetSheetAt(i);
                Worksheet sheet = new Worksheet(book, from.SheetName);
                sheet.Visible = source.IsSheetVeryHidden(i) ? XlSheetVisibility.xlSheetVeryHidden : source.IsSheetHidden(i) ? XlSheetVisibility.xlSheetHidden : XlSheetVisibility.xlSheetVisible;
                sheet.ProtectContents = from.Protect;
                foreach (IRow row in from)
                {
                    foreach (ICell cell in row)
                    {
                        // Formula cells load as their cached results, so a reopened workbook holds
                        // values and no formulas, unlike Excel; blank and error cells load as
                        // empty.
                        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        object value = type == CellType.Numeric ? (object)cell.NumericCellValue : type == CellType.Boolean ? (object)cell.BooleanCellValue : type == CellType.String ? cell.StringCellValue : null;
                        if (value != null)
                        {
                            sheet.Cell(row.RowNum + 1, cell.ColumnIndex + 1, true).Value = value;
                        }
                    }
                }
                foreach (CellRangeAddress area in from.MergedRegions)
                {
                    sheet.Merged.Add(new Range(sheet, area.FirstRow + 1, area.FirstColumn + 1, area.LastRow + 1, area.LastColumn + 1));
                }
                LoadShapes(from, sheet);
                book.List.Add(sheet);
            }
            book.Active = book.List[source.ActiveSheetIndex];
            return book;
        }

        private static void LoadShapes(ISheet from, Worksheet sheet)
        {
            HSSFPatriarch old = from is HSSFSheet ? (HSSFPatriarch)from.DrawingPatriarch : null;
            XSSFDrawing drawing = from is XSSFSheet ? ((XSSFSheet)from).GetDrawingPatriarch() : null;
            foreach (object shape in old != null ? (IEnumerable<object>)old.Children : drawing != null ? drawing.GetShapes() : new List<XSSFShape>())
            {
                HSSFSimpleShape a = shape as HSSFSimpleShape;
                XSSFSimpleShape b = shape as XSSFSimpleShape;
                if (a != null && a.ShapeType == HSSFSimpleShape.OBJECT_TYPE_RECTANGLE)
                {
                    HSSFClientAnchor at = (HSSFClientAnchor)a.Anchor;
                    sheet.Shapes.Add(new Rectangle(a.ShapeName, a.String == null ? "" : a.String.String, new int[] { at.Col1, at.Row1, at.Col2, at.Row2 }));
                }
                else if (b != null && b.ShapeType == (int)ShapeTypes.Rectangle)
                {
                    IClientAnchor at = (IClientAnchor)b.GetAnchor();
                    sheet.Shapes.Add(new Rectangle(b.Name, b.Text, new int[] { at.Col1, at.Row1, at.Col2, at.Row2 }));
                }
            }
        }

        internal static void Write(Workbook book, string file, bool xlsx)
        {
            IWorkbook target = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            foreach (Worksheet sheet in book.List)
            {
                ISheet to = target.CreateSheet(sheet.Name);
                foreach (KeyValuePair<long, Cell> pair in sheet.Data)
                {
                    object value = pair.Value.Value;
                    if (value == null)
                    {
                        continue;
                    }
                    int row = Worksheet.RowOf(pair.Key) - 1, col = Worksheet.ColOf(pair.Key) - 1;
                    ICell cell = (to.GetRow(row) ?? to.CreateRow(row)).CreateCell(col);
                    if (value is double)
                    {
                        cell.SetCellValue((double)value);
                    }
                    else if (value is bool)
                    {
                        cell.SetCellValue((bool)value);
                    }
                    else
                    {
                        cell.SetCellValue(value.ToString());
                    }
                }
                foreach (Range area in sheet.Merged)
                {
                    to.AddMergedRegion(new CellRangeAddress(area.R1 - 1, area.R2 - 1, area.C1 - 1, area.C2 - 1));
                }
                foreach (Rectangle shape in sheet.Shapes)
                {
                    int[] at = shape.Anchor;
                    if (xlsx)
                    {
                        XSSFSimpleShape made = ((XSSFDrawing)to.CreateDrawingPatriarch()).CreateSimpleShape(new XSSFClientAnchor(0, 0, 0, 0, at[0], at[1], at[2], at[3]));
                        made.ShapeType = (int)ShapeTypes.Rectangle;
                        made.Name = shape.Name;
                        made.SetText(shape.Text);
                    }
                    else
                    {
                        // In .xls files the rectangle's name is not written, so it is lost on
                        // reload, unlike Excel, which keeps shape names.
                        HSSFSimpleShape made = ((HSSFPatriarch)to.CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, at[0], at[1], at[2], at[3]));
                        made.ShapeType = HSSFSimpleShape.OBJECT_TYPE_RECTANGLE;
                        made.String = new HSSFRichTextString(shape.Text);
                    }
                }
                if (sheet.Visible != XlSheetVisibility.xlSheetVisible)
                {
                    target.SetSheetHidden(target.NumberOfSheets - 1, sheet.Visible == XlSheetVisibility.xlSheetHidden ? SheetState.Hidden : SheetState.VeryHidden);
                }
                if (sheet.ProtectContents)
                {
                    to.ProtectSheet(sheet.Password ?? "");
                }
            }
            using (FileStream stream = File.Create(file))
            {
                target.Write(stream);
            }
        }
    }
}
