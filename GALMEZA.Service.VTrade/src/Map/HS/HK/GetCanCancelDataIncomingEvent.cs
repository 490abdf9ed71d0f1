/*
 * Reads one order from the JSON text under "Payload", maps it into an Entrust, and adds it to
 * canCancelList only when its status code is 3 or 4, so the list holds zero or one entry. Any
 * exception during parsing or mapping is rethrown to the caller.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Common;
using GALMEZA.Common.Extends;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    /// <summary>
    /// 可撤单
    /// </summary>
    public class GetCanCancelDataIncomingEvent
    {
        #region member
        /// <summary>
        ///     委托列表
        /// </summary>
        public List<Entrust> canCancelList { get; set; }
        #endregion

        #region public method
        public GetCanCancelDataIncomingEvent(JObject js)
        {
            try
            {
                canCancelList = new List<Entrust>();

                //获取的数据
                var jsfundationParser = JObject.Parse(js["Payload"].ToString());

                //转换
                var hscEntrust = jsfundationParser.ToObject<HscEntrust>();

                // 添加逻辑模型
                Entrust entrust = new Entrust();
                entrust.Symbol = hscEntrust.stockCode.ToString();
                entrust.Name = "";
                entrust.Side = hscEntrust.side;
                entrust.BuyOrSell = hscEntrust.side.ToString();
                entrust.EntrustId = hscEntrust.entrustNo.ToString();
                entrust.EntrustPrice = decimal.Parse(hscEntrust.entrustPrice.ToString());
                entrust.EntrustVolume = hscEntrust.entrustQty;
                // The unit string is derived from the volume just assigned, so EntrustVolume must
                // be set first.
                entrust.EntrustVolumeUnitStr = UnitConvert.ConvertIntToUnitStr(entrust.EntrustVolume);

                // Side code 1 is shown as a sell order; every other side value is shown as a buy.
                entrust.SideDesc = hscEntrust.side == 1 ? "委卖" : "委买";

                // The numeric status is cast to OrdStatus and its description becomes the display
                // state.
                OrdStatus state = (OrdStatus)hscEntrust.entrustStatus;
                entrust.EntrustState = state.GetDescription();
                entrust.EntrustTime = hscEntrust.entrustTime;
                // Only status codes 3 and 4 count as cancellable; for any other code the Entrust
                // is built but dropped, leaving the list empty.
                if (hscEntrust.entrustStatus == 3 || hscEntrust.entrustStatus == 4)
                {
                    canCancelList.Add(entrust);
                }

            }
            catch (Exception e)
            {
                // Rethrows the original exception unchanged, with its stack trace kept.
                throw;
            }
        }

        #endregion
    }

}
