using System;
using System.IO;
using GALMEZA.Service.Storage.Remote;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// pro_strategyno_account.xlsx is an Office (agile) encrypted workbook under the test config's
    /// excelpassword; sheet pro_strategyno holds: account 1234567890 (a number cell) / S001 /
    /// false / false, then 88001 / S002 / blank / true, then 88002 / S002 / false / false.
    /// </summary>
    public class SymbolDataServiceTests
    {
        [Fact]
        public void StrategyNumbersAreReadFromTheEncryptedWorkbook()
        {
            string folder = Path.Combine(TempAppData.Use(), "SelvaRiaPro");
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pro_strategyno_account.xlsx"), Path.Combine(folder, "pro_strategyno_account.xlsx"), true);

            var service = new SymbolDataService(null);

            Assert.Equal(2, service.strategyNoAccountDic.Count);
            Assert.Equal("1234567890", service.strategyNoAccountDic["S001"].account);
            Assert.False(service.strategyNoAccountDic["S001"].checkvpn);
            Assert.Equal("88001", service.strategyNoAccountDic["S002"].account);
            Assert.True(service.strategyNoAccountDic["S002"].checkvpn);
        }
    }
}
