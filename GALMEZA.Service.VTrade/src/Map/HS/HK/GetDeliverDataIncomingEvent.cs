/*
 * Holds a deliver list for an incoming message; the constructor reads nothing from the JObject, so
 * deliverList stays null unless a caller sets it.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using GALMEZA.Service.Model;

namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    public class GetDeliverDataIncomingEvent
    {
        #region member
        /// <summary>
        ///     成交列表
        /// </summary>
        public List<Deliver> deliverList { get; set; }
        #endregion

        #region public method
        public GetDeliverDataIncomingEvent(JObject js)
        {

        }

        #endregion
    }

}
