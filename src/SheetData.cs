/*
 * Carries the settings for one worksheet of a file as plain get/set properties with no validation:
 * file and sheet names, a Top value, a header flag and a column list.
 */
namespace ExcelService
{
    public class SheetData
    {
       /// <summary>
       /// Kept as a string, so no numeric format is checked here; it stays null until set.
       /// </summary>
       private string top;
        /// <summary>
        /// 迁移数量
        /// </summary>
        public string Top
        {
            get { return top; }
            set { top = value; }
        }
        /// <summary>
        /// Defaults to true, so a new instance treats the first row as headers unless told
        /// otherwise.
        /// </summary>
        private bool isColumn = true;
        /// <summary>
        /// true:首行包含列头 false:全代表列头
        /// </summary>
        public bool IsColumn
        {
            get { return isColumn; }
            set { isColumn = value; }
        }
        private string sheetName;
        /// <summary>
        /// 工作表名称
        /// </summary>
        public string SheetName
        {
            get { return sheetName; }
            set { sheetName = value; }
        }
        private string fileName;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        /// <summary>
        /// Starts as "*", so Columns is non-null even if never set.
        /// </summary>
        private string columns = "*";
        /// <summary>
        /// 列名称,以“，”分割
        /// </summary>
        public string Columns
        {
            get { return columns; }
            set { columns = value; }
        }

    }
}
