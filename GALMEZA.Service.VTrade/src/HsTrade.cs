/*
 * Caches trading data for the HK market, fetched through HsTradeHttp, in one shared instance and
 * publishes updates through AppEvent. Construction loads account, daily, monthly and entrust data,
 * hooks the entrust filter events and starts a loop that refreshes account and day statistics
 * every ten seconds. Optional loops for entrust/deliver records and positions are started and
 * stopped through the Switch methods. All cached data lives in static fields that these threads
 * and the event handlers replace, and most refresh steps keep the previous value when a request
 * returns null. The remaining public methods query the server directly and turn failed or empty
 * answers into empty objects or lists.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service;
using GALMEZA.Service.VTrade.BossModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GALMEZA.Service.VTrade
{
    public class HsTrade
    {
        private static readonly object Modellocker = new object();
        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both saw null from each building an
        /// instance.
        /// </summary>
        public static HsTrade GetInstance()
        {
            if (data == null)
            {
                lock (Modellocker)
                {
                    if (data == null)
                    {
                        data = new HsTrade();
                    }
                }
            }
            return data;
        }

        private static HsTrade data;
        private Thread _threadRealdeliver;
        private Thread _threadPosition;
        private Thread _threadTrader;

        private static AccountBusiness _accBusiness;
        private static StatisticsTradeB _statisticsTB;
        private static List<TradePositionB> _listPositionB;
        private static List<TradePositionC> _listPositionC;
        private static StatisticsTradeB _statisticsTradeDay;
        private static StatisticsTradeB _statisticsTradeMonth;
        /// <summary>
        /// Filter state for the entrust/deliver query that HandleRealentrust sends: trader id as
        /// text (empty when no trader is selected), status text, and the page to request. The total
        /// page count is the last value the server reported.
        /// </summary>
        private static string _realdeliverTrader = "";
        private static string _realdeliverStatus ="";
        private static int _realdeliverCurrentPage = 1;
        private static int _realdeliverTotalPage = 1;
        private static List<RealentrustRealdeliverB> _listRealentrustRealdeliver;

        private HsTrade()
        {
            _listPositionB = new List<TradePositionB>();
            _listPositionC = new List<TradePositionC>();
            _accBusiness = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.AccountBusiness) as AccountBusiness;
            // The date is computed as UTC plus eight hours, not local time. At 20:00 UTC the date
            // sent is already the next calendar day, while the day and month queries below use the
            // local DateTime.Today.
            _statisticsTB = (HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK,MsgTradeType.StatisticsTradeB, DateTime.Now.ToUniversalTime().AddHours(8).ToString("yyyy-MM-dd"),0)) as StatisticsTradeB;
            if (_statisticsTB == null)
                _statisticsTB = new StatisticsTradeB();
            _statisticsTradeDay = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeB, DateTime.Today.ToString("yyyy-MM-dd"), "0") as StatisticsTradeB;
            _statisticsTradeMonth = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeB, DateTime.Today.ToString("yyyy-MM-dd"), "1") as StatisticsTradeB;
            // Runs before the null defaults below, so if the request fails the list is still null
            // at this point and is then replaced with an empty list.
            HandleRealentrust();

            if (_accBusiness == null)
                _accBusiness = new AccountBusiness();
            if (_statisticsTradeDay == null)
                _statisticsTradeDay = new StatisticsTradeB();
            if (_statisticsTradeMonth == null)
                _statisticsTradeMonth = new StatisticsTradeB();
            if (_listRealentrustRealdeliver == null)
                _listRealentrustRealdeliver = new List<RealentrustRealdeliverB>();

            // Each handler stores the new filter value and re-queries at once on the thread that
            // raised the event, so the list and page count follow the user's selection without
            // waiting for the refresh loop.
            AppEvent.RealentrustCurrentPageChanged +=(int page) => { _realdeliverCurrentPage = page; HandleRealentrust(); };
            // A dealer id of 0 sets the trader filter to an empty string; any other id is sent as
            // its decimal text.
            AppEvent.RealentrustTraderChanged += (int dealerId) => { _realdeliverTrader = dealerId == 0 ? "" : dealerId.ToString(); HandleRealentrust(); };
            AppEvent.RealentrustStatusChanged += (string status) => {_realdeliverStatus = status; HandleRealentrust(); };
            // The constructor starts a background refresh thread that runs for the life of the
            // process; as a background thread it does not keep the process alive.
            var rThread = new Thread(Refresh) { IsBackground = true };
            rThread.Start();
        }

        public AccountBusiness GetAccBusiness()
        {
            // The constructor already replaces a null result with an empty object, so the fallback
            // here only matters if the field is later set to null.
            return _accBusiness == null?new AccountBusiness(): _accBusiness;
        }

        /// <summary>
        /// 查询出金系统中交易员列表
        /// </summary>
        /// <param name="count">返回记录数</param>
        /// <param name="lastPage">返回总页数</param>
        /// <param name="page">查询页码</param>
        /// <param name="pageSize">查询单页记录</param>
        /// <returns>交易员集合</returns>
        public List<AccountDealer> GetListAccDealer(out int count,out int lastPage,int page = 0,int pageSize=35)
        {
            // When the request fails, count becomes 0 and lastPage becomes 1. The null-conditional
            // chain then returns null rather than an empty list, so callers must check for null.
            JObject data = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.AccountDealer,page,pageSize) as JObject;
            count = int.Parse(data == null ? "0" : data["totalElements"].ToString());
            lastPage = int.Parse(data == null ? "1" : data["totalPages"].ToString());
            return data?["content"].ToObject<List<AccountDealer>>();
        }

        /// <summary>
        /// 获取A交易对统计信息
        /// </summary>
        /// <returns></returns>
        public StatisticsTradeB GetStatisticsTB()
        {
            return _statisticsTB;
        }

        public StatisticsTradeB GetStatisticsTradeDay()
        {
            return _statisticsTradeDay;
        }

        public StatisticsTradeB GetStatisticsTradeMonth()
        {
            return _statisticsTradeMonth;
        }

        public List<StatisticsTradeBDealer> GetCurPositionTradeC()
        {
            List<StatisticsTradeBDealer> empty = new List<StatisticsTradeBDealer>();
            // The return value of this request is ignored; the result is read back through
            // GetBossData. The request must therefore come first, and an empty boss object (Count
            // 0) gives an empty list.
            HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeBDealer, DateTime.Now.ToString("yyyy-MM-dd"), 0);
            JObject boss = HsTradeHttp.Instance.GetBossData();
            if (boss.Count <= 0)
                return empty;
            List<StatisticsTradeBDealer> list = boss["content"].ToObject<List<StatisticsTradeBDealer>>();
            return list != null ? list : empty;
        }

        public List<StatisticsTradeBDealer> GetHisLstStaTradeC(out int lastPage, DateTime dtStart, DateTime dtEnd, int page, int size = 20, string sort = "deliverTime", string type = "0")
        {
            lastPage = 1;
            List<StatisticsTradeBDealer> empty = new List<StatisticsTradeBDealer>();
            // Only the start date, type, page and size are sent. lastPage stays 1 unless the
            // response carries totalPages.
            HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeBDealer, dtStart.ToString("yyyy-MM-dd"), type, page, size);
            JObject boss = HsTradeHttp.Instance.GetBossData();
            if (boss.Count <= 0)
                return empty;
            List<StatisticsTradeBDealer> list = boss["content"].ToObject<List<StatisticsTradeBDealer>>();
            lastPage = int.Parse(boss["totalPages"] == null ? "1" : boss["totalPages"].ToString());
            return list != null ? list : empty;
        }

        public List<StatisticsTradeBSymbol> GetHisStock(out int lastPage, DateTime dtStart, DateTime dtEnd, int page, int size = 20, string sort = "deliverTime", string type = "0")
        {
            lastPage = 1;
            HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeBSymbol, dtStart.ToString("yyyy-MM-dd"), type, page, size);
            JObject boss = HsTradeHttp.Instance.GetBossData();
            if (boss.Count <= 0)
                return new List<StatisticsTradeBSymbol>();
            // A response without a content token, like an empty response, gives an empty list
            // rather than null.
            List<StatisticsTradeBSymbol> list = boss["content"] == null ? new List<StatisticsTradeBSymbol>() : boss["content"].ToObject<List<StatisticsTradeBSymbol>>();
            lastPage = int.Parse(boss["totalPages"] == null ? "1" : boss["totalPages"].ToString());
            return list;
        }

        public List<RealdeliverB> GetHisRealendeliverB(out int lastPage, DateTime dtStart, DateTime dtEnd, int page, int size = 20, string sort = "deliverTime")
        {
            lastPage = 1;
            HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.HistoryDeliverC, dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"), page, size, sort);
            // Unlike the methods above, this one does not test boss.Count first. A missing content
            // token yields an empty list, and the null check below covers content that
            // deserialises to null.
            JObject boss = HsTradeHttp.Instance.GetBossData();
            List<RealdeliverB> list = boss["content"] == null ? new List<RealdeliverB>() : boss["content"].ToObject<List<RealdeliverB>>();
            lastPage = int.Parse(boss["totalPages"] == null ? "1" : boss["totalPages"].ToString());
            if (list == null)
                list = new List<RealdeliverB>();
            return list;
        }

        public List<RealdeliverB> GetRealendeliverB(string dealerid, int page, int size = 20, string sort = "deliverTime")
        {
            // A failed request returns null, which gives an empty list.
            JObject res = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.RealdeliverB, dealerid, page, size, sort) as JObject;
            List<RealdeliverB> list = res?["content"] == null ? new List<RealdeliverB>() : res["content"].ToObject<List<RealdeliverB>>();
            if (list == null)
                list = new List<RealdeliverB>();
            return list;
        }

        public StatisticsTradeB GetStatisticsTradeDay(DateTime dt)
        {
            // Unlike the cached day statistics, this queries the given date on demand with type
            // "0" and returns a new empty object on failure.
            StatisticsTradeB res = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeB, dt.ToString("yyyy-MM-dd"),"0") as StatisticsTradeB;
            return res != null ? res : new StatisticsTradeB();
        }

        public List<StatisticsTradeD> GetStatisticsTradeDay(DateTime beginDate, DateTime endDate,int type = 0)
        {
            // May return null when the request fails or the result is not a List of
            // StatisticsTradeD; no empty-list fallback is applied.
            return HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeD, beginDate, endDate,type,42) as List<StatisticsTradeD>;
        }

        public List<RealentrustRealdeliverB> GetRealentrustRealdeliver()
        {
            // Returns the list last stored by HandleRealentrust; that method replaces the
            // reference rather than changing the list in place.
            return _listRealentrustRealdeliver;
        }

        public List<StatisticsTradeD> GetStatisticsTradeYear(int year)
        {
            // Asks for the span from 1 January of the year to 1 January of the next year with type
            // 1, so the year 2024 gives the range 2024-01-01 to 2025-01-01.
            return GetStatisticsTradeDay(new DateTime(year, 1, 1), new DateTime(year+1, 1, 1), 1);
        }

        public int GetRealentrustTotalPage()
        {
            return _realdeliverTotalPage;
        }

        public bool ClosePosition(string id)
        {
            JObject res = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.ClosePosition, id) as JObject;
            // The request counts as successful only when the response has an isOrdered field whose
            // text parses as true. A null response, a missing field or unparsable text all give
            // false.
            if (res?["isOrdered"] == null)
                return false;
            if (bool.TryParse(res["isOrdered"].ToString(), out bool bOrdered))
                return bOrdered;
            return false;
        }

        public List<StatisticsRoleB> GetStatisticsRoleB(
                    DateTime date,
                    int Days,
			        int sta_type = 0,
			        int role = 0,
			        decimal roleID = 0,
			        string symbol = "",
			        int page = 0,
			        int size = 1000)
        {
            List<StatisticsRoleB> lstRole = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsRoleB, date.ToString("yyyy-MM-dd"), Days, sta_type, role, roleID,symbol, page, size) as List<StatisticsRoleB>;            
            // A failed request or an unexpected result type gives an empty list, so callers can
            // iterate without a null check.
            return lstRole != null ? lstRole : new List<StatisticsRoleB>();
        }

        public StatisticsDateB GetStatisticsDateB(
                    DateTime date,
                    int Days,
			        int sta_type = 0,
			        int role = 0,
			        decimal roleID = 0,
			        string symbol = "")
        {
            StatisticsDateB res = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsDateB, date.ToString("yyyy-MM-dd"), Days, sta_type, role, roleID, symbol) as StatisticsDateB;
            return res != null ? res : new StatisticsDateB();
        }


        private void Refresh()
        {
            try
            {
                // Each pass runs under lock(this), the same lock the position and entrust loops
                // take. Their fetches and event raising therefore do not overlap, while the sleeps
                // happen outside the lock.
                while (true)
                {
                    lock (this)
                    {
                        AccountBusiness accBusiness = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.AccountBusiness) as AccountBusiness;
                        if (accBusiness != null)
                            _accBusiness = accBusiness;

                        StatisticsTradeB day = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.StatisticsTradeB, DateTime.Today.ToString("yyyy-MM-dd"),"0") as StatisticsTradeB;
                        if (day != null)
                            _statisticsTradeDay = day;
                        // The month statistics are passed along unchanged because this loop never
                        // re-fetches them; only account and day values are updated here.
                        AppEvent.OnStatisticsData(_accBusiness, _statisticsTradeDay, _statisticsTradeMonth);
                    }
                    Thread.Sleep(10000);
                }
            }
            catch (Exception e)
            {
                // Any exception leaves the while loop, so after it is logged the periodic refresh
                // stops for the rest of the process.
                Logger.Singleton.Error("请求服务器异常！", e);
            }
        }
        public void SwitchRealdeliver(bool bSwitch)
        {
            // Each call with true creates and starts a new thread; the field only keeps a
            // reference to the latest one, and false aborts that thread.
            if (bSwitch)
            {
                _threadRealdeliver = new Thread(RefreshRealdeliver) { IsBackground = true };
                _threadRealdeliver.Start();
            }
            else
                _threadRealdeliver.Abort();
        }

        public void SwitchPosition(bool bSwitch)
        {
            if (bSwitch)
            {
                _threadPosition = new Thread(RefreshPosition) { IsBackground = true };
                _threadPosition.Start();
            }
            else
                _threadPosition.Abort();
        }

        public void SwitchTrader(bool bSwitch)
        {
            if (bSwitch)
            {
                // This thread runs RefreshPosition, the same loop that SwitchPosition starts.
                _threadTrader = new Thread(RefreshPosition) { IsBackground = true };
                _threadTrader.Start();
            }
            else
                _threadTrader.Abort();
        }

        private void RefreshRealdeliver()
        {
            try
            {
                while (true)
                {
                    lock (this)
                    {
                        HandleRealentrust();
                    }
                    // Entrust/deliver data is polled every 3 seconds, faster than positions (5
                    // seconds) and account data (10 seconds).
                    Thread.Sleep(3000);
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error("请求服务器异常！", e);
            }
        }

        private void RefreshPosition()
        {
            try
            {
                while (true)
                {
                    lock (this)
                    {
                        GetPosition();
                    }
                    Thread.Sleep(5000);
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error("请求服务器异常！", e);
            }
        }

        public void GetPosition()
        {
            // Each list replaces the cache only when the request succeeds, so a failed poll raises
            // the events again with the previous data.
            List<TradePositionB> listPositionB = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.TradePositionB, null) as List<TradePositionB>;
            if (listPositionB != null)
                _listPositionB = listPositionB;

            AppEvent.OnTPBData(_listPositionB);

            List<TradePositionC> listPositionC = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.TradePositionC, null) as List<TradePositionC>;
            if (listPositionC != null)
                _listPositionC = listPositionC;

            AppEvent.OnTPCData(_listPositionC);

            // The combined event is raised last, after both lists have been updated in this call.
            AppEvent.OnTPBCData(_listPositionB,_listPositionC);

            return;
        }

        private void HandleRealentrust()
        {
            JObject jd;
            // A status containing 成交 switches to the RealdeliverB endpoint, which takes no status
            // argument. Any other status, including the initial empty string, queries RealentrustB
            // filtered by that status. Both request 37 rows per page sorted by entrust time
            // descending.
            if (_realdeliverStatus.Contains("成交"))
                jd = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.RealdeliverB, _realdeliverTrader, _realdeliverCurrentPage,37, "entrustTime desc") as JObject;
            else
                jd = HsTradeHttp.Instance.GetMsg(Service.Model.MarketType.HK, MsgTradeType.RealentrustB, _realdeliverStatus, _realdeliverTrader, _realdeliverCurrentPage,37, "entrustTime desc") as JObject;
            // On a null response both the previous list and the page count stay as they were, and
            // no event is raised.
            if (jd != null)
            {
                int totolPage = jd["totalPages"].ToObject<int>();
                // The page-count event fires only when the count differs from the stored one.
                // Going from 1 page to 3 raises it once, and further polls that still return 3 do
                // not.
                if (_realdeliverTotalPage != totolPage)
                {
                    _realdeliverTotalPage = totolPage;
                    AppEvent.OnRealentrustTotalPageChanged(_realdeliverTotalPage);
                }
                _listRealentrustRealdeliver = jd["content"].ToObject<List<RealentrustRealdeliverB>>();
                if (_realdeliverStatus.Contains("成交"))
                {
                    // Every record from the deliver endpoint gets the status 已成交, so the list
                    // carries a status value whichever endpoint supplied it.
                    _listRealentrustRealdeliver.ForEach(x => x.Status = "已成交");
                }
                AppEvent.OnRealentrustRealdeliverData(_listRealentrustRealdeliver);
            }
        }
    }
}
