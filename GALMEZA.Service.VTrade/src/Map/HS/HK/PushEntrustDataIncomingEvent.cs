/*
 * Turns one pushed order-status JSON message into either an EntrustPush or a DeliverPush. The
 * constructor parses Payload into an HscOrder and converts its stock code to an HK symbol. It then
 * branches on the order status: fully finished or partly cancelled orders become a deliver record,
 * and any other status becomes an entrust record. On success, exactly one of the two push
 * properties is set and the other is null.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    public class PushEntrustDataIncomingEvent
    {
        public EntrustPush entrustPush { get; set; }
        public DeliverPush deliverPush { get; set; }
        public HscOrder hscEntrust { get; set; }

        public PushEntrustDataIncomingEvent(JObject js)
        {

            try
            {
                // ToString yields JSON text whether Payload is a nested object or a JSON-encoded
                // string, so both shapes parse.
                JObject Optional_data = JObject.Parse(js["Payload"].ToString());

                hscEntrust = Optional_data.ToObject<HscOrder>();



                // The status is kept both as the enum and as its int, so the comparisons below and
                // EntrustStateInt use the same number.
                OrdStatus entrustState = (OrdStatus)hscEntrust.entrustStatus;
                int entrustOut = (int)entrustState;

                string symbol = GALMEZA.Common.SymbolConvert.ConvertToHKSymbol(hscEntrust.stockCode.ToString());
                // 如果是成交
                if (entrustOut == (int)OrdStatus.ALL_FINISHED || entrustOut == (int)OrdStatus.PART_CANCELED)
                {
                    deliverPush = new DeliverPush();
                    entrustPush = null;
                    deliverPush.Symbol = symbol;
                    // Side is converted to EntrustSide by numeric value, so both enums must number
                    // their sides alike.
                    deliverPush.EntrustSide = (EntrustSide)((int)hscEntrust.side);
                    deliverPush.EntrustId = hscEntrust.entrustNo.ToString();
                    // Prices go through ToString and then decimal.Parse, which follows the current
                    // culture's decimal separator.
                    deliverPush.EntrustPrice = decimal.Parse(hscEntrust.entrustPrice.ToString());
                    deliverPush.EntrustAmount = hscEntrust.entrustQty;
                    // Only the time of day is kept as HH:mm:ss; the date part of createTime is
                    // dropped.
                    deliverPush.EntrustTime = DateTime.Parse(hscEntrust.createTime).ToString("HH:mm:ss");
                    deliverPush.DeliverPrice = decimal.Parse(hscEntrust.lastPrice.ToString());
                    deliverPush.DeliverAmount = hscEntrust.lastQty;
                    // Balance is the last fill quantity times the last price; for example, 200 at
                    // 3.50 gives 700.00.
                    deliverPush.DeliverBalance = deliverPush.DeliverAmount * deliverPush.DeliverPrice;
                    deliverPush.DeliverTime = DateTime.Parse(hscEntrust.transactTime).ToString("HH:mm:ss");
                    deliverPush.Side = (int)hscEntrust.side;
                    deliverPush.success = hscEntrust.success;
                    deliverPush.RejectCode = hscEntrust.rejectCode;
                    deliverPush.RejectReason = hscEntrust.rejectReason;
                }
                else
                {
                    entrustPush = new EntrustPush();
                    deliverPush = null;
                    entrustPush.Symbol = symbol;
                    entrustPush.EntrustSide = (EntrustSide)((int)hscEntrust.side);
                    entrustPush.EntrustId = hscEntrust.entrustNo.ToString();
                    entrustPush.EntrustPrice = decimal.Parse(hscEntrust.entrustPrice.ToString());
                    entrustPush.EntrustAmount = hscEntrust.entrustQty;
                    entrustPush.EntrustStateInt = entrustOut;
                    // Status holds the enum's description text, while ordStatus and
                    // EntrustStateInt keep the raw value.
                    entrustPush.Status = EnumDescription.GetDescription(entrustState);
                    entrustPush.ordStatus = entrustState;
                    entrustPush.EntrustTime = DateTime.Parse(hscEntrust.createTime).ToString("HH:mm:ss");
                    entrustPush.Side = (int)hscEntrust.side;
                    entrustPush.success = hscEntrust.success;
                    entrustPush.RejectCode = hscEntrust.rejectCode;
                    entrustPush.RejectReason = hscEntrust.rejectReason;

                }
            }
            catch (Exception)
            {
                // A failure before the branch leaves both push properties null; a failure inside a
                // branch leaves that branch's object partly filled.
                return;
            }

        }
    }
}
