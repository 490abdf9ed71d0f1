/*
 * Declares the contract for price alerts: a shared alert list, operations that add, update, delete
 * and persist alerts, and events raised when the list is loaded and when an alert's price is
 * reached.
 */
using GALMEZA.Service.Market;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;

namespace GALMEZA.Service.DataExport
{
    public interface IPriceWarnMonitorService
    {
        List<PriceReachWarn> priceReachWarns { get; set; }

        /// <summary>
        /// 添加价格关注
        /// </summary>
        /// <param name="priceReachWarn"></param>
        void AddPriceReachWarns(PriceReachWarn priceReachWarn);

        /// <summary>
        /// 删除价格关注
        /// </summary>
        /// <param name="priceReachWarn"></param>
        void DeletePriceReachWarns(PriceReachWarn priceReachWarn);

        /// <summary>
        /// 修改价格关注
        /// </summary>
        /// <param name="priceReachWarn"></param>
        void UpdatePriceReachWarns(PriceReachWarn priceReachWarn);

        /// <summary>
        /// 保存价格关注
        /// </summary>
        void SavePriceReachWarns();

        event EventHandler initEvent;

        event EventHandler priceWarnReachEvent;

        /// <summary>
        /// Persists the list on shutdown; the implementation drops alerts that are no longer open
        /// before writing.
        /// </summary>
        void SavePriceReachWarnsByClosePro();
    }
}
