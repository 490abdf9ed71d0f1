using GALMEZA.Common;
using Xunit;

namespace Config.Tests
{
    public class ConfigHelperTests
    {
        [Fact]
        public void ProgramConfigPointsServersAtThisMachineAndKeepsOtherCodeValues()
        {
            ConfigHelper.InitConfigService();

            Assert.Equal("127.0.0.1", ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress_HK"));
            Assert.Equal("46110", ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort"));
            Assert.Equal("http://127.0.0.1:46102", ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_URL"));
            // 配置文件中没有的key取代码中的值
            Assert.Equal("1", ConfigHelper.GetConfig("VTrade", "VTrade_Trade_Role"));
            Assert.Equal("500", ConfigHelper.GetConfigByAppset("AppSetData", "limitspace"));
        }
    }
}
