/*
 * Contract of the futures market service: every query (trades, level-2, minute and day K-lines,
 * contract info, time-sharing chart) and every subscription is offered as an async Task method and
 * a synchronous twin with the same parameters. Subscribing yields an ISubscribeCert, which is the
 * handle later passed to UnsubscribeAsync or Unsubscribe.
 */
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.FuturesMarket.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market
{
    public interface IFuturesMarketService : IMarketService
    {
        Task<IEnumerable<Tos>> RequestTosAsync(string symbol);

        Task<IEnumerable<Level2>> RequestLevel2Async(string symbol);

        /// <summary>
        /// When omitted, offset defaults to 0 and size to 10; the day-K-line variants use the same
        /// defaults.
        /// </summary>
        Task<IEnumerable<MinuteKLine>> RequestKLineByLimitAsync(string symbol, int offset = 0, int size = 10);

        Task<IEnumerable<MinuteKLine>> RequestKLineByDayAsync(string symbol, DateTime startDate, DateTime endDate);

        Task<IEnumerable<DayKLine>> RequestDayKLineByLimitAsync(string symbol, int offset = 0, int size = 10);

        Task<IEnumerable<FutureInfo>> RequestFutureInfoAsync();

        /// <summary>
        /// Overload taking a symbol returns one FutureInfo instead of the whole list.
        /// </summary>
        Task<FutureInfo> RequestFutureInfoAsync(string symbol);

        Task<TimeSharingChart> RequestTimeSharingChartAsync(string symbol);

        Task<ISubscribeCert> SubscribeTosAsync(TosSubscribe subscribe);

        Task<ISubscribeCert> SubscribeLevel2Async(Level2Subscribe subscribe);

        Task<ISubscribeCert> SubscribeKLineAsync(KLineSubscribe subscribe);

        Task UnsubscribeAsync(ISubscribeCert cert);

        /// <summary>
        /// StopAsync has no synchronous twin in this interface.
        /// </summary>
        Task StopAsync();

        IEnumerable<Tos> RequestTos(string symbol);

        IEnumerable<Level2> RequestLevel2(string symbol);

        IEnumerable<MinuteKLine> RequestKLineByLimit(string symbol, int offset = 0, int size = 10);

        IEnumerable<MinuteKLine> RequestKLineByDay(string symbol, DateTime startDate, DateTime endDate);

        IEnumerable<DayKLine> RequestDayKLineByLimit(string symbol, int offset = 0, int size = 10);

        IEnumerable<FutureInfo> RequestFutureInfo();

        FutureInfo RequestFutureInfo(string symbol);

        TimeSharingChart RequestTimeSharingChart(string symbol);

        ISubscribeCert SubscribeTos(TosSubscribe subscribe);

        ISubscribeCert SubscribeLevel2(Level2Subscribe subscribe);

        ISubscribeCert SubscribeKLine(KLineSubscribe subscribe);

        void Unsubscribe(ISubscribeCert cert);
    }
}
