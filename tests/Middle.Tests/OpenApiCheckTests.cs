using GALMEZA.Service.TradeOpenApi.CheckData;
using GALMEZA.Service.TradeOpenApi.Model;
using GALMEZA.Service.TradeOpenApi.TradeServeLimit;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Middle.Tests
{
    public class OpenApiCheckTests
    {
        static JObject Json(object o)
        {
            return JObject.FromObject(o);
        }

        [Fact]
        public void CheckData_RequiresRequestIdThenRequestType()
        {
            var check = new CheckDataServer();
            object error;

            Assert.False(check.CheckJsData(JObject.Parse("{\"RequestType\":2}"), out error));
            Assert.Equal("发送消息需包含字段:RequestId", (string)Json(error)["msg"]);

            Assert.False(check.CheckJsData(JObject.Parse("{\"RequestId\":\"r1\"}"), out error));
            Assert.Equal("r1", (string)Json(error)["reqID"]);
            Assert.Equal(-1, (int)Json(error)["statues"]);

            Assert.True(check.CheckJsData(JObject.Parse("{\"RequestId\":\"r2\",\"RequestType\":7}"), out error));
            Assert.Equal("r2", check.reqID);
            Assert.Equal((int)ApiRequestType.Order, check.getRequestType);
        }

        [Fact]
        public void OneSecondLimit_CountsEachTypeApart()
        {
            var limit = new CheckApiTradeLimitServer();
            object error;
            for (int i = 0; i < 4; i++)
            {
                Assert.True(limit.CheckApiTradeLimit("o" + i, ApiRequestType.Order, out error));
            }
            Assert.False(limit.CheckApiTradeLimit("o5", ApiRequestType.Order, out error));
            Assert.Equal("下单接口1秒内不能超过4次", (string)Json(error)["msg"]);
            Assert.True(limit.CheckApiTradeLimit("f1", ApiRequestType.Funds, out error));
        }

        [Fact]
        public void ThirtySecondLimit_CancelTen_LoginUncounted()
        {
            var limit = new CheckApiTradeLimit30sServer();
            object error;
            for (int i = 0; i < 10; i++)
            {
                Assert.True(limit.CheckApiTradeLimit("u" + i, ApiRequestType.UnOrder, out error));
                Assert.True(limit.CheckApiTradeLimit("l" + i, ApiRequestType.Login, out error));
            }
            Assert.False(limit.CheckApiTradeLimit("u10", ApiRequestType.UnOrder, out error));
            Assert.Equal(ApiRequestType.UnOrder, (ApiRequestType)(int)Json(error)["requestType"]);
        }
    }
}
