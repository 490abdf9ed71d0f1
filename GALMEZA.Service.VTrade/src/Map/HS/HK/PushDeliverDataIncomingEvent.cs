/*
 * Parses a pushed JSON message whose Payload field holds the page data. It reads the total count
 * and, when that is non-zero, the page number, next page and a list of entrust records.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;
using System.Collections.Generic;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    public class PushDeliverDataIncomingEvent
    {
        public DeliverPush deliverPush { get; set; }
        public int totalCount { get; set; }
        public int nextPage { get; set; }
        public int pageNo { get; set; }

        public PushDeliverDataIncomingEvent(JObject js)
        {
            // deliverPush is created before any parsing, so it is never null, even when parsing
            // fails.
            deliverPush = new DeliverPush();
            try
            {
                JObject Optional_data = JObject.Parse(js["Payload"].ToString());

                totalCount = int.Parse(Optional_data["totalCount"].ToString());
                // 总数量为0
                if (totalCount == 0)
                {
                    // A zero totalCount returns here, so pageNo and nextPage stay at 0.
                    return;
                }
                else
                {
                    pageNo = int.Parse(Optional_data["pageNo"].ToString());
                    nextPage = int.Parse(Optional_data["nextPage"].ToString());
                    List<HscEntrust> list = Optional_data["dataList"].ToObject<List<HscEntrust>>();


                }

            }
            catch (Exception)
            {
                // Any error, such as a missing Payload or a non-numeric count, is swallowed;
                // fields assigned before the failure keep their values.
                return;
            }

        }
    }
}
