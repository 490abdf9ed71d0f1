/*
 * Registers one shared futures-market service in a dependency-injection container, from either a
 * ready options object or a delegate that fills a fresh one. The delegate overload builds the
 * options, runs the caller's action on them, and passes them to the object overload. That overload
 * checks both endpoints and then registers a factory that the container runs on first resolution.
 */
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.FuturesMarket.ServiceImpl;
using System;

namespace GALMEZA.Extension.DependencyInjection
{
    public static class DependencyInjectionExtension
    {
        /// <summary>
        /// AddFutureMarket只创建FuturesMarketService服务单例
        /// </summary>
        /// <param name="services">需要配置的可写入的集合</param>
        /// <param name="options">服务器连接配置</param>
        /// <returns>添加好FuturesMarketService服务的集合<see cref="IServiceCollection"/></returns>
        public static IServiceCollection AddFutureMarket(this IServiceCollection services, FutureMarketOptions options)
        {
            // Both endpoints are checked at registration, so a missing address fails at startup
            // instead of on first resolution.
            if ((options.SubscibeHost == null) || (options.QueryHost == null))
            {
                throw new ArgumentException("FutureMarketOptions中连接地址不能为空");
            }

            // The factory runs once, when the service is first resolved, and receives this same
            // options object rather than a copy.
            return services.AddSingleton<IFuturesMarketService, FuturesMarketService>((service) =>
            {
                // GetService yields null when no logger is registered; the service then logs nowhere.
                var logger = service.GetService<Microsoft.Extensions.Logging.ILogger<FuturesMarketService>>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<FuturesMarketService>.Instance;
                return new FuturesMarketService(options, logger);
            });
        }

        public static IServiceCollection AddFutureMarket(this IServiceCollection services, Action<FutureMarketOptions> optionsFunc)
        {
            FutureMarketOptions options = new FutureMarketOptions();
            // The action runs right away during registration, so the options must be complete when
            // it returns.
            optionsFunc(options);
            return services.AddFutureMarket(options);
        }
    }
}
