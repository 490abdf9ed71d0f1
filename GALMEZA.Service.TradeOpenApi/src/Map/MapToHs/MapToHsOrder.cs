/*
 * Turns parsed API JSON into backend order, cancel and L2-popup models and keeps the results in
 * public properties for the caller to read. Each Map method returns true on success. On failure it
 * returns false and, for the order and cancel paths, stores an error object with status -1 in
 * errorObject. Order mapping checks that all five fields are present before parsing any of them.
 * L2 mapping treats every field except StockCode as optional.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;

namespace GALMEZA.Service.TradeOpenApi.Map.MapToHs
{
    /// <summary>
    /// 映射为HS的下单请求
    /// </summary>
    public class MapToHsOrder
    {

        /// <summary>
        /// Set only on failure and never cleared, so it must be read right after a false result
        /// from the same call.
        /// </summary>
        public object errorObject { get; set; }

        public PlaceOrder placeOrder { get; set; }

        public string cancelEntrustNo { get; set; }

        /// <summary>
        /// 将JS映射为HS下单请求的消息
        /// </summary>
        public bool  MapJsToHsOrder(string reqID, int requestType ,JObject js)
        {
            // A new PlaceOrder is made on every call. A failed call leaves it partly filled, so
            // callers read it only after true.
            placeOrder = new PlaceOrder();

            // All presence checks run before any parsing, so a missing Qty is reported even when
            // Price is also malformed.
            if (!js.ContainsKey("StockCode"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单未包含股票代码");
                return false;
            }
            if (!js.ContainsKey("Price"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单未包含价格");
                return false;
            }

            if (!js.ContainsKey("Qty"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单未包含数量");
                return false;
            }

            if (!js.ContainsKey("Side"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单未包含方向");
                return false;
            }

            if (!js.ContainsKey("OrderType"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单未包含订单类型");
                return false;
            }

            
            // The stock code is copied as text without any format check.
            placeOrder.securityId = js["StockCode"].ToString();

            decimal tmpDecimal;

            //价格
            if (decimal.TryParse(js["Price"].ToString(), out tmpDecimal))
            {
                placeOrder.price = tmpDecimal;
            }
            else
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单价格格式不正确");
                return false;
            }

            int tmpInt;

            //数量
            if (int.TryParse(js["Qty"].ToString(), out tmpInt))
            {
                placeOrder.qty = tmpInt;
            }
            else
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单数量格式不正确");
                return false;
            }

            //方向
            if (int.TryParse(js["Side"].ToString(), out tmpInt))
            {
                placeOrder.side = tmpInt;
            }
            else
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "下单方向格式不正确");
                return false;
            }

            //订单类型
            if (int.TryParse(js["OrderType"].ToString(), out tmpInt))
            {
                placeOrder.orderType = tmpInt;
            }
            else
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "订单类型格式不正确");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 将JS映射为HS撤单请求的消息
        /// </summary>
        public bool MapJsToHsUnOrder(string reqID, int requestType, JObject js)
        {
            // Only presence is checked. The entrust number is passed on as text unchanged.
            if (!js.ContainsKey("EntrustNo"))
            {
                errorObject = GetErrorOrderMsg(reqID, requestType, "撤单未包含订单号");
                return false;
            }

            cancelEntrustNo = js["EntrustNo"].ToString();
            return true;
        }


        /// <summary>
        /// 将JS映射为弹窗L2请求的消息
        /// </summary>
        public bool MapJsApiShowL2(string reqID, int requestType, JObject js, out ApiShowL2 apiShowL2)
        {
            // A new ApiShowL2 is returned even when mapping fails. Optional fields that are absent
            // keep their default values.
            apiShowL2 = new ApiShowL2();

            try
            {
                if (!js.ContainsKey("StockCode"))
                {
                    errorObject = GetErrorOrderMsg(reqID, requestType, "撤单未包股票代码");
                    return false;
                }
                else
                {
                    apiShowL2.symbol = js["StockCode"].ToString();
                }

                if (js.ContainsKey("ShowPrieAndQty"))
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case. JSON true
                    // arrives as "True". Any other text throws into the catch below.
                    apiShowL2.showSelectPrieAndQty = Boolean.Parse(js["ShowPrieAndQty"].ToString());
                }

                if (js.ContainsKey("Price"))
                {
                    // Unlike placing an order, Price here uses decimal.Parse, so malformed input
                    // throws instead of giving a format message.
                    apiShowL2.price = decimal.Parse(js["Price"].ToString());
                }

                if (js.ContainsKey("Qty"))
                {
                    apiShowL2.qty = js["Qty"].ToString();
                }

                if (js.ContainsKey("OpenAutoSell"))
                {
                    apiShowL2.openAutoSell = Boolean.Parse(js["OpenAutoSell"].ToString());
                }

                if (js.ContainsKey("AutoSellPrice"))
                {
                    apiShowL2.autoSellPrice = decimal.Parse(js["AutoSellPrice"].ToString());
                }

                return true;
            }
            catch (Exception)
            {
                // This path returns false without setting errorObject.
                return false;
            }
        }





        private object GetErrorOrderMsg(string reqID, int requestType ,string msg)
        {
            return new { reqID = reqID, requestType = requestType ,statues = -1, requestId = reqID, msg = msg };
        }
    }
}
