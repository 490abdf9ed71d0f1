/*
 * Keeps the in-memory order (entrust) list, derives the cancellable list and the fill (Deliver)
 * list from it, and overlays auto-sell data from the shared AutoSellCacheService records.
 * UpdataEntrusts and UpdataEntrust merge each incoming order through UpdataEntrustData and then
 * call SelectStatus, which re-sorts the list and rebuilds canCancelEntrusts. Orders in the states
 * held in deliverStatus also create or update a Deliver keyed by entrust id. The lists are plain
 * List<T>, and no lock is taken around their updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;

namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data
{
    public class TradeCacheService : ITradeCacheService
    {
        /// <summary>
        /// Guards only the lazy creation in GetInstance.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// 成交中
        /// </summary>
        public List<Entrust> entrusts { get; set; }
        /// <summary>
        /// 等待成交
        /// </summary>
        public List<Entrust> canCancelEntrusts { get; set; }
        /// <summary>
        /// 已成交
        /// </summary>
        public List<Deliver> delivers { get; set; }
        public Entrust l2SelectEntrust { get; set; }
        public Entrust tradeInfoSelectEntrust { get; set; }

        #region 单例
        // 单例模式实现
        private static TradeCacheService _instance;
        public static TradeCacheService Instance
        {
            get { return GetInstance(); }
        }
        private static TradeCacheService GetInstance()
        {
            // This is a double check. The outer test skips locking once the instance exists, and
            // the inner one stops two threads that both saw null from building two instances.
            if(_instance == null)
            {
                lock (_lock)
                {
                    if(_instance == null)
                    { 
                        _instance = new TradeCacheService();
                    }
                }
            }

            return _instance;
        }
        #endregion



      
        /// <summary>
        /// Entrust states that create or update a Deliver row; the same four values appear in
        /// SelectStatus.
        /// </summary>
        private int[] deliverStatus = new int[4];

        private IAutoSellCacheService autoSellCacheService;
        public TradeCacheService()
        {
            entrusts = new List<Entrust>();
            canCancelEntrusts = new List<Entrust>();
            delivers = new List<Deliver>();
            deliverStatus[0] = 4;
            deliverStatus[1] = 5;
            deliverStatus[2] = 8;
            deliverStatus[3] = 9;
            // Captures the auto-sell cache instance current at construction; replacing
            // AutoSellCacheService.Instance later does not reach this object.
            autoSellCacheService = AutoSellCacheService.Instance;
        }
        /// <summary>
        /// 更新委托订单
        /// </summary>
        /// <param name="inComeData"></param>
        public async Task UpdataEntrusts(List<Entrust> inComeData)
        {
            // Orders are merged one at a time, and the derived lists are rebuilt once after the
            // whole batch.
            foreach (Entrust entrust in inComeData)
            {
                await UpdataEntrustData(entrust);
            }

            SelectStatus();
        }

        private void SelectStatus()
        {
            // Sorted by EntrustState, then by EntrustId descending. Both lists are reassigned to
            // new List instances, so a caller holding an earlier reference keeps the old contents.
            entrusts = entrusts.OrderBy(a => a.EntrustState).ThenByDescending(a => a.EntrustId)?.ToList();
            // Cancellable orders are those whose state is below 5 or equal to 6, 8 or 14.
            canCancelEntrusts = entrusts?.Where(a => a.EntrustStateInt < 5 || a.EntrustStateInt == 8 || a.EntrustStateInt == 6 || a.EntrustStateInt == 14)?.ToList();
            List<Entrust> delvierLists = entrusts?.Where(a => a.EntrustStateInt == 4 || a.EntrustStateInt == 5 || a.EntrustStateInt == 8 || a.EntrustStateInt == 9)?.ToList(); //成交
        }

        public async Task UpdataEntrust(Entrust entrust)
        {
            await UpdataEntrustData(entrust);
            SelectStatus();
        }
        private async Task UpdataEntrustData(Entrust entrust)
        {
            // Orders are matched on EntrustIdInt; a new id is appended and an existing one is
            // updated in place.
            Entrust haveEntrust = entrusts.Where(a => a.EntrustIdInt == entrust.EntrustIdInt).FirstOrDefault();

            // The Deliver update uses the incoming order and runs before the merge, whether or not
            // the order is already known.
            if (deliverStatus.Contains(entrust.EntrustStateInt))
            {
                UpdataDeliverData(entrust);
            }

            if (haveEntrust == null)
            {
                // The overlay runs before Add, so a new order already carries its auto-sell fields
                // when it appears in the list.
                UpdateEntrustByAutoSell(entrust);
                entrusts.Add(entrust);
            }
            else
            {
                // Copying fields keeps the stored object, so any existing reference to it sees the
                // new values. Fields not copied here, such as Side or Symbol, keep their first
                // values.
                haveEntrust.DeliverBalance = entrust.DeliverBalance;
                haveEntrust.DeliverPrice = entrust.DeliverPrice;
                haveEntrust.EntrustPrice = entrust.EntrustPrice;
                haveEntrust.EntrustVolume = entrust.EntrustVolume;
                haveEntrust.DeliverTime = entrust.DeliverTime;
                haveEntrust.DeliverVolume = entrust.DeliverVolume;
                haveEntrust.EntrustState = entrust.EntrustState;
                haveEntrust.ordStatus = entrust.ordStatus;
                haveEntrust.EntrustStateInt = entrust.EntrustStateInt;
                haveEntrust.EntrustVolume = entrust.EntrustVolume;
                haveEntrust.orderType = entrust.orderType;
                haveEntrust.EntrustTime = entrust.EntrustTime;
                haveEntrust.EntrustTimeStr = entrust.EntrustTimeStr;
                UpdateEntrustByAutoSell(haveEntrust);
            }
        }

        private void UpdateEntrustByAutoSell(Entrust haveEntrust)
        {
     
            // Side 2 shows "--" and skips the auto-sell lookup.
            if (haveEntrust.Side == 2)
            {
                haveEntrust.AutoSellShowStr = "--";
                return;
            }

            // Matches the auto-sell record whose fromSourceId equals the EntrustId string. With no
            // match, the order keeps any auto-sell values set earlier.
            AutoSellRecord autoSellRecord = autoSellCacheService.autoSellRecords?.Where(a => a.fromSourceId.Equals(haveEntrust.EntrustId))?.FirstOrDefault();
            if (autoSellRecord != null)
            {
                haveEntrust.AutoSellPrice = autoSellRecord.entrustPrice;
                haveEntrust.AutoSellStatus = (AutoSellStatus)autoSellRecord.status;
                TriggerStatus triggerStatus = (TriggerStatus)autoSellRecord.triggerStatus;
                haveEntrust.TriggerStatus = triggerStatus;
                UpdateEntrustAutoSellShowStr(haveEntrust, triggerStatus);
            }
        }

        private void UpdateEntrustAutoSellShowStr(Entrust entrust, TriggerStatus triggerStatus)
        { 
        }
    
        
        private void UpdataDeliverData(Entrust entrust)
        {
            // There is one Deliver per EntrustId, created on first sight and refreshed afterwards.
            Deliver findDeliver = delivers.Where(a => a.EntrustId == entrust.EntrustId).FirstOrDefault();
            if (findDeliver == null)
            {
                Deliver deliver = new Deliver();
                deliver.Symbol = entrust.Symbol;
                deliver.Name = entrust.Name;
                deliver.BuyOrSell = entrust.BuyOrSell;
                deliver.SideDesc = entrust.SideDesc;
                // decimal.Parse throws on an empty or non-numeric DeliverPrice string, which
                // aborts this order's merge and the rest of the batch.
                deliver.DeliverPrice = decimal.Parse(entrust.DeliverPrice);
                deliver.DeliverVolume = entrust.DeliverVolume;
                deliver.DeliverTime = entrust.DeliverTime;
                deliver.DeliverBalance = entrust.DeliverBalance;
                deliver.State = entrust.EntrustState;
                deliver.QueryParamStr = "";
                deliver.EntrustId = entrust.EntrustId;
                deliver.EntrustAmount = entrust.EntrustVolume;
                // The balance copied above is replaced by price times volume. Example: 12.5 times
                // 200 gives 2500.
                deliver.DeliverBalance = deliver.DeliverPrice * deliver.DeliverVolume;
                deliver.Fee = entrust.DeliverFee;
                delivers.Add(deliver);
            }
            else
            {
                findDeliver.DeliverPrice = decimal.Parse(entrust.DeliverPrice);
                findDeliver.DeliverVolume = entrust.DeliverVolume;
                findDeliver.DeliverTime = entrust.DeliverTime;
                findDeliver.DeliverBalance = entrust.DeliverBalance;
                findDeliver.State = entrust.EntrustState;
                findDeliver.DeliverBalance = findDeliver.DeliverPrice * findDeliver.DeliverVolume;
                findDeliver.Fee = entrust.DeliverFee;
            }
        }


        private string GetStockCode(string stockCode)
        {
            // Appends .HK when it is absent, then left-pads with zeros to 8 characters. Example:
            // 700 becomes 700.HK, then 00700.HK; a code of 8 or more characters is left unpadded.
            if (!stockCode.Contains(".HK"))
            {
                stockCode = stockCode + ".HK";
            }
            while (stockCode.Length < 8)
            {
                stockCode = "0" + stockCode;
            }
            return stockCode;
        }
    }
}
