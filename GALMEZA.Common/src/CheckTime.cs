/*
 * Limits bidding orders to fixed local-clock windows. All other order types always pass.
 */
using GALMEZA.Service.Model;
using System;

namespace GALMEZA.Common

{
    public class CheckTime
    {
        /// <summary>
        /// 检查交易时间
        /// </summary>
        /// <param name="orderType"></param>
        public static bool CheckTradeTimeByOrderType(OrderType orderType)
        {
            if (orderType == OrderType.Bidding || orderType == OrderType.BiddingAndLimited)
            {
                // Only Bidding and BiddingAndLimited orders reach these checks. They return true
                // only from 9:00 to 9:29, 12:00 to 12:09 and 16:00 to 16:09 local time, and false
                // at any other time.
                if (DateTime.Now.Hour == 9 && DateTime.Now.Minute < 30)
                {
                }
                else if (DateTime.Now.Hour == 16 && DateTime.Now.Minute < 10)
                {

                }
                else if (DateTime.Now.Hour == 12 && DateTime.Now.Minute < 10)
                {
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
