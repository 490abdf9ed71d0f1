/*
 * Exposes a gRPC client for a subscription service whose calls carry protobuf messages. The static
 * fields pair each message type with a marshaller, then bind four remote methods (three unary, one
 * server-streaming) to those marshallers under one service name. The nested client turns each call
 * into a CallOptions value and passes it, along with the matching method definition, to the
 * CallInvoker it was built with. The client enforces no call order between the token, connection
 * and subscribe methods; the fields are read-only and shared by every client instance.
 */
using System;
using System.Threading;
using Grpc.Core;
using grpc = global::Grpc.Core;

namespace GALMEZA.FutureMarket.Protubuf.Rpc {

  #region Services
  /// <summary>
  /// Holds only static, read-only state, so each client instance and thread shares the same
  /// marshaller and method objects.
  /// </summary>
  public static class SubMarketService
  {
    /// <summary>
    /// Combined with a method name to form the call path, for example
    /// "/GALMEZA.FutureMarket.Protubuf.Rpc.SubMarketService/Subscribe", so it must match the
    /// service's full name on the server or every call fails as unimplemented.
    /// </summary>
    static readonly string __ServiceName = "GALMEZA.FutureMarket.Protubuf.Rpc.SubMarketService";

    /// <summary>
    /// Each marshaller serializes with the protobuf ToByteArray extension and parses with the
    /// type's static Parser, so message bytes on the wire are plain protobuf encoding. These fields
    /// are declared before the Method fields because static initializers run in text order and a
    /// Method built earlier would capture a null marshaller.
    /// </summary>
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest> __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeInitRequest = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest.Parser.ParseFrom);
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse> __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeInitResponse = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse.Parser.ParseFrom);
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder> __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeBuilder = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder.Parser.ParseFrom);
    /// <summary>
    /// Used only as the response side of the streaming BuildConnection method, so it decodes each
    /// pushed message separately.
    /// </summary>
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData> __Marshaller_PG_FutureMarket_Protubuf_Rpc_PushMarketData = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData.Parser.ParseFrom);
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest> __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeRequest = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest.Parser.ParseFrom);
    /// <summary>
    /// Shared as the response marshaller by both Subscribe and Unsubscribe, so both calls return
    /// the same message type.
    /// </summary>
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeResponse = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse.Parser.ParseFrom);
    static readonly Marshaller<global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest> __Marshaller_PG_FutureMarket_Protubuf_Rpc_UnsubscribeRequest = Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest.Parser.ParseFrom);

    /// <summary>
    /// Unary: one request message in, one response message out. The name string must match the
    /// server's method name exactly.
    /// </summary>
    static readonly Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse> __Method_CreateSubscribeToken = new Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse>(
        MethodType.Unary,
        __ServiceName,
        "CreateSubscribeToken",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeInitRequest,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeInitResponse);

    /// <summary>
    /// ServerStreaming: one SubscribeBuilder request opens a call on which the server can send any
    /// number of PushMarketData messages until it ends the stream or the call is cancelled.
    /// </summary>
    static readonly Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder, global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData> __Method_BuildConnection = new Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder, global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData>(
        MethodType.ServerStreaming,
        __ServiceName,
        "BuildConnection",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeBuilder,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_PushMarketData);

    static readonly Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> __Method_Subscribe = new Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse>(
        MethodType.Unary,
        __ServiceName,
        "Subscribe",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeRequest,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeResponse);

    /// <summary>
    /// The request type differs from Subscribe but the response type and marshaller are the same.
    /// </summary>
    static readonly Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> __Method_Unsubscribe = new Method<global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest, global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse>(
        MethodType.Unary,
        __ServiceName,
        "Unsubscribe",
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_UnsubscribeRequest,
        __Marshaller_PG_FutureMarket_Protubuf_Rpc_SubscribeResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Takes the first service declared in the reflection descriptor, so this depends on
      // SubMarketService being at index 0 there.
      get { return global::GALMEZA.FutureMarket.Protubuf.Rpc.MarketRpcSubscribeReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for client</summary>
    public class SubMarketServiceClient : grpc::ClientBase<SubMarketServiceClient>
    {
      /// <summary>Creates a new client for SubMarketService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public SubMarketServiceClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for SubMarketService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public SubMarketServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected SubMarketServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected SubMarketServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// The overloads taking headers, deadline and a token all fold them into a CallOptions and
      /// delegate. The defaults (null headers, no deadline, a token that never cancels) give a call
      /// with no extra metadata that can wait indefinitely.
      /// </summary>
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse CreateSubscribeToken(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return CreateSubscribeToken(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse CreateSubscribeToken(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest request, CallOptions options)
      {
        // Blocks the calling thread until the response arrives; a non-OK status from the server
        // surfaces as an RpcException instead of a return value. The null argument means no host
        // override.
        return CallInvoker.BlockingUnaryCall(__Method_CreateSubscribeToken, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse> CreateSubscribeTokenAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return CreateSubscribeTokenAsync(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitResponse> CreateSubscribeTokenAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeInitRequest request, CallOptions options)
      {
        // Returns right away; awaiting the call, or its ResponseAsync, yields the response or
        // throws RpcException on failure.
        return CallInvoker.AsyncUnaryCall(__Method_CreateSubscribeToken, null, options, request);
      }
      /// <summary>
      /// No blocking form exists for the stream; the caller reads PushMarketData through the
      /// returned call's ResponseStream and disposes the call to stop receiving.
      /// </summary>
      public virtual grpc::AsyncServerStreamingCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData> BuildConnection(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return BuildConnection(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncServerStreamingCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.PushMarketData> BuildConnection(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeBuilder request, CallOptions options)
      {
        // The request is sent once at the start, and only the response side stays open, so later
        // changes to the subscription have to go through the separate unary methods.
        return CallInvoker.AsyncServerStreamingCall(__Method_BuildConnection, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse Subscribe(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return Subscribe(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse Subscribe(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest request, CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Subscribe, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> SubscribeAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return SubscribeAsync(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> SubscribeAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeRequest request, CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Subscribe, null, options, request);
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse Unsubscribe(global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return Unsubscribe(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse Unsubscribe(global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest request, CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Unsubscribe, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> UnsubscribeAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest request, grpc::Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
      {
        return UnsubscribeAsync(request, new CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::GALMEZA.FutureMarket.Protubuf.Rpc.SubscribeResponse> UnsubscribeAsync(global::GALMEZA.FutureMarket.Protubuf.Rpc.UnsubscribeRequest request, CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Unsubscribe, null, options, request);
      }
      /// <summary>
      /// ClientBase calls this when it builds a reconfigured copy of the client, for example with a
      /// different host or interceptors, so every subclass must return an instance of its own type
      /// built from the given configuration.
      /// </summary>
      protected override SubMarketServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new SubMarketServiceClient(configuration);
      }
    }

  }
  #endregion
}
