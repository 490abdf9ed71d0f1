/*
 * Converts the account JSON under "Payload" into a Funds object, rounding the available and frozen
 * balances to two places and deriving the asset balance from them. Market value and cash on hold
 * are always set to zero, and buying power and the profit fields are copied unrounded.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{

    public class GetFundsDataIncomingEvent
    {
        #region member

        /// <summary>
        ///     资金
        /// </summary>
        public Funds funds { get; set; }

        #endregion

        #region public method

        public GetFundsDataIncomingEvent(JObject js)
        {

            //获取的数据
            var jsfundationParser = JObject.Parse(js["Payload"].ToString());
            //转换
            var hscAccount = jsfundationParser.ToObject<HscAccount>();
            // 添加逻辑模型
            funds = new Funds();
            // Math.Round rounds ties to even by default, so 10.125 becomes 10.12, not 10.13.
            funds.EnableBalance = Math.Round(hscAccount.enableBalance, 2);
            funds.FrozenBalance = Math.Round(hscAccount.frozenBalance, 2);
            // The out-of-balance figure is the already rounded frozen balance.
            funds.OutOfBalance = funds.FrozenBalance;
            funds.MarketValue = decimal.Zero;
            // Built from the rounded values, e.g. 1000.00 available plus 200.10 frozen gives
            // 1200.10, so it excludes any market value.
            funds.AssetBalance = funds.EnableBalance + funds.FrozenBalance;
            funds.CashOnHold = decimal.Zero;
            funds.BuyingPower = hscAccount.buyingPower;

            funds.dayClosePositionProfit = hscAccount.dayClosePositionProfit;
            funds.prevMarketValue = hscAccount.prevMarketValue;

        }
        #endregion
    }

}
