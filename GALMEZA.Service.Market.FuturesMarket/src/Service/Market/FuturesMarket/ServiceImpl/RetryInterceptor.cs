/*
 * gRPC client interceptor that retries unary calls whose failure message contains "Stream
 * removed", sleeping one second before each retry. The async path chains a continuation onto the
 * response task that reissues the call and blocks until the retry chain ends; the blocking path
 * recurses from a catch filter. Both read RetryCount but count differently.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.FuturesMarket.ServiceImpl
{
    // 阻抗器，用于处理集中式服务器不稳定的问题
    // 当与服务器通信出现 Stream removed 异常时等待片刻后重试
    internal class RetryInterceptor : Interceptor
    {
        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context, AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            int retryCount = 0;
            // The returned call keeps this first attempt's headers, status, trailers and dispose,
            // even when a retry supplies the response.
            AsyncUnaryCall<TResponse> result = continuation(request, context);

            TResponse RetryCallback(Task<TResponse> responseTask)
            {
                var task = responseTask;

                if (task.IsFaulted)
                {
                    // With RetryCount 2, the first fault makes retryCount 1 and may retry; the
                    // second makes it 2 and rethrows, so at most two attempts.
                    if (++retryCount == RetryCount)
                    {
                        // GetResult rethrows the call's own RpcException (Result would wrap it in
                        // an AggregateException that callers' RpcException filters miss).
                        return task.GetAwaiter().GetResult();
                    }

                    // task.Exception is an AggregateException; the loop reaches the innermost
                    // exception, whose message is tested.
                    var exception = task.Exception as Exception;
                    while(exception.InnerException != null)
                    {
                        exception = exception.InnerException;
                    }
                    if (exception.Message.Contains("Stream removed"))
                    {
                        Thread.Sleep(1000);

                        // The retry's continuation is this same callback, and GetResult blocks until
                        // the whole retry chain has finished.
                        return continuation(request, context).ResponseAsync.ContinueWith<TResponse>(RetryCallback).GetAwaiter().GetResult();
                    }

                    return task.GetAwaiter().GetResult();
                }

                return task.Result;
            }

            return new AsyncUnaryCall<TResponse>(result.ResponseAsync.ContinueWith<TResponse>(RetryCallback), result.ResponseHeadersAsync, result.GetStatus, result.GetTrailers, result.Dispose);
        }

        public override TResponse BlockingUnaryCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context, BlockingUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            int retryCount = 0;

            TResponse RetryCallback()
            {
                try
                {
                    var result = continuation(request, context);

                    return result;
                }
                catch (RpcException error) when (error.Message.Contains("Stream removed")) 
                {
                    // The first two matching faults give 1 and 2 and retry; the third gives 3 > 2
                    // and throws, so up to three attempts. Other exceptions bypass the filter at
                    // once.
                    if (++retryCount > RetryCount)
                    {
                        throw error;
                    }
                    Thread.Sleep(1000);

                    return RetryCallback();
                }
            }

            return RetryCallback();
        }

        /// <summary>
        /// Private setter: stays 2 unless changed inside this class.
        /// </summary>
        public int RetryCount { get; private set; } = 2;
    }
}
