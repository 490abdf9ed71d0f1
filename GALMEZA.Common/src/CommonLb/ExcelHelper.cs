/*
 * Converts between Excel workbooks and DataTables using NPOI, with every cell value carried as a
 * string. ExcelToDataTableNpoi chooses the workbook format from the file name and reads only the
 * first sheet, taking its first row as column names. ExcelToDataTable copies the file into memory,
 * lets NPOI detect the format from the content, and merges every sheet into one table by header
 * name. TableToExcelNpoi goes the other way: it writes column names to the first row and each
 * value's string form below it. CopyStream is the private helper that does the in-memory copy
 * before parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace CommonLb
{
    public class ExcelHelper
    {
        /// <summary>
        /// Returns null when opening or parsing throws. Returns an empty table when the name
        /// contains neither extension.
        /// </summary>
        public static DataTable ExcelToDataTableNpoi(string strFileName, string pwd = null)
        {
            DataTable dt = new DataTable();
            FileStream fs = null;
            try
            {
                using (fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
                {
                        IWorkbook workbook = null;
                        // ".xlsx" is tested first because any name containing it also contains
                        // ".xls"; for example, "report.xlsx" takes the first branch. A match at
                        // index 0 is not accepted because of the > 0 test.
                        if (strFileName.IndexOf(".xlsx") > 0) // 2007版本
                            workbook = new XSSFWorkbook(fs);
                        else if (strFileName.IndexOf(".xls") > 0) // 2003版本
                            workbook = new HSSFWorkbook(fs);

                        if (workbook != null)
                        {
                            ISheet sheet = workbook.GetSheetAt(0);//读取第一个sheet
                            IEnumerator rows = sheet.GetRowEnumerator();//获取行枚举

                            IRow headerRow = sheet.GetRow(0);
                            // LastCellNum is one past the last cell index, so it serves as the
                            // column count; headers in A through C give 3.
                            int cellCount = headerRow.LastCellNum;
                            //加载表头
                            for (int i = 0; i < cellCount; i++)
                            {
                                ICell cell = headerRow.GetCell(i);
                                //datatable添加对应表头的列
                                dt.Columns.Add(cell.ToString());
                            }

                            //加载内容
                            for (int i = (sheet.FirstRowNum) + 1; i <= sheet.LastRowNum; i++)
                            {
                                //获取每行
                                IRow row = sheet.GetRow(i);
                                //添加对应datatable的行
                                DataRow dr = dt.NewRow();
                                //防止列表最后有多余行，产生无效数据
                                if (row != null && row.GetCell(0) != null && row.GetCell(0).ToString() != "")
                                {
                                    //行数据循环完成后再添加到datatable中
                                    for (int j = (row.FirstCellNum); j < cellCount; j++)
                                    {
                                        // An exception while reading a cell, such as a missing
                                        // cell reaching the CellType test, is swallowed. That
                                        // column keeps DBNull, and the loop moves on to the next
                                        // cell.
                                        try
                                        {
                                            //CellType(Unknown = -1,Numeric = 0,String = 1,Formula = 2,Blank = 3, Boolean = 4,Error = 5,)
                                            if (row.GetCell(j).CellType == CellType.Formula)
                                            {
                                                // A formula cell stores its cached result, not the
                                                // formula text. A numeric result becomes its number
                                                // string; any other result is read as a string
                                                // value.
                                                dr[j] = row.GetCell(j).CachedFormulaResultType == CellType.Numeric ? row.GetCell(j).NumericCellValue.ToString() : row.GetCell(j).StringCellValue;
                                            }
                                            else
                                            {
                                                dr[j] = row.GetCell(j) == null ? "" : row.GetCell(j).ToString();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                    }
                                    // Rows whose first cell is missing or empty were filtered out
                                    // above, so blank trailing rows add no DataRow.
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                        return dt;
                }
            }
            catch (Exception ex)
            {
                // The using block has already disposed the stream if it was opened, so closing it
                // again here has no further effect.
                if (fs != null)
                {
                    fs.Close();
                }
                // Callers must check for null, because every failure ends here rather than being
                // thrown.
                return null;
            }
        }



        /// <summary>
        /// C#DataTable导出Excel
        /// <para>依赖的库：NPOI</para>
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="file">导出路径(包括文件名与扩展名)</param>
        public static void TableToExcelNpoi(DataTable dt, string file)
        {
            IWorkbook workbook;
            // The extension is lowercased, so ".XLSX" and ".xlsx" produce the same format. Any
            // other extension returns without writing a file.
            string fileExt = Path.GetExtension(file).ToLower();
            if (fileExt == ".xlsx") { workbook = new XSSFWorkbook(); } else if (fileExt == ".xls") { workbook = new HSSFWorkbook(); } else { workbook = null; }
            if (workbook == null) { return; }

            //表
            ISheet sheet = string.IsNullOrEmpty(dt.TableName) ? workbook.CreateSheet("Sheet1") : workbook.CreateSheet(dt.TableName);

            //表头  
            IRow row = sheet.CreateRow(0);
            // The column names go into sheet row 0, which is why data rows are shifted down by one
            // below.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(dt.Columns[i].ColumnName);
            }

            //数据  
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                IRow row1 = sheet.CreateRow(i + 1);
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    ICell cell = row1.CreateCell(j);
                    // Every value is written as text through ToString, so numbers and dates lose
                    // their type in the sheet, and DBNull becomes an empty string.
                    cell.SetCellValue(dt.Rows[i][j].ToString());
                }
            }
            //转为字节数组  
            MemoryStream stream = new MemoryStream();
            // The whole workbook is serialized to memory first. Only then is the file opened with
            // FileMode.Create, which overwrites any existing file.
            workbook.Write(stream);
            var buf = stream.ToArray();

            //保存为Excel文件  
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                fs.Write(buf, 0, buf.Length);
                fs.Flush();
            }
        }


        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0. The bare throw rethrows the exception
        /// with its original stack trace.
        /// </summary>
        private static void CopyStream(Stream input, Stream output)
        {
            try
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, count);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static DataTable ExcelToDataTable(string filePath)
        {
            IWorkbook workbook;
            DataTable excleTable = new DataTable();

            // FileShare.ReadWrite allows the read even while another process has the file open for
            // writing.
            using (FileStream file =File.Open(filePath, FileMode.Open, FileAccess.Read,FileShare.ReadWrite))
            {
                MemoryStream memoryStream = new MemoryStream();
                CopyStream(file, memoryStream);
                // The position must be reset to 0 after copying, or the factory would start
                // reading at the end of the stream and find no data.
                memoryStream.Position = 0;
                // WorkbookFactory detects xls or xlsx from the content, so the file name's
                // extension plays no part here.
                workbook = NPOI.SS.UserModel.WorkbookFactory.Create(memoryStream);
                file.Close();
            }
            excleTable = new DataTable();
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {

                ISheet sheet = workbook.GetSheetAt(i);
                //获取sheet的首行
                var rows = sheet.GetRowEnumerator();
                // A sheet with no rows is skipped. The enumerator yields only existing rows, so
                // the first one present is taken as the header.
                if (rows.MoveNext())
                {
                    IRow headerRow = (IRow)rows.Current;
                    // This is set for each sheet with rows, so the table ends up named after the
                    // last such sheet.
                    excleTable.TableName = sheet.SheetName;
                    //一行最后一个cell的编号 即总的列数
                    // Each sheet's header is matched to the table's columns by name, so sheets
                    // that share a header fill the same columns and a new name adds a column.
                    int[] columnIndex = new int[headerRow.LastCellNum];
                    for (int j = 0; j < headerRow.LastCellNum; j++)
                    {
                        string columnName = headerRow.GetCell(j).ToString();
                        if (!excleTable.Columns.Contains(columnName))
                        {
                            excleTable.Columns.Add(columnName);
                        }
                        // columnIndex maps the sheet's header position to a table column. For
                        // example, with sheet one headers A,B and sheet two headers B,C, the table
                        // gets columns A,B,C and sheet two's map is [1,2].
                        columnIndex[j] = excleTable.Columns.IndexOf(columnName);
                    }


                    while (rows.MoveNext())
                    {
                        var row = ( NPOI.SS.UserModel. IRow)rows.Current;
                        DataRow dataRow = excleTable.NewRow();
                        for (int j = 0; j <row.LastCellNum; j++)
                        {
                            var cell = row.GetCell(j);
                            if (cell == null)
                            {
                                // A missing cell inside the row's range becomes an empty string.
                                // Columns beyond this row's LastCellNum, or columns that come only
                                // from other sheets' headers, stay DBNull.
                                dataRow[columnIndex[j]] = "";
                            }
                            else
                            {
                                dataRow[columnIndex[j]] = cell.ToString();
                            }
                        }
                        excleTable.Rows.Add(dataRow);
                    }
                }
            }
            // All sheets' data rows are in this single table, in sheet order.
            return excleTable;
        }
    }
}
