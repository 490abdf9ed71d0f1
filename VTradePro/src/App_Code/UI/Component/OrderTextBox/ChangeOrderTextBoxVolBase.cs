/*
 * Adds quantity-specific behaviour to the edit boxes. It recolours a box when the typed volume
 * differs from the order's volume and steps a volume by multiples of the stock's lot size, taken
 * from the market's basic-data cache. It also asks the market for basic data missing from that
 * cache. When a new quantity is not above the filled volume, it stores an error message in SQLite
 * and raises RefreshErrorMsg, which the error-message table listens to.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Map;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using UI.Style.Common;
using VTradePro.UI.Component;
using GALMEZA.Service.Market.StockMarket;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    public class ChangeOrderTextBoxVolBase: ChangeOrderTextBoxBase
    {
        /// <summary>
        /// Always returns Color.Empty; the real effect is on the box's ForeColor. The table content
        /// colour is used when the typed volume equals the order volume, and the selected colour
        /// when it differs. Unparsable text or a missing box leaves the colour unchanged.
        /// </summary>
        public Color GetCellColor(int row, int col, Entrust entrust)
        {

            Color color = Color.Empty;
            if (cmptAddTextboxDic.TryGetValue(entrust.EntrustId, out CmptAddTextbox cmptAddTextbox))
            {
                if (UnitConvert.ConvertToInt(cmptAddTextbox.Text.Trim(), out int volume))
                {
                    if (entrust.EntrustVolume == volume)
                    {
                        cmptAddTextbox.ForeColor = FontColorCommon.CrTableContent;
                        return color;
                    }
                    else
                    {
                        cmptAddTextbox.ForeColor = ColorCommon.CrTableSelected;
                    }
                }
            }

            return color;
        }

        /// <summary>
        /// Example: with lotSize 500, muilt 2 and curVolue 1000 the box shows 2000. With muilt -3
        /// the result is -500, which is not positive, so the text is left as is. Without cached
        /// data lotSize stays 0 and the current volume is rewritten unchanged.
        /// </summary>
        protected void UpdateTextBuyVolme(string symbol, CmptAddTextbox txtSellPrice,int muilt, int curVolue)
        {
            int lotSize = 0;
            if (market.basicDataCachDic.TryGetValue(symbol, out HKStockInfo stockInfo))
            {
                if (null != stockInfo)
                {
                    lotSize = stockInfo.LotSize;
                }
            }
           
            curVolue += (muilt * lotSize);
            if(curVolue >0)
            {
                string str = UnitConvert.ConvertIntToUnitStr(curVolue);
                txtSellPrice.Text = str;
            }
           
        }
        protected IMarketMsg market = HsMarket.Instance;

        /// <summary>
        /// Symbols already in the cache are skipped; for the rest, HK basic data is requested from
        /// the market.
        /// </summary>
        public void UpdateLotSize(List<Entrust> stockCancels)
        {
            foreach (Entrust entrist in stockCancels)
            {
                if (false == market.basicDataCachDic.TryGetValue(entrist.Symbol, out HKStockInfo stockBasic))
                {
                    market.GetMsg(GetStockBasic, MarketType.HK, entrist.Symbol, MsgType.BasicData);
                    continue;
                }
            }
        }

        private void GetStockBasic(object arg1, object arg2)
        {
        }

        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        protected bool CheckChangeOrderVol(Entrust selectEntrust, CmptAddTextbox cmptAddTextbox, int vol)
        {
            // Once some volume has filled, the new quantity must exceed it. For example, with 300
            // filled, 300 is rejected and 400 passes. With nothing filled, any quantity passes.
            if (selectEntrust.DeliverVolume > 0 && vol <= selectEntrust.DeliverVolume)
            {
                // The record uses the stock login's account and platform, the operation 改单 and
                // error code 0.
                ErrorMsg errorMsg = MapErrorMsg.GetErrorMsg(vTradeLogin.Account, vTradeLogin.Platform, selectEntrust.Symbol, "改单", 0, "改单数量必须大于已成交数量");
                SqliteStorage.Instance.AddErrorMsg(errorMsg);
                // The event is raised only after the row is stored, so listeners that reload from
                // SQLite see the new message.
                AppEvent.OnRefreshErrorMsg(this, null);
                Logger.Singleton.Info(JsonConvert.SerializeObject(errorMsg));
                return false;
            }
            return true;
        }


    }
}
