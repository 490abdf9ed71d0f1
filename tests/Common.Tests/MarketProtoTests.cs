using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Service.Market.StockMarket.Model;
using Xunit;

namespace Common.Tests
{
    public class MarketProtoTests
    {
        [Fact]
        public void RequestWithKlinePayloadRoundTripsThroughItsDescriptor()
        {
            var sub = new HqHistoryQueryKlineRequest { SecurityCode = "00700.HK", DataType = "1", Type = "day", FqType = "0" };
            var request = new PBRequest { RequestId = "00700.HK1", RequestTime = 1700000000000, Sid = "S", Payload = Any.Pack(sub) };

            PBRequest back = PBRequest.Parser.ParseFrom(request.ToByteArray());

            Assert.Equal("type.googleapis.com/HqHistoryQueryKlineRequest", back.Payload.TypeUrl);
            Assert.Equal(4, PBRequest.Descriptor.FindFieldByName("payload").FieldNumber);
            Assert.Equal(sub, back.Payload.Unpack<HqHistoryQueryKlineRequest>());
            Assert.Equal("00700.HK1", back.RequestId);
        }
    }
}
