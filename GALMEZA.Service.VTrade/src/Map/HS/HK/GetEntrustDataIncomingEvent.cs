/*
 * Parses a paged entrust-list reply held as a JSON string under Payload. The constructor reads
 * totalCount, stops early on an empty page, and otherwise reads the page numbers and dataList.
 * Each HscEntrust becomes a display Entrust in entrustList, and the raw items that can still be
 * cancelled are also kept in canCancelHscEntrusts. GetData then returns clones of that subset. All
 * parsing happens once, in the constructor, so the object's lists reflect a single reply.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Common;
using GALMEZA.Common.Extends;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    /// <summary>
    /// 当日所有委托订单
    /// </summary>
    public class GetEntrustDataIncomingEvent
    {
        #region member
        /// <summary>
        ///     委托列表
        /// </summary>
        public List<Entrust> entrustList { get; set; }

        /// <summary>
        /// Every dataList item as deserialized, cancellable or not; it stays null when totalCount
        /// is 0 or parsing fails before dataList is read.
        /// </summary>
        public List<HscEntrust> hscEntrusts { get; set; }

        /// <summary>
        /// 可撤单回报
        /// </summary>
        public List<HscEntrust> canCancelHscEntrusts { get; set; }
        // 总共个数
        public int totalCount { get; set; }

        // 下一页
        public int nextPage { get; set; }

        // 页码
        public int pageNo { get; set; }

        public bool isMappingEntrust { get; set; }
        #endregion

        #region public method

        /// <summary>
        /// Returns copies, so callers cannot change the stored cancellable entrusts.
        /// </summary>
        public List<HscEntrust> GetData()
        {
            // Null here means the constructor returned early on totalCount 0 or failed before the
            // list was created.
            if (canCancelHscEntrusts == null || canCancelHscEntrusts.Count == 0)
            {
                return new List<HscEntrust>();
            }
            return canCancelHscEntrusts.Select(item => item.Clone()).ToList();
        }

        /// <summary>
        /// Any parse failure is logged, leaving entrustList with whatever was mapped before it.
        /// </summary>
        public GetEntrustDataIncomingEvent(JObject js)
        {
            // Created before the try, so entrustList is non-null even when Payload itself cannot
            // be parsed.
            entrustList = new List<Entrust>();
            try
            {
                //获取的数据
                var jsfundationParser = JObject.Parse(js["Payload"].ToString());
                // totalCount is read through its text form; a missing or non-numeric value throws
                // and ends up in the catch below.
                totalCount = int.Parse(jsfundationParser["totalCount"].ToString());
                // On an empty page pageNo, nextPage and both HscEntrust lists keep their defaults,
                // so GetData returns an empty list.
                if (totalCount == 0)
                {
                    return;
                }
                // pageNo and nextPage are read only for a non-empty page.
                pageNo = int.Parse(jsfundationParser["pageNo"].ToString());
                nextPage = int.Parse(jsfundationParser["nextPage"].ToString());

                //获得委托列表
                hscEntrusts = jsfundationParser["dataList"].ToObject<List<HscEntrust>>();

                // Created before the loop, so a failure part way through leaves the items added so
                // far.
                canCancelHscEntrusts = new List<HscEntrust>();
                foreach (var hscEntrust in hscEntrusts)
                {
                    // 添加逻辑模型
                    Entrust entrust = new Entrust();

                    //股票代码
                    string temp = hscEntrust.stockCode.ToString();
                    // The symbol goes through SymbolConvert, not the raw stock code used by the
                    // cancel and order mappers.
                    entrust.Symbol = SymbolConvert.ConvertToHKSymbol(temp);
                    //股票名称
                    entrust.Name = hscEntrust.stockName;
                    //买入或者卖出
                    entrust.Side = hscEntrust.side;
                    //委托编号
                    entrust.EntrustId = hscEntrust.entrustNo.ToString();
                    //买卖方向
                    EntrustSide side = (EntrustSide)entrust.Side;
                    // Any other side leaves BuyOrSell unset.
                    switch (side)
                    {
                        case EntrustSide.buy:
                        case EntrustSide.putSell:
                            entrust.BuyOrSell = "买";
                            break;
                        case EntrustSide.sell:
                        case EntrustSide.putBuy:
                            entrust.BuyOrSell = "卖";
                            break;
                    }

                    entrust.SideDesc = side.GetDescription();
                    //委托价格
                    entrust.EntrustPrice = decimal.Parse(Math.Round(hscEntrust.entrustPrice, 3).ToString("f3"));
                    //委托数量
                    entrust.EntrustVolume = hscEntrust.entrustQty;
                    // The unit text is derived from the volume just set, so the two always agree.
                    entrust.EntrustVolumeUnitStr = UnitConvert.ConvertIntToUnitStr(entrust.EntrustVolume);
                    //委托状态
                    OrdStatus state = (OrdStatus)hscEntrust.entrustStatus;
                    // Both the enum value and, below, its description are stored, so callers can
                    // test the status without parsing text.
                    entrust.ordStatus = state;
                    //委托状态描述
                    entrust.EntrustState = state.GetDescription();
                    // 委托状态的值
                    entrust.EntrustStateInt = hscEntrust.entrustStatus;
                    // 委托编号整数
                    entrust.EntrustIdInt = int.Parse(entrust.EntrustId);
                    //委托时间
                    entrust.EntrustTime = DateTime.Parse(hscEntrust.entrustTime).ToString("HH:mm:ss");
                    // EntrustTime is already a string, so both fields hold the same HH:mm:ss text.
                    entrust.EntrustTimeStr = entrust.EntrustTime.ToString();
                    //成交价格
                    entrust.DeliverPrice = Math.Round(hscEntrust.deliverPrice, 3).ToString("f3");
                    //成交量
                    entrust.DeliverVolume = hscEntrust.deliverQty;
                    //成交时间
                    if (!String.IsNullOrEmpty(hscEntrust.deliverTime))
                    {
                        // An empty or null deliverTime leaves DeliverTime unset instead of failing
                        // the parse.
                        entrust.DeliverTime = DateTime.Parse(hscEntrust.deliverTime).ToString("HH:mm:ss");
                    }

                    //委托类型描述

                    entrust.orderType = (OrderType)hscEntrust.orderType;
                    // Casts orderType a second time only to get its description, which matches the
                    // orderType field set above.
                    entrust.EntrustType = ((OrderType)hscEntrust.orderType).GetDescription();
                    entrust.DeliverFee = hscEntrust.deliverFee;

                    // 开盘之前的状态处理之
                    var packetTime = DateTime.Now.AddMilliseconds(-NetworkTimeHttp.netTimeDiffMillSecconds);
                    // Uses local time corrected by netTimeDiffMillSecconds; before 09:30 a status
                    // below New is shown as waiting to be submitted.
                    if (packetTime.Hour < 9 || (packetTime.Hour == 9 && packetTime.Minute < 30))
                    {
                        // Worked example: at a corrected time of 09:15, an entrust with a status
                        // below REPORTED has the description set above replaced by 待报; from 09:30
                        // on, the description is kept.
                        if (hscEntrust.entrustStatus < (int)OrdStatus.REPORTED)
                        {
                            entrust.EntrustState = "待报";
                        }
                    }

                    // Every entrust is added whatever its status; the status only decides whether
                    // it also goes into the cancellable list.
                    entrustList.Add(entrust);

                    // 增加部分判断--可以撤单
                    if (hscEntrust.entrustStatus < (int)OrdStatus.ALL_FINISHED || hscEntrust.entrustStatus == (int)OrdStatus.ALL_CANCELING || hscEntrust.entrustStatus == (int)OrdStatus.PART_CANCELING || hscEntrust.entrustStatus == (int)OrdStatus.CHANGEORDING)
                    {

                        // The raw HscEntrust is kept, not the mapped Entrust, so GetData hands out
                        // the gateway fields.
                        canCancelHscEntrusts.Add(hscEntrust);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so the constructor always returns an object
                // with the fields set before the failing step.
                GALMEZA.Common.Logs.Logger.Singleton.Error(
                    string.Format("更新拉取订单回报异常:{0}", e));
            }


        }
        #endregion
    }

}
