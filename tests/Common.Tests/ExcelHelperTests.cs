using System.IO;
using CommonLb;
using GALMEZA.Service.Storage.Model;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Common.Tests
{
    public class ExcelHelperTests
    {
        [Fact]
        public void ChannelListSheetMapsToChannelInfosAndSkipsRowsWithEmptyFirstCell()
        {
            string file = Path.Combine(Path.GetTempPath(), "channellist.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Sheet1");
            string[][] rows =
            {
                new[] { "number", "numberName", "channelName", "channelCodePro", "channelCodeBoss" },
                new[] { "1", "C01", "渠道一", "11", "21" },
                new[] { "", "C02", "空序号", "12", "22" },
                new[] { "3", "C03", "渠道三", "13", "23" },
            };
            for (int i = 0; i < rows.Length; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    row.CreateCell(j).SetCellValue(rows[i][j]);
                }
            }
            using (var fs = File.Create(file))
            {
                workbook.Write(fs);
            }

            var infos = ExcelHelper.ExcelToDataTableNpoi(file, null).ToList<ChannelInfo>();

            Assert.Equal(2, infos.Count);
            Assert.Equal(3, infos[1].number);
            Assert.Equal("渠道三", infos[1].channelName);
            Assert.Equal(13, infos[1].channelCodePro);
            Assert.Equal(23, infos[1].channelCodeBoss);
        }
    }
}
