/*
 * Keeps inline edit boxes for pending orders, keyed by entrust id, that sit on a shared parent
 * control. It is the base for changing an order's price or quantity. Given the current list of
 * cancellable orders, its methods hide boxes whose order has gone. They also reset a box's text to
 * the order's current price or volume. Orders in CALL_REJECT are skipped, so their box text is
 * left alone. The parent control must be assigned before any method that removes boxes from it.
 * Exceptions are logged rather than rethrown.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Map;
using GALMEZA.Service.VTrade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VTradePro.UI.Component;
using Newtonsoft.Json;
using GALMEZA.Service.Market;
using GALMEZA.StockLibrary;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.Market.StockMarket;

namespace VTradePro.App_Code.UI.Component.OrderTextBox
{
    public class ChangeOrderTextBoxBase
    {
        /// <summary>
        /// Parent of the edit boxes; the constructor does not set it, so a caller must assign it
        /// before boxes are removed.
        /// </summary>
        public Control control;

        /// <summary>
        /// Key is the order's EntrustId; the hide and update methods look boxes up by that id.
        /// </summary>
        public Dictionary<string, CmptAddTextbox> cmptAddTextboxDic { get; set; }

        public ChangeOrderTextBoxBase()
        {
            cmptAddTextboxDic = new Dictionary<string, CmptAddTextbox>();

        }

        /// <summary>
        /// Detaches every box from the parent and empties the dictionary, so later lookups find
        /// nothing. A box is detached before it is hidden: hiding a child repaints the parent at once
        /// (Mono), and that repaint, still drawing the old rows, would show and re-attach the boxes.
        /// </summary>
        public void ClearControl()
        {
            try
            {
                foreach (CmptAddTextbox txt in cmptAddTextboxDic.Values)
                {
                    this.control.Controls.Remove(txt);
                    txt.Visible = false;
                }
                cmptAddTextboxDic.Clear();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failure partway through can leave some boxes
                // attached and the dictionary uncleared.
                Logger.Singleton.Error($"通过挂单移除控件异常:{ex}");
            }
        }

        /// <summary>
        /// A null or empty list hides and detaches every box but keeps the dictionary entries.
        /// Otherwise, boxes whose id is not in the list are hidden but stay attached and stay in
        /// the dictionary.
        /// </summary>
        public void HideTxtByCanCancelEntrust1(List<Entrust> stockCancels)
        {
            try
            {
                if (stockCancels == null || stockCancels.Count == 0)
                {
                    foreach (CmptAddTextbox txt in cmptAddTextboxDic.Values)
                    {
                        txt.Visible = false;
                        this.control.Controls.Remove(txt);
                    }
                    return;
                }
                // These are the ids of orders that are still cancellable; any box not among them
                // is treated as stale.
                List<string> ids = stockCancels.Select(a => a.EntrustId).ToList();

                Dictionary<string, CmptAddTextbox> Hkdic = new Dictionary<string, CmptAddTextbox>();
                foreach (KeyValuePair<string, CmptAddTextbox> kv in cmptAddTextboxDic)
                {
                    if (!ids.Contains(kv.Key))
                    {
                        Hkdic.Add(kv.Key, kv.Value);
                    }
                }
                foreach (KeyValuePair<string, CmptAddTextbox> kv in Hkdic)
                {
                    kv.Value.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"通过挂单隐藏控件异常:{ex}");
            }
        }

        public void UpdateTextboxPriceByCanCancelEntrust(List<Entrust> stockCancels)
        {
            try
            {
                if (stockCancels == null || stockCancels.Count == 0)
                {
                    return;
                }
                foreach (Entrust selectEntrust in stockCancels)
                {
                    // Orders without a box are ignored. Rejected orders keep whatever text the
                    // user typed.
                    if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out CmptAddTextbox cmptAddTextbox))
                    {
                        if (selectEntrust.ordStatus == OrdStatus.CALL_REJECT)
                        {
                            continue;
                        }
                        // Writes the raw decimal string, discarding any unsaved edit in the box.
                        cmptAddTextbox.Text = selectEntrust.EntrustPrice.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"通过挂单隐藏控件异常:{ex}");
            }
        }

        public void UpdateTextboxVolByCanCancelEntrust(List<Entrust> stockCancels)
        {
            try
            {
                if (stockCancels == null || stockCancels.Count == 0)
                {
                    return;
                }
                foreach (Entrust selectEntrust in stockCancels)
                {
                    if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out CmptAddTextbox cmptAddTextbox))
                    {
                        if (selectEntrust.ordStatus == OrdStatus.CALL_REJECT)
                        {
                            continue;
                        }
                        // Uses the same unit formatting as CancelQtyWaitCommit and
                        // UpdateTextBuyVolme, so quantity boxes read consistently.
                        cmptAddTextbox.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"通过挂单隐藏控件异常:{ex}");
            }
        }

        protected void ChangeOrderResoult(object arg1, object arg2)
        {
            // Only an explicit false result triggers a reload of the cancel list; true, null or a
            // non-bool value does nothing.
            if (arg2 is bool && !(bool)arg2)
            {
                CurrentInfo.Instance.RefreshCancelList();
            }
        }

        /// <summary>
        /// Single-order form of the price reset: it restores the box to the order's price unless
        /// the order is rejected or has no box.
        /// </summary>
        protected void CancelPriceWaitCommit(Entrust selectEntrust)
        {
            if (selectEntrust.ordStatus == OrdStatus.CALL_REJECT)
            {
                return;
            }
            if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out CmptAddTextbox cmptAddTextbox))
            {
                cmptAddTextbox.Text = selectEntrust.EntrustPrice.ToString();
            }
        }
        /// <summary>
        /// Single-order form of the volume reset, with the same rejection and missing-box rules as
        /// the price version.
        /// </summary>
        protected void CancelQtyWaitCommit(Entrust selectEntrust)
        {
            if (selectEntrust.ordStatus == OrdStatus.CALL_REJECT)
            {
                return;
            }
            if (cmptAddTextboxDic.TryGetValue(selectEntrust.EntrustId, out CmptAddTextbox cmptAddTextbox))
            {
                cmptAddTextbox.Text = UnitConvert.ConvertIntToUnitStr(selectEntrust.EntrustVolume);
            }
        }
    }
}
