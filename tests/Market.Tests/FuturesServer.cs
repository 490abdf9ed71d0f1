using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.FutureMarket.Protubuf.Rpc;
using GALMEZA.Service.Market.FuturesMarket;

namespace Market.Tests
{
    /// <summary>
    /// In-test futures market server (SubMarketService + QueryMarketService) on 127.0.0.1: each
    /// BuildConnection gets a fresh token in its response header "token"; Subscribe/Unsubscribe are
    /// accepted only under the live token ("请先连接流" otherwise); pushes go to the live stream for
    /// the symbols subscribed under it; FutureInfo queries answer from its own contract list.
    /// </summary>
    internal class FuturesServer : IDisposable
    {
        private const string SubService = "GALMEZA.FutureMarket.Protubuf.Rpc.SubMarketService";
        private const string QueryService = "GALMEZA.FutureMarket.Protubuf.Rpc.QueryMarketService";

        /// <summary>
        /// Holds gRPC's environment for the whole test run: without it each test's server kill shut the environment down, and
        /// a client call its test had just let go could still be completing then (the test host crashed now and then).
        /// </summary>
        private static readonly Channel KeepEnvironment = new Channel("127.0.0.1", 1, ChannelCredentials.Insecure);

        private readonly Grpc.Core.Server server;
        private int tokenNo;
        private volatile string liveToken;
        private IServerStreamWriter<PushMarketData> liveStream;
        private readonly ConcurrentDictionary<string, SubscribeType> subscribed = new ConcurrentDictionary<string, SubscribeType>();

        public bool SendToken { get; set; } = true;
        public BlockingCollection<SubscribeRequest> Subscribes { get; } = new BlockingCollection<SubscribeRequest>();
        public BlockingCollection<UnsubscribeRequest> Unsubscribes { get; } = new BlockingCollection<UnsubscribeRequest>();
        public List<FutureInfo> Contracts { get; } = new List<FutureInfo>();

        public FuturesServer(int port = 0)
        {
            var sub = ServerServiceDefinition.CreateBuilder()
                .AddMethod(Method(MethodType.ServerStreaming, SubService, "BuildConnection", SubscribeBuilder.Parser, PushMarketData.Parser),
                    (ServerStreamingServerMethod<SubscribeBuilder, PushMarketData>)BuildConnection)
                .AddMethod(Method(MethodType.Unary, SubService, "Subscribe", SubscribeRequest.Parser, SubscribeResponse.Parser),
                    (UnaryServerMethod<SubscribeRequest, SubscribeResponse>)((req, ctx) =>
                    {
                        Subscribes.Add(req);
                        if (req.Token != liveToken)
                            return Task.FromResult(new SubscribeResponse { Success = false, Message = "请先连接流" });
                        subscribed[req.Symbol] = req.Type;
                        return Task.FromResult(new SubscribeResponse { Success = true });
                    }))
                .AddMethod(Method(MethodType.Unary, SubService, "Unsubscribe", UnsubscribeRequest.Parser, SubscribeResponse.Parser),
                    (UnaryServerMethod<UnsubscribeRequest, SubscribeResponse>)((req, ctx) =>
                    {
                        Unsubscribes.Add(req);
                        bool ok = req.Token == liveToken && subscribed.TryRemove(req.Symbol, out _);
                        return Task.FromResult(new SubscribeResponse { Success = ok, Message = ok ? "" : "请先连接流" });
                    }))
                .Build();
            var query = ServerServiceDefinition.CreateBuilder()
                .AddMethod(Method(MethodType.Unary, QueryService, "QueryFullFutureInfo", RequestAllFuture.Parser, FullFutureInfo.Parser),
                    (UnaryServerMethod<RequestAllFuture, FullFutureInfo>)((req, ctx) => Task.FromResult(new FullFutureInfo { Datas = { Contracts } })))
                .AddMethod(Method(MethodType.Unary, QueryService, "QueryFutureInfo", RequestFuture.Parser, FutureInfo.Parser),
                    (UnaryServerMethod<RequestFuture, FutureInfo>)((req, ctx) =>
                    {
                        var info = Contracts.FirstOrDefault(m => m.Symbol == req.Symbol);
                        if (info == null)
                            throw new RpcException(new Status(StatusCode.NotFound, req.Symbol));
                        return Task.FromResult(info);
                    }))
                .Build();
            server = new Grpc.Core.Server
            {
                Services = { sub, query },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            var endPoint = new IPEndPoint(IPAddress.Loopback, server.Ports.Single().BoundPort);
            Options = new FutureMarketOptions { QueryHost = endPoint, SubscibeHost = endPoint };
        }

        public FutureMarketOptions Options { get; }

        /// <summary>
        /// Forgets the live token, as a restarted server would.
        /// </summary>
        public void RevokeToken()
        {
            liveToken = null;
            subscribed.Clear();
        }

        public async Task PushAsync(PushMarketData data)
        {
            var stream = liveStream;
            if (stream != null && subscribed.ContainsKey(data.Symbol))
                await stream.WriteAsync(data);
            // Leave the server's completion thread, so that blocking calls made by the caller next cannot stall it.
            await Task.Yield();
        }

        private async Task BuildConnection(SubscribeBuilder request, IServerStreamWriter<PushMarketData> stream, ServerCallContext context)
        {
            var token = "T" + Interlocked.Increment(ref tokenNo);
            await context.WriteResponseHeadersAsync(SendToken ? new Metadata { { "token", token } } : new Metadata());
            liveToken = token;
            liveStream = stream;
            try
            {
                await Task.Delay(Timeout.Infinite, context.CancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
        }

        private static Method<TReq, TResp> Method<TReq, TResp>(MethodType type, string service, string name, MessageParser<TReq> reqParser, MessageParser<TResp> respParser)
            where TReq : class, IMessage<TReq>
            where TResp : class, IMessage<TResp>
        {
            return new Method<TReq, TResp>(type, service, name,
                Marshallers.Create<TReq>(m => m.ToByteArray(), reqParser.ParseFrom),
                Marshallers.Create<TResp>(m => m.ToByteArray(), respParser.ParseFrom));
        }

        public void Dispose()
        {
            server.KillAsync().Wait();
        }
    }
}
