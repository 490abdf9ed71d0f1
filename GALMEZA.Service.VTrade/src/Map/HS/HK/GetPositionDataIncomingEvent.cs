/*
 * Deserializes the list under "Payload" into HscPositin rows and builds a Position for each row
 * whose long quantity is non-zero, with an HK-style symbol and a cost price derived from cost
 * value and quantity. After mapping, hscPositins is trimmed to the same non-zero rows, so it lines
 * up with positionList in order. Failures are logged rather than thrown, leaving whatever was
 * built before the error. GetData hands out a new list of cloned rows instead of the stored list.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{

    public class GetPositionDataIncomingEvent
    {
        #region member
        /// <summary>
        ///     持仓列表
        /// </summary>
        public List<Position> positionList { get; set; }

        public List<HscPositin> hscPositins { get; set; }
        #endregion
        /// <summary>
        /// Returns a fresh empty list when nothing is stored, and otherwise a new list of
        /// item.Clone() results, so callers can change the list without touching hscPositins.
        /// </summary>
        public List<HscPositin> GetData()
        {
            if (hscPositins == null || hscPositins.Count == 0)
            {
                return new List<HscPositin>();
            }
            return hscPositins.Select(item => item.Clone()).ToList();
        }
        #region public method
        public GetPositionDataIncomingEvent(JObject js)
        {
            try
            {
                positionList = new List<Position>();
                //转换
                hscPositins = js["Payload"].ToObject<List<HscPositin>>();
                if (hscPositins != null)
                {
                    foreach (var hscPositin in hscPositins)
                    {
                        // 添加逻辑模型
                        Position position = new Position();
                        //股票代码
                        string temp = hscPositin.stockCode.ToString();
                        position.Symbol = SymbolConvert.ConvertToHKSymbol(temp);
                        //股票名称
                        position.Name = hscPositin.stockName;

                        // Rows with zero quantity are skipped, which also keeps the cost price
                        // division below from dividing by zero.
                        if (hscPositin.longQty != 0)
                        {
                            //持仓数量
                            position.Volume = hscPositin.longQty;

                            position.CostValue = hscPositin.costValue;
                            //成本价
                            var costPrice = Math.Round(hscPositin.costValue / position.Volume, 3);
                            // With a negative quantity the quotient comes out negative and is
                            // flipped back, e.g. 1000 over -300 gives -3.333, stored as 3.333.
                            position.CostPrice = position.Volume > 0 ? costPrice : -costPrice;

                            //最新价
                            position.NewestPrice = position.CostPrice;
                            positionList.Add(position);
                        }
                    }

                    // Applies the same non-zero filter as the loop, so hscPositins and
                    // positionList hold matching rows in the same order.
                    hscPositins = hscPositins.Where(a => a.longQty != 0)?.ToList();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; positionList keeps the positions added before
                // the failure, and hscPositins may be left unfiltered.
                Logger.Singleton.Error(string.Format("map持仓异常:{0}", e));
            }
        }

        #endregion
    }

}
