using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Extension.DependencyInjection;
using GALMEZA.FutureMarket.Protubuf.Rpc;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.FuturesMarket.ServiceImpl;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Market.Tests
{
    public class FuturesMarketServiceTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Resolves the service as the program registers it (AddFutureMarket, no logger) and waits until its stream is open and replayed.
        /// </summary>
        private static IFuturesMarketService Connect(FuturesServer server, BlockingCollection<int> reconnects)
        {
            var service = new ServiceCollection().AddFutureMarket(server.Options).BuildServiceProvider().GetService<IFuturesMarketService>();
            service.Reconnect += (s, e) => reconnects.Add(1);
            Assert.True(reconnects.TryTake(out _, Wait), "stream not opened");
            return service;
        }

        [Fact]
        public async Task SubscribeCarriesStreamTokenAndPushReachesCallback()
        {
            using (var server = new FuturesServer())
            {
                var service = Connect(server, new BlockingCollection<int>());
                Assert.Equal(ConnectionState.Open, service.State);

                var received = new TaskCompletionSource<float>(TaskCreationOptions.RunContinuationsAsynchronously);
                var cert = await service.SubscribeTosAsync(new TosSubscribe((symbol, tos) => received.TrySetResult(tos.Price), "HSI2406"));
                Assert.True(server.Subscribes.TryTake(out var req, Wait));
                Assert.Equal(("HSI2406", "T1", SubscribeType.SubTos), (req.Symbol, req.Token, req.Type));

                await server.PushAsync(new PushMarketData { Symbol = "HSI2406", Tos = new Tos { Price = 18250.5f, Side = SideType.Buy } });
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(Wait)));
                Assert.Equal(18250.5f, await received.Task);

                // Disposing the certificate unsubscribes under the same token.
                cert.Dispose();
                Assert.True(server.Unsubscribes.TryTake(out var unreq, Wait));
                Assert.Equal(("HSI2406", "T1", SubscribeType.SubTos), (unreq.Symbol, unreq.Token, unreq.Type));
                await service.StopAsync();
            }
        }

        [Fact]
        public async Task StaleTokenRebuildsStreamAndReplaysUnderNewToken()
        {
            using (var server = new FuturesServer())
            {
                var reconnects = new BlockingCollection<int>();
                var service = Connect(server, reconnects);
                await service.SubscribeLevel2Async(new Level2Subscribe((symbol, data) => { }, "MHI2406"));
                Assert.True(server.Subscribes.TryTake(out _, Wait));

                server.RevokeToken();
                await service.SubscribeKLineAsync(new KLineSubscribe((symbol, data) => { }, "HHI2406"));
                Assert.True(server.Subscribes.TryTake(out var refused, Wait));
                Assert.Equal("T1", refused.Token);

                // "请先连接流" drops the stream; the new one brings T2 and every stored subscription is sent again.
                Assert.True(reconnects.TryTake(out _, Wait), "stream not rebuilt");
                var replayed = server.Subscribes.GetConsumingEnumerable(new CancellationTokenSource(Wait).Token).Take(2).ToArray();
                Assert.All(replayed, m => Assert.Equal("T2", m.Token));
                Assert.Equal(new[] { ("HHI2406", SubscribeType.SubKline), ("MHI2406", SubscribeType.SubLv2) },
                    replayed.Select(m => (m.Symbol, m.Type)).OrderBy(m => m.Item1));
                await service.StopAsync();
            }
        }

        [Fact]
        public async Task StreamWithoutTokenIsNotOpenAndSendsNothing()
        {
            using (var server = new FuturesServer { SendToken = false })
            {
                var service = new FuturesMarketService(server.Options, NullLogger<FuturesMarketService>.Instance);
                Assert.False(await service.TryConnectStreamAsync());
                Assert.NotEqual(ConnectionState.Open, service.State);

                var cert = await service.SubscribeTosAsync(new TosSubscribe((symbol, tos) => { }, "HSI2406"));
                Assert.NotNull(cert);
                Assert.False(server.Subscribes.TryTake(out _, TimeSpan.FromMilliseconds(300)));
                await service.StopAsync();
            }
        }

        [Fact]
        public async Task FutureInfoQueriesRoundTripAndNotFoundIsNull()
        {
            using (var server = new FuturesServer())
            {
                server.Contracts.Add(new FutureInfo { Symbol = "HSI2406", Name = "恒指期货", CommodityTickSize = 1, ContractSize = 50, PreClosePrice = 18200f, Volume = 1200 });
                var service = new FuturesMarketService(server.Options, NullLogger<FuturesMarketService>.Instance);

                Assert.Equal(server.Contracts, service.RequestFutureInfo());
                Assert.Equal(50d, (await service.RequestFutureInfoAsync("HSI2406")).ContractSize);
                Assert.Null(await service.RequestFutureInfoAsync("XXX"));
                await service.StopAsync();
            }
        }

        /// <summary>
        /// FutureInfo.cs, GdsFuture.cs and SubscribeType.cs stand for what protoc emits from the .proto files:
        /// every descriptor field reaches the hand-written property and survives the wire; enum names and numbers agree.
        /// </summary>
        [Fact]
        public void HandWrittenTypesMatchTheirDescriptors()
        {
            var info = new FutureInfo();
            foreach (var field in FutureInfo.Descriptor.Fields.InFieldNumberOrder())
            {
                object value = field.FieldType == Google.Protobuf.Reflection.FieldType.String ? (object)("v" + field.FieldNumber)
                    : field.FieldType == Google.Protobuf.Reflection.FieldType.Double ? field.FieldNumber + 0.5d
                    : field.FieldType == Google.Protobuf.Reflection.FieldType.Float ? field.FieldNumber + 0.5f
                    : (object)field.FieldNumber;
                field.Accessor.SetValue(info, value);
                Assert.Equal(value, field.Accessor.GetValue(info));
            }
            Assert.Equal(info, FutureInfo.Parser.ParseFrom(info.ToByteArray()));

            foreach (var (type, descriptor) in new[] { (typeof(SideType), MarketModelReflection.Descriptor.EnumTypes[0]),
                (typeof(TradeSession), MarketModelReflection.Descriptor.EnumTypes[1]), (typeof(SubscribeType), MarketRpcSubscribeReflection.Descriptor.EnumTypes[0]) })
            {
                Assert.Equal(type, descriptor.ClrType);
                Assert.Equal(Enum.GetValues(type).Cast<int>(), descriptor.Values.Select(v => v.Number));
            }
        }
    }
}
