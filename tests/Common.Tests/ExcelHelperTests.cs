using System.IO;
using CommonLb;
using GALMEZA.Service.Storage.Model;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Common.Tests
{
    public class ExcelHelperTests
    {
        /// <summary>
        /// Writes a workbook of text cells, one sheet ("Sheet1", "Sheet2", ...) per array of rows.
        /// </summary>
        private static string WriteWorkbook(string name, params string[][][] sheets)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            var workbook = new XSSFWorkbook();
            for (int s = 0; s < sheets.Length; s++)
            {
                var sheet = workbook.CreateSheet("Sheet" + (s + 1));
                for (int i = 0; i < sheets[s].Length; i++)
                {
                    var row = sheet.CreateRow(i);
                    for (int j = 0; j < sheets[s][i].Length; j++)
                    {
                        row.CreateCell(j).SetCellValue(sheets[s][i][j]);
                    }
                }
            }
            using (var fs = File.Create(file))
            {
                workbook.Write(fs);
            }
            return file;
        }

        [Fact]
        public void ChannelListSheetMapsToChannelInfosAndSkipsRowsWithEmptyFirstCell()
        {
            string file = WriteWorkbook("channellist.xlsx", new[]
            {
                new[] { "number", "numberName", "channelName", "channelCodePro", "channelCodeBoss" },
                new[] { "1", "C01", "渠道一", "11", "21" },
                new[] { "", "C02", "空序号", "12", "22" },
                new[] { "3", "C03", "渠道三", "13", "23" },
            });

            var infos = ExcelHelper.ExcelToDataTableNpoi(file, null).ToList<ChannelInfo>();

            Assert.Equal(2, infos.Count);
            Assert.Equal(3, infos[1].number);
            Assert.Equal("渠道三", infos[1].channelName);
            Assert.Equal(13, infos[1].channelCodePro);
            Assert.Equal(23, infos[1].channelCodeBoss);
        }

        [Fact]
        public void WorkbookWhoseSheetsShareAHeaderReadsIntoOneTableByColumnName()
        {
            string file = WriteWorkbook("two-sheets.xlsx",
                new[] { new[] { "code", "name" }, new[] { "00700", "腾讯" } },
                new[] { new[] { "name", "code" }, new[] { "小米", "01810" } });

            var table = ExcelHelper.ExcelToDataTable(file);

            Assert.Equal(2, table.Columns.Count);
            Assert.Equal(new object[] { "00700", "腾讯" }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { "01810", "小米" }, table.Rows[1].ItemArray);
        }
    }
}
