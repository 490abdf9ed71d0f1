#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace GALMEZA.FutureMarket.Protubuf.Rpc {
  public static class QueryMarketService
  {
    /// <summary>
    /// Every call is routed by this fully qualified name, so it must match the server's service
    /// name exactly, including the spelling "Protubuf". Renaming it breaks every call while the
    /// code still compiles.
    /// </summary>
    static readonly string __ServiceName = "GALMEZA.FutureMarket.Protubuf.Rpc.QueryMarketService";

    /// <summary>
    /// Each marshaller writes a message with ToByteArray and reads it back with the type's
    /// generated Parser. A reply that does not parse as the expected type surfaces as a call
    /// failure.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestL2 = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2> __Marshaller_PG_FutureMarket_Protubuf_Rpc_ResponseL2 = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestTos = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos> __Marshaller_PG_FutureMarket_Protubuf_Rpc_ResponseTos = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos.Parser.ParseFrom);
    /// <summary>
    /// RequestKLineByDay is shared by the minute and daily by-day queries, so changing the message
    /// affects both methods.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByDay = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay.Parser.ParseFrom);
    /// <summary>
    /// MinKLineChart is the reply type for both the by-day and by-count minute queries.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> __Marshaller_PG_FutureMarket_Protubuf_Rpc_MinKLineChart = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart.Parser.ParseFrom);
    /// <summary>
    /// DayKLineChart is the reply type for both the by-day and by-count daily queries.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> __Marshaller_PG_FutureMarket_Protubuf_Rpc_DayKLineChart = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart.Parser.ParseFrom);
    /// <summary>
    /// RequestKLineByLimit is likewise shared by the minute and daily by-count queries.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByLimit = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestAllFuture = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo> __Marshaller_PG_FutureMarket_Protubuf_Rpc_FullFutureInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestFuture = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture.Parser.ParseFrom);
    /// <summary>
    /// FutureInfo lives in the GALMEZA.FutureMarket.Protubuf namespace, not in the .Rpc namespace
    /// that every other message here uses.
    /// </summary>
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.FutureInfo> __Marshaller_PG_FutureMarket_Protubuf_FutureInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.FutureInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart> __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestTimeChart = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart> __Marshaller_PG_FutureMarket_Protubuf_Rpc_KLineTimeChart = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart.Parser.ParseFrom);

    /// <summary>
    /// The name string here must match the server's method name exactly. A mismatch fails at run
    /// time, not at compile time.
    /// </summary>
    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2, global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2> __Method_QueryLv2 = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2, global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryLv2",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestL2,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_ResponseL2);

    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos, global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos> __Method_QueryTos = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos, global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryTos",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestTos,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_ResponseTos);

    /// <summary>
    /// This has the same request type as the daily by-day method below and differs only in reply
    /// type and method name.
    /// </summary>
    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay, global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> __Method_QueryMinKLineByDay = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay, global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryMinKLineByDay",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByDay,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_MinKLineChart);

    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay, global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> __Method_QueryDayKLineByDay = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay, global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryDayKLineByDay",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByDay,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_DayKLineChart);

    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit, global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> __Method_QueryMinKLineByLimit = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit, global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryMinKLineByLimit",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByLimit,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_MinKLineChart);

    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit, global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> __Method_QueryDayKLineByLimit = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit, global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryDayKLineByLimit",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestKLineByLimit,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_DayKLineChart);

    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture, global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo> __Method_QueryFullFutureInfo = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture, global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryFullFutureInfo",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestAllFuture,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_FullFutureInfo);

    /// <summary>
    /// This returns a single contract's details, whereas QueryFullFutureInfo returns the full set.
    /// </summary>
    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture, global::GALMEZA.FutureMarket.Protubuf.FutureInfo> __Method_QueryFutureInfo = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture, global::GALMEZA.FutureMarket.Protubuf.FutureInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryFutureInfo",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestFuture,
        __Marshaller_PG_FutureMarket_Protubuf_FutureInfo);

    /// <summary>
    /// This is the intraday time-sharing chart query. Its reply type, KLineTimeChart, is used by
    /// this method only.
    /// </summary>
    static readonly grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart, global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart> __Method_QueryKLineTimeSharingChart = new grpc::Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart, global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart>(
        grpc::MethodType.Unary,
        __ServiceName,
        "QueryKLineTimeSharingChart",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_RequestTimeChart,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_KLineTimeChart);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // This assumes QueryMarketService is the first service declared in its proto file. Adding
      // another service ahead of it would make Descriptor return the wrong service.
      get { return global::GALMEZA.FutureMarket.Protubuf.Rpc.MarketRpcQueryReflection.Descriptor.Services[0]; }
    }

    /// <summary>Client for QueryMarketService</summary>
    public class QueryMarketServiceClient : grpc::ClientBase<QueryMarketServiceClient>
    {
      /// <summary>Creates a new client for QueryMarketService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public QueryMarketServiceClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for QueryMarketService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public QueryMarketServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected QueryMarketServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected QueryMarketServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      ///行情二档
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2 QueryLv2(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2 request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Headers, deadline and token are packed into CallOptions so that every overload goes
        // through one path. Grpc.Core treats the deadline as an absolute UTC time, and a null
        // deadline means no deadline at all.
        return QueryLv2(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///行情二档
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2 QueryLv2(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2 request, grpc::CallOptions options)
      {
        // A null host lets the channel use its own target host. The blocking call ties up the
        // calling thread until the reply, deadline or cancellation, and any non-OK status is
        // thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_QueryLv2, null, options, request);
      }
      /// <summary>
      ///行情二档
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2> QueryLv2Async(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2 request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This is the asynchronous counterpart of the overload above and packs its optional
        // arguments the same way.
        return QueryLv2Async(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///行情二档
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseL2> QueryLv2Async(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestL2 request, grpc::CallOptions options)
      {
        // The returned call object must be awaited, or its response task observed, to get the
        // reply. Any non-OK status is raised as RpcException at that point, not when this method
        // returns.
        return CallInvoker.AsyncUnaryCall(__Method_QueryLv2, null, options, request);
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos QueryTos(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryTos(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos QueryTos(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos request, grpc::CallOptions options)
      {
        // This is the trade-tick query. It follows the same blocking rules as QueryLv2.
        return CallInvoker.BlockingUnaryCall(__Method_QueryTos, null, options, request);
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos> QueryTosAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryTosAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.ResponseTos> QueryTosAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTos request, grpc::CallOptions options)
      {
        // This is the asynchronous trade-tick query. Its errors appear only when the call is
        // awaited.
        return CallInvoker.AsyncUnaryCall(__Method_QueryTos, null, options, request);
      }
      /// <summary>
      ///分钟K线，
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart QueryMinKLineByDay(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryMinKLineByDay(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///分钟K线，
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart QueryMinKLineByDay(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::CallOptions options)
      {
        // This minute candlestick query is selected by day. It blocks the caller until the call
        // completes.
        return CallInvoker.BlockingUnaryCall(__Method_QueryMinKLineByDay, null, options, request);
      }
      /// <summary>
      ///分钟K线，
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> QueryMinKLineByDayAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryMinKLineByDayAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///分钟K线，
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> QueryMinKLineByDayAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryMinKLineByDay, null, options, request);
      }
      /// <summary>
      ///日K线
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart QueryDayKLineByDay(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryDayKLineByDay(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///日K线
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart QueryDayKLineByDay(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::CallOptions options)
      {
        // This daily candlestick query is selected by day and uses the same request type as the
        // minute query.
        return CallInvoker.BlockingUnaryCall(__Method_QueryDayKLineByDay, null, options, request);
      }
      /// <summary>
      ///日K线
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> QueryDayKLineByDayAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryDayKLineByDayAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///日K线
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> QueryDayKLineByDayAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByDay request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryDayKLineByDay, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart QueryMinKLineByLimit(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryMinKLineByLimit(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart QueryMinKLineByLimit(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::CallOptions options)
      {
        // This minute candlestick query is selected by count through RequestKLineByLimit, not by
        // day.
        return CallInvoker.BlockingUnaryCall(__Method_QueryMinKLineByLimit, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> QueryMinKLineByLimitAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryMinKLineByLimitAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.MinKLineChart> QueryMinKLineByLimitAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryMinKLineByLimit, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart QueryDayKLineByLimit(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryDayKLineByLimit(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart QueryDayKLineByLimit(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::CallOptions options)
      {
        // This daily candlestick query is selected by count and returns the same DayKLineChart as
        // the by-day form.
        return CallInvoker.BlockingUnaryCall(__Method_QueryDayKLineByLimit, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> QueryDayKLineByLimitAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryDayKLineByLimitAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.DayKLineChart> QueryDayKLineByLimitAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestKLineByLimit request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryDayKLineByLimit, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo QueryFullFutureInfo(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryFullFutureInfo(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo QueryFullFutureInfo(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture request, grpc::CallOptions options)
      {
        // This returns the full contract information in one reply. A large reply is held entirely
        // in memory once it has been parsed.
        return CallInvoker.BlockingUnaryCall(__Method_QueryFullFutureInfo, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo> QueryFullFutureInfoAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryFullFutureInfoAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.FullFutureInfo> QueryFullFutureInfoAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestAllFuture request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryFullFutureInfo, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.FutureInfo QueryFutureInfo(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryFutureInfo(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.FutureInfo QueryFutureInfo(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture request, grpc::CallOptions options)
      {
        // This returns a single contract's details as FutureInfo.
        return CallInvoker.BlockingUnaryCall(__Method_QueryFutureInfo, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.FutureInfo> QueryFutureInfoAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryFutureInfoAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.FutureInfo> QueryFutureInfoAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestFuture request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_QueryFutureInfo, null, options, request);
      }
      /// <summary>
      ///分钟时分图
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart QueryKLineTimeSharingChart(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryKLineTimeSharingChart(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///分钟时分图
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart QueryKLineTimeSharingChart(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart request, grpc::CallOptions options)
      {
        // This is the blocking time-sharing chart query.
        return CallInvoker.BlockingUnaryCall(__Method_QueryKLineTimeSharingChart, null, options, request);
      }
      /// <summary>
      ///分钟时分图
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart> QueryKLineTimeSharingChartAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return QueryKLineTimeSharingChartAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///分钟时分图
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.KLineTimeChart> QueryKLineTimeSharingChartAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.RequestTimeChart request, grpc::CallOptions options)
      {
        // This is the asynchronous time-sharing chart query.
        return CallInvoker.AsyncUnaryCall(__Method_QueryKLineTimeSharingChart, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override QueryMarketServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this to build configured copies of the client, such as one created with
        // WithHost. It must return this client's own type so that the copies keep the typed
        // methods.
        return new QueryMarketServiceClient(configuration);
      }
    }

  }
}
#endregion
