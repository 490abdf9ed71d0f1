using System;
using System.Data;
using System.IO;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GALMEZA.Common.Export
{
    /// <summary>
    /// 读取加密的Excel(xlsx)文件，密码取自配置文件 AppSetData 节的 excelpassword
    /// </summary>
    public class EncryptedExcelReader
    {
        /// <summary>
        /// 读取指定工作表到DataTable
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="sheetName">工作表名称</param>
        /// <param name="headerRowIndex">表头所在行</param>
        /// <param name="hasHeader">是否有表头（有则表头行作为列名，数据从下一行开始）</param>
        public static DataTable ReadToDataTable(string filePath, string sheetName, int headerRowIndex, bool hasHeader)
        {
            string password = ConfigHelper.GetConfigByAppset("AppSetData", "excelpassword");
            DataTable dt = new DataTable();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                POIFSFileSystem pfs = new POIFSFileSystem(fs);
                Decryptor decryptor = Decryptor.GetInstance(new EncryptionInfo(pfs));
                if (!decryptor.VerifyPassword(password))
                {
                    throw new InvalidOperationException("Excel文件密码错误:" + filePath);
                }
                using (Stream dataStream = decryptor.GetDataStream(pfs))
                {
                    IWorkbook workbook = new XSSFWorkbook(dataStream);
                    ISheet sheet = workbook.GetSheet(sheetName);
                    IRow headerRow = sheet.GetRow(headerRowIndex);
                    int cellCount = headerRow.LastCellNum;
                    //加载表头
                    for (int i = 0; i < cellCount; i++)
                    {
                        dt.Columns.Add(hasHeader ? Convert.ToString(headerRow.GetCell(i)) : null);
                    }

                    //加载内容，跳过首列为空的行
                    for (int i = hasHeader ? headerRowIndex + 1 : headerRowIndex; i <= sheet.LastRowNum; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row == null || string.IsNullOrEmpty(Convert.ToString(row.GetCell(0))))
                        {
                            continue;
                        }
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < cellCount; j++)
                        {
                            dr[j] = Convert.ToString(row.GetCell(j));
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }
    }
}
