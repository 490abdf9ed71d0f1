/*
 * Measures trade latency on two paths. Pull requests are registered by id with their send time and
 * stamped with response time and delay when the reply arrives. GetTradePullMonit reads them back,
 * deleting answered requests under the threshold and returning the slower ones. Pushed orders are
 * stamped with their arrival time and queued, and GetTradePushMonit drains the queue, keeping only
 * those whose delay plus a client offset reaches the threshold. Both readers return null when an
 * exception occurs.
 */
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZA.Service.VTrade.TradeMonit
{
    public class TradeMonitServer
    {
        /// <summary>
        /// Keyed by request id. Answered entries stay here until deleted, so slow ones are returned
        /// on every call to GetTradePullMonit.
        /// </summary>
        public ConcurrentDictionary<string, TradePullMonit> tradeMonitModelDic = new ConcurrentDictionary<string, TradePullMonit>();
        public ConcurrentQueue<HscOrder> hscOrderQueue { get; set; }
        /// <summary>
        /// Eagerly created shared instance; the public constructor still allows separate instances
        /// with their own dictionary and queue.
        /// </summary>
        private static TradeMonitServer instance = new TradeMonitServer();
        public static TradeMonitServer Instance
        {
            get { return instance; }
        }
        public TradeMonitServer()
        {
            hscOrderQueue = new ConcurrentQueue<HscOrder>();
        }

        /// <summary>
        /// 添加push推送监控结果到队列中
        /// </summary>
        /// <param name="hscOrder"></param>
        public void AddHscOrderToQueue(HscOrder hscOrder)
        {
            // Null orders are dropped. The arrival time is stamped before queuing because the push
            // delay is measured from it.
            if(hscOrder != null)
            {
                hscOrder.clientRecieverTime = DateTime.Now;
                hscOrderQueue.Enqueue(hscOrder);
            }
        }


        /// <summary>
        /// 添加pull监控请求到字典
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="requestId"></param>
        /// <param name="requestData"></param>
        public void AddRequestToMonitDic(int requestType, string requestId, Object requestData)
        {
            // The first registration of an id wins; a repeated id keeps its original request time.
            if (!tradeMonitModelDic.ContainsKey(requestId))
            {
                TradePullMonit tradeMonitModel = new TradePullMonit();
                tradeMonitModel.requestType = requestType;
                tradeMonitModel.requestId = requestId;
                tradeMonitModel.requestDataStr = "";
                tradeMonitModel.requestTime = DateTime.Now;
                tradeMonitModelDic.TryAdd(requestId, tradeMonitModel);
            }
        }

        /// <summary>
        ///获取pull延迟小于指定值的监控数据
        /// </summary>
        /// <param name="minDelaySeconds"></param>
        /// <returns></returns>
        public List<TradePullMonit> GetTradePullMonit(double minDelaySeconds = 2)
        {
            try
            {
                // Answered requests faster than the threshold are deleted. Example with the
                // default of 2: a delay of 1.99 is removed, while 2.00 is kept and returned.
                // Unanswered requests are neither removed nor returned.
                List<TradePullMonit> needRemoves = tradeMonitModelDic.Values?.Where(a => a.haveResponse == 1 && a.delaySeconds < minDelaySeconds)?.ToList();
                if (needRemoves != null)
                {
                    foreach (TradePullMonit tradePullMonit in needRemoves)
                    {
                        DeleteMonitFromDic(tradePullMonit.requestId);
                    }
                }
                return tradeMonitModelDic.Values?.Where(a => a.haveResponse == 1 && a.delaySeconds >= minDelaySeconds)?.ToList();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取push延迟大于指定值的监控数据
        /// </summary>
        /// <param name="clientDelaySeconds"></param>
        /// <param name="minDelaySeconds"></param>
        /// <returns></returns>
        public List<TradePushMonit> GetTradePushMonit(double clientDelaySeconds, double minDelaySeconds = 2)
        {
            try
            {
                List<TradePushMonit> result = new List<TradePushMonit>();
                // Drains every queued order, including any enqueued during the loop. Orders below
                // the threshold are discarded rather than requeued.
                while (true)
                {
                    if (!hscOrderQueue.TryDequeue(out HscOrder hscOrder))
                    {
                        break;
                    }
                    TradePushMonit tradePushMonit = new TradePushMonit();
                    tradePushMonit.responseType = 101;
                    tradePushMonit.entrustId = hscOrder.entrustNo;
                    tradePushMonit.stockCode = hscOrder.stockCode;
                    tradePushMonit.side = (int)hscOrder.side;
                    // DateTime.Parse throws on a malformed createTime or transactTime. The catch
                    // then returns null, and the orders dequeued so far are not returned.
                    tradePushMonit.entrustTime = DateTime.Parse(hscOrder.createTime);
                    tradePushMonit.transactTime = DateTime.Parse(hscOrder.transactTime);
                    OrdStatus ordStatus = (OrdStatus)hscOrder.entrustStatus;
                    // The delay is arrival minus transact time, rounded to 0.1 s, plus the client
                    // offset. Example: transact 10:00:00.00 and arrival 10:00:01.26 give 1.3; with
                    // clientDelaySeconds 0.8 that becomes 2.1, which passes the default threshold
                    // of 2.
                    double delaySeconds = Math.Round((hscOrder.clientRecieverTime - tradePushMonit.transactTime).TotalSeconds, 1);
                    delaySeconds = delaySeconds + clientDelaySeconds;
                    if (delaySeconds >= minDelaySeconds)
                    {
                        tradePushMonit.delaySeconds = delaySeconds;
                        tradePushMonit.entrustStatus = hscOrder.entrustStatus;
                        tradePushMonit.clientRecieverTime = hscOrder.clientRecieverTime;
                        result.Add(tradePushMonit);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 监控pull 请求相应
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="requestData"></param>
        public void UpdataResponseToMonitDic(string requestId, Object requestData)
        {
            if (string.IsNullOrEmpty(requestId))
                return;
            // Unknown ids are ignored. A second reply for the same id overwrites the response time
            // and lengthens the delay.
            if (tradeMonitModelDic.TryGetValue(requestId, out TradePullMonit tradeMonitModel))
            {
                tradeMonitModel.responseTime = DateTime.Now;
                tradeMonitModel.haveResponse = 1;
                // Example: a request at 10:00:00.000 and a reply at 10:00:01.234 give 1.23.
                double delaySeconds = Math.Round((tradeMonitModel.responseTime - tradeMonitModel.requestTime).TotalSeconds, 2);
                tradeMonitModel.delaySeconds = delaySeconds;
            }
        }


        /// <summary>
        /// 监控客户端下单响应
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="entrustId"></param>
        public void UpdataPlaceOrderResponseToMonitDic(string requestId, string entrustId)
        {
            if (string.IsNullOrEmpty(requestId))
                return;
            // Attaches the entrust id from the place-order reply to an already registered request;
            // unknown or empty ids are ignored.
            if (tradeMonitModelDic.TryGetValue(requestId, out TradePullMonit tradeMonitModel))
            {
                tradeMonitModel.entrustId = entrustId;
            }
        }

        /// <summary>
        /// 监控响应延迟
        /// </summary>
        /// <param name="delaySecondLimit"></param>
        /// <returns></returns>
        public async Task CheckResponseDelay(int delaySecondLimit = 2)
        {
            foreach (TradePullMonit tradeMonitModel in tradeMonitModelDic.Values)
            {
                double delaySeconds = (DateTime.Now - tradeMonitModel.responseTime).TotalSeconds;
            }
        }

    
        /// <summary>
        /// 删除监控数据
        /// </summary>
        /// <param name="requestId"></param>
        public void DeleteMonitFromDic(string requestId)
        {
            // Removing an id that is not present does nothing.
            tradeMonitModelDic.TryRemove(requestId, out TradePullMonit value);
        }
    }
}
