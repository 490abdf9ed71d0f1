/*
 * Maps a single order reply into one Entrust. The Payload string is parsed as an HscOrder, and its
 * symbol, side, price, volumes, status and creation time are copied across. The filled quantity
 * comes from cumQty. The status is shown as its enum name. Any exception is swallowed, so the
 * caller always gets an Entrust object.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    public class OrderDataIncomingEvent
    {
        #region member
        /// <summary>
        ///     订单逻辑模型
        /// </summary>
        public Entrust entrust { get; set; }

        #endregion

        #region public method

        public OrderDataIncomingEvent(JObject js)
        {
            // Created before the try, so entrust is never null after construction.
            entrust = new Entrust();
            try
            {
                //获取的数据
                var jsfundationParser = JObject.Parse((js)["Payload"].ToString());
                //转换
                HscOrder hscEntrust = jsfundationParser.ToObject<HscOrder>();
                // The symbol is built by appending ".HK", unlike the list replies, which use
                // SymbolConvert.
                entrust.Symbol = hscEntrust.stockCode.ToString() + ".HK";
                // The side is stored as an int on Entrust and cast back to EntrustSide below to
                // choose BuyOrSell and SideDesc.
                entrust.Side = (int)hscEntrust.side;
                entrust.EntrustId = hscEntrust.entrustNo.ToString();
                // The price is passed through as text with no rounding, unlike the list mapper,
                // which rounds to three places.
                entrust.EntrustPrice = decimal.Parse(hscEntrust.entrustPrice.ToString());
                entrust.EntrustVolume = hscEntrust.entrustQty;
                EntrustSide side = (EntrustSide)entrust.Side;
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
                //    买卖方向
                entrust.SideDesc = side.GetDescription();

                // cumQty is what fills DeliverVolume here.
                entrust.DeliverVolume = hscEntrust.cumQty;
                //委托状态

                OrdStatus state = (OrdStatus)hscEntrust.entrustStatus;
                // Uses the enum name, not the description the other mappers show.
                entrust.EntrustState = state.ToString();
                // Any parse error leaves a partly filled entrust rather than null.
                if (hscEntrust.createTime != null)
                {
                    //委托时间
                    entrust.EntrustTime = System.DateTime.Parse(hscEntrust.createTime).ToString("HH:mm:ss");
                }
            }
            catch (System.Exception)
            {

            }
        }


        #endregion

    }
}
