/*
 * Watches trade prints for each symbol that has a price alert and raises an event when a trade
 * reaches or crosses the alert price. The constructor loads alerts from a text file, fetches one
 * recent trade per symbol as a baseline, then subscribes to pushed trades. Each pushed trade is
 * tested against the previous stored trade for its symbol, then stored as the new baseline. An
 * alert fires at most once, because it is switched off when it fires. Add, update and delete
 * change the list and rewrite the file.
 */
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZA.Service.DataExport
{
    /// <summary>
    /// 市场管理
    /// </summary>
    public class MarketMonitorService : IPriceWarnMonitorService
    {
        /// <summary>
        /// Market source; assigned from the HsMarket singleton, and used for both the one-off
        /// fetches and the subscriptions.
        /// </summary>
        private readonly IMarketMsg market;

        private readonly IServiceProvider service;
        /// <summary>
        /// Certificates returned by the three subscriptions, passed back into the next SubscribeMsg
        /// call of the same message type.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        private ISubscribeCert tosAfSubscribeResult;
        private ISubscribeCert tosBfSubscribeResult;

        /// <summary>
        /// Last id handed out. Ids are renumbered from 1 on load and increased by one on each add,
        /// so they are unique only within one run.
        /// </summary>
        private int id;

        public event EventHandler initEvent;

        public event EventHandler priceWarnReachEvent;

        /// <summary>
        /// 涨跌到位提示币对
        /// </summary>
        public List<PriceReachWarn> priceReachWarns { get; set; } = new List<PriceReachWarn>();

        /// <summary>
        /// 订阅的币对TOS
        /// </summary>
        private ConcurrentDictionary<string, Tos> tosDic = new ConcurrentDictionary<string, Tos>();

        /// <summary>
        /// 文件名
        /// </summary>
        private string fileName = "PriceReachWarn.txt";

        #region.Constructors

        /// <summary>
        /// 市场管理
        /// </summary>
        /// <param name="service"></param>
        public MarketMonitorService(IServiceProvider service)
        {
            this.service = service;
            this.market = HsMarket.Instance;
            this.priceReachWarns = new List<PriceReachWarn>();
            // Init must run before GetAndSubTos so that the loaded symbols are fetched and
            // subscribed.
            this.Init();
            this.GetAndSubTos();
        }


        private void GetAndSubTos()
        {
            this.GetTos();
            this.SubPriceWarnStock();
        }

        /// <summary>
        /// 拉取tos
        /// </summary>
        private void GetTos()
        {
            try
            {
                if (this.priceReachWarns == null)
                {
                    return;
                }

                foreach (PriceReachWarn priceReachWarn in this.priceReachWarns)
                {
                    // Only symbols without a stored trade are fetched, so a repeat call after an
                    // add fetches just the new symbols.
                    if (!this.tosDic.ContainsKey(priceReachWarn.symbol))
                    {
                        market.GetMsg(GetSymbolTos, MarketType.HK, priceReachWarn.symbol, MsgType.TOS);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"拉取tos行情异常:{ex}");
            }
        }

        /// <summary>
        /// 获取tos
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        private void GetSymbolTos(object obj, object obj2)
        {
            if (obj is HqTradeData hqTradeData)
            {
                var tosList = hqTradeData.tos;
                if (tosList.Count > 0)
                {
                    // Walks from the highest index down and keeps the first trade whose type is
                    // not X, M or D, so exactly one trade becomes the baseline; obj2 carries the
                    // symbol.
                    for (int i = tosList.Count - 1; i >= 0; i--)
                    {
                        var tos = tosList[i];
                        if (!tos.TrdType.Equals("X") &&
                            !tos.TrdType.Equals("M") &&
                            !tos.TrdType.Equals("D"))
                        {
                            this.AddTosToDic(obj2.ToString(), tos);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                var result = TxtFileHelp.GetFile(this.fileName);
                if (!string.IsNullOrEmpty(result))
                {
                    // A file with entries A, B, C gives ids 1, 2, 3, and the next
                    // AddPriceReachWarns gives 4. A read or parse error is logged and leaves the
                    // list as it was.
                    this.priceReachWarns = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PriceReachWarn>>(result);
                    foreach (var item in this.priceReachWarns)
                    {
                        this.id++;
                        item.id = this.id;
                    }

                    if (this.initEvent != null)
                    {
                        this.initEvent(this.priceReachWarns, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"读取价格预警文件异常:{ex}");
            }
        }


        /// <summary>
        /// 保存价格预警
        /// </summary>
        public void SavePriceReachWarns()
        {
            TxtFileHelp.SaveFile(this.priceReachWarns, this.fileName);
        }

        /// <summary>
        /// 保存价格预警
        /// </summary>
        public void SavePriceReachWarnsByClosePro()
        {
            // Closed alerts, whether fired or turned off by the user, are removed from the
            // in-memory list as well as from the file.
            this.priceReachWarns = this.priceReachWarns?.Where(a => a.isOpen).ToList();
            TxtFileHelp.SaveFile(this.priceReachWarns, this.fileName);
        }

        /// <summary>
        /// 新增价格预警
        /// </summary>
        /// <param name="priceReachWarn"></param>
        public void AddPriceReachWarns(PriceReachWarn priceReachWarn)
        {
            this.id++;
            priceReachWarn.id = this.id;
            priceReachWarn.isOpen = true;
            // Resubscribing with the full symbol list and saving runs after every add, so the new
            // symbol is watched and the file reflects the change at once.
            this.priceReachWarns.Add(priceReachWarn);
            this.GetAndSubTos();
            this.SavePriceReachWarns();
        }

        /// <summary>
        /// 修改价格预警
        /// </summary>
        /// <param name="priceReachWarn"></param>
        public void UpdatePriceReachWarns(PriceReachWarn priceReachWarn)
        {
            // Matches by id and copies only isOpen, so other fields of the argument are ignored.
            // With no match, nothing is saved.
            var update = this.priceReachWarns.Where(p => p.id == priceReachWarn.id).FirstOrDefault();
            if (update != null)
            {
                update.isOpen = priceReachWarn.isOpen;
                this.SavePriceReachWarns();
            }
        }

        /// <summary>
        /// 删除价格预警
        /// </summary>
        /// <param name="priceReachWarn"></param>
        public void DeletePriceReachWarns(PriceReachWarn priceReachWarn)
        {
            // Removal uses the list's equality test on the element type. The file is rewritten
            // even when nothing was removed, and the symbol stays subscribed and keeps its stored
            // trade.
            this.priceReachWarns.Remove(priceReachWarn);
            this.SavePriceReachWarns();
        }


        /// <summary>
        /// 订阅成交明细
        /// </summary>
        public void SubPriceWarnStock()
        {
            if (this.priceReachWarns == null)
            {
                return;
            }

            // Every alert's symbol is joined with commas, including repeats, so one string covers
            // all alerts. Each of the three message types reuses ReceiveTos as its handler.
            var subStr = string.Join(",", this.priceReachWarns.Select(p => p.symbol));

            this.tosSubscribeResult = this.market.SubscribeMsg(this.ReceiveTos, MarketType.HK, subStr, MsgType.TOS, tosSubscribeResult);
            this.tosAfSubscribeResult = this.market.SubscribeMsg(this.ReceiveTos, MarketType.HK, subStr, MsgType.TOSBatchAf, tosAfSubscribeResult);
            this.tosBfSubscribeResult = this.market.SubscribeMsg(this.ReceiveTos, MarketType.HK, subStr, MsgType.TOSBatchBf, tosBfSubscribeResult);
        }


        /// <summary>
        /// 接收Tos数据
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void ReceiveTos(object arg1, object arg2)
        {
            // The handling runs on the thread pool, so several pushes can be evaluated at once;
            // this is why ShowL2 locks and why tosDic is a concurrent dictionary.
            Task.Run(() =>
            {
                var list = (List<Tos>)arg1;
                foreach (var item in list)
                {
                    if (this.priceReachWarns != null)
                    {
                        if (this.priceReachWarns.Count < 1)
                        {
                            // An empty alert list ends the whole batch, not just this item.
                            return;
                        }

                        if (decimal.TryParse(item.Price.ToString(), out decimal result))
                        {
                            if (!item.TrdType.Equals("X") &&
                                !item.TrdType.Equals("M") &&
                                !item.TrdType.Equals("D"))
                            {
                                // The check must run before the store: JudgeShowL2 compares
                                // against the previous trade in tosDic. Reversing the order would
                                // compare the trade with itself, so crossings would never be seen.
                                this.JudgeShowL2(arg2.ToString(), item);
                                this.AddTosToDic(arg2.ToString(), item);
                            }
                        }
                    }
                }
            });
        }


        /// <summary>
        /// 判断是否达到关注价位
        /// </summary>
        private void JudgeShowL2(string symbol, Tos tos)
        {
            try
            {
                var priceReachWarnSymbols = this.priceReachWarns?.Where(p => p.symbol.Equals(symbol));
                if (priceReachWarnSymbols != null)
                {
                    foreach (var priceReachWarnSymbol in priceReachWarnSymbols)
                    {
                        if (priceReachWarnSymbol.isOpen &&
                            decimal.TryParse(tos.Price, out decimal pTos))
                        {
                            // An exact match fires at once and skips the crossing test for this
                            // alert.
                            if (priceReachWarnSymbol.warnPrice == pTos)
                            {
                                this.ShowL2(priceReachWarnSymbol);
                                continue;
                            }

                            // With no stored trade for the symbol, only an exact price match can
                            // fire.
                            if (this.tosDic.TryGetValue(symbol, out Tos tosPrice))
                            {
                                decimal pTosPrice = decimal.Parse(tosPrice.Price);
                                // The alert fires when its price lies strictly between the
                                // previous and the current trade, in either direction. For
                                // example, with a previous trade of 10.00, a current trade of
                                // 10.20 and an alert at 10.10, 10.10 > 10.00 and 10.10 < 10.20, so
                                // it fires. An alert at 10.00 equals the previous price and does
                                // not fire here.
                                if (priceReachWarnSymbol.warnPrice > pTosPrice &&
                                    priceReachWarnSymbol.warnPrice < pTos)
                                {
                                    this.ShowL2(priceReachWarnSymbol);
                                }
                                else if (priceReachWarnSymbol.warnPrice < pTosPrice &&
                                priceReachWarnSymbol.warnPrice > pTos)
                                {
                                    this.ShowL2(priceReachWarnSymbol);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A price that fails to parse or a handler exception is logged here, which ends
                // the checks for the remaining alerts on this trade.
                Logger.Singleton.Info($"到家弹窗异常:{ex}");
            }
        }

        /// <summary>
        /// Turns the alert off before raising the event, so a later trade on the same symbol cannot
        /// fire it again. The test and the turning off sit under the alert's lock, because the TOS
        /// pushes arrive on several threads at once. The event is invoked without a null check, so a
        /// subscriber must be attached before any alert can trigger.
        /// </summary>
        private void ShowL2(PriceReachWarn priceReachWarnSymbol)
        {
            lock (priceReachWarnSymbol)
            {
                if (!priceReachWarnSymbol.isOpen)
                {
                    return;
                }
                priceReachWarnSymbol.isOpen = false;
            }
            priceWarnReachEvent(priceReachWarnSymbol, null);
        }

        /// <summary>
        /// Keeps the last accepted trade per symbol. TryUpdate replaces the value only if it is
        /// still the one just read, and TryAdd does nothing if another thread added first, so a
        /// racing write wins and the other is dropped.
        /// </summary>
        private void AddTosToDic(string symbol, Tos tos)
        {
            if (this.tosDic.TryGetValue(symbol, out Tos tosPrice))
            {
                this.tosDic.TryUpdate(symbol, tos, tosPrice);
            }
            else
            {
                this.tosDic.TryAdd(symbol, tos);
            }
        }
        #endregion
    }
}
