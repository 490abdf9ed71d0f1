/*
 * Draws buy/sell and cancel markers from fill and cancel records on the main candlestick chart.
 * CurrentInfo events pass the record lists in as the sender. The handlers turn each record into a
 * SignalKlSB stored under its symbol and record key, skip repeats, and raise CharFormSymbolChanged
 * with the symbols that gained markers. On paint, DrawInner gathers the current symbol's markers
 * from all three maps in time order, matches them to the visible bars with SignalKlSB.Pair,
 * computes pixel positions and draws each one. The three sealed subclasses differ only in which
 * feeds they subscribe in InitStaticInstance and drop in GcCollect.
 */
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// The self-referencing type parameter gives each subclass its own SignalShower singleton, so
    /// each subclass keeps separate maps and subscriptions.
    /// </summary>
    abstract class CandleSticksShowSignal<TInstance> : SignalShower<ModChartMajor, TInstance>, IDrawSignal<ModChartMajor>
        where TInstance : CandleSticksShowSignal<TInstance>
    {
        /// <summary>
        /// Each map goes from symbol to record key to marker. DicDeliver is emptied on every
        /// real-time push, DicDeliverHistory only grows, and DicCancel is replaced on each
        /// non-empty cancel push. The history map matches symbols case-sensitively, while the other
        /// two ignore case.
        /// </summary>
        readonly Dictionary<string, Dictionary<int, SignalKlSB>>
            DicDeliver = new Dictionary<string, Dictionary<int, SignalKlSB>>( StringComparer.OrdinalIgnoreCase ),
            DicDeliverHistory = new Dictionary<string, Dictionary<int, SignalKlSB>>(),
            DicCancel = new Dictionary<string, Dictionary<int, SignalKlSB>>( StringComparer.OrdinalIgnoreCase );

        public event Action<List<string>> CharFormSymbolChanged;
        protected void OnCharFormSymbolChanged( List<string> list )
        {
            // Fires only when at least one marker was added; a symbol appears once per added
            // record, so it may repeat.
            if (this.CharFormSymbolChanged != null)
                if (list.Count>0)
                this.CharFormSymbolChanged.Invoke(list);
        }

        /// <summary>
        /// Returns the symbol's markers from all three maps sorted by DateTime, which is the order
        /// Pair needs to walk markers and bars forward together; returns false with list null when
        /// no map holds any.
        /// </summary>
        private bool TryGetValue( string symbol, out List<SignalKlSB> list )
        {
            list = null;
            bool ret = false;
            if (this.DicDeliver.TryGetValue(symbol, out var sbs)&& sbs.Count>0)
            {
                ret = true;
                if (list == null)
                    list = new List<SignalKlSB>();
                list.AddRange(sbs.Values);
            }
            if (this.DicDeliverHistory.TryGetValue(symbol, out sbs) && sbs.Count > 0)
            {
                ret = true;
                if (list == null)
                    list = new List<SignalKlSB>();
                list.AddRange(sbs.Values);
            }
            if (this.DicCancel.TryGetValue(symbol, out sbs) && sbs.Count > 0)
            {
                ret = true;
                if (list == null)
                    list = new List<SignalKlSB>();
                list.AddRange(sbs.Values);
            }
            if (list != null && list.Count > 0)
                list = list.OrderBy(s=>s.DateTime).ToList();
            return ret;
        }

        #region 多股票 绘制买卖点
        protected override void DrawInner(ModChartMajor modChartMajor, Graphics gp)
        {
            if (modChartMajor == null || string.IsNullOrEmpty(modChartMajor.currentSymbol))
                return;
            if (!this.TryGetValue(modChartMajor.currentSymbol, out var signalKlSBs) || signalKlSBs.Count <= 0)
                return;
            List<SignalKlSB> klSBs = null;
            // Only candlestick tabs get markers, and tabs whose Process is ordered after MonthK
            // are skipped; any other tab type leaves klSBs null and draws nothing.
            if (modChartMajor.CurrentTab.Type == Tab.ChartDataType.Kline)
            {
                if (modChartMajor.CurrentTab.Process > Tab.DataProcess.MonthK)
                    return;
                if (modChartMajor.KPts == null || modChartMajor.KPts.Data == null || modChartMajor.KPts.Data.Count == 0)
                    return;
                // Pair writes each matched marker's bar into its Index, changing the objects held
                // in the maps.
                klSBs = SignalKlSB.Pair(modChartMajor.KPts.Data, signalKlSBs, modChartMajor.LeftIndex, modChartMajor.RightIndex);
            }

            if (klSBs == null || klSBs.Count == 0)
                return;

            float klWidth = 0, Ypos = modChartMajor.ClientRectangle.Bottom, min = modChartMajor.MinVal;
            float yrange = modChartMajor.MaxVal - min, ypixl = modChartMajor.ClientRectangle.Height / yrange;
            float Xpos = modChartMajor.ClientRectangle.Left;

            if (modChartMajor.CurrentTab.Type == Tab.ChartDataType.Kline)
            {
                var right2 = modChartMajor.RightIndex;
                var left = modChartMajor.LeftIndex;
                var showCount = right2 - left + 1;
                var defWidth = modChartMajor.ClientRectangle.Width - modChartMajor.RightPadding;
                float spacing = modChartMajor.CandleSpacing * 0.2f;
                // The width left of RightPadding is split into showCount slots of candle plus
                // spacing, where spacing is a fifth of CandleSpacing. E.g. 900 pixels,
                // CandleSpacing 5 and 90 bars give spacing 1, candlWidth (900 − 90) / 90 = 9 and
                // klWidth 10.
                float candlWidth = (defWidth - spacing * showCount) / showCount;
                klWidth = candlWidth + spacing;
                foreach (var sb in klSBs)
                {
                    // Candle centre: with Index − left = 3 in that example, Xpos is Left + 30 + 1
                    // + 4.5 = Left + 35.5.
                    sb.Xpos = Xpos + (sb.Index - left) * (candlWidth + spacing) + spacing + candlWidth / 2;
                    var kl = modChartMajor.KPts.Data[sb.Index];
                    // Buys anchor at the bar's low and sells at its high, then move YPosOffset
                    // pixels further out, down for buys and up for sells, since screen y grows
                    // downward.
                    float v = sb.SB > 0 ? kl.Low : kl.High;
                    sb.Ypos = Ypos - (v - min) * ypixl;
                    sb.Ypos += sb.SB < 0 ? -SignalKlSB.YPosOffset : SignalKlSB.YPosOffset;
                }
            }

            // These are set back to Default afterwards, not to whatever the Graphics held before.
            gp.SmoothingMode = SmoothingMode.AntiAlias;
            gp.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gp.CompositingQuality = CompositingQuality.HighQuality;

            foreach (var sb in klSBs)

                sb.Draw(gp, klWidth, modChartMajor);

            gp.SmoothingMode = SmoothingMode.Default;
            gp.InterpolationMode = InterpolationMode.Default;
            gp.CompositingQuality = CompositingQuality.Default;
        }
        #endregion

        protected void DeliverDataChange( object sender, EventArgs e )
        {
            // The map is cleared before the sender is checked, so an empty or non-List<Deliver>
            // push leaves no real-time markers.
            this.DicDeliver.Clear();
            this.DeliverDataChange(sender, this.DicDeliver);
        }

        protected void DeliverHistoryChanged( object sender, EventArgs e )
        {
            // No clearing happens here: each history push merges into what is already there, and
            // the key check below skips records seen before.
            this.DeliverDataChange(sender, this.DicDeliverHistory);
        }

        void DeliverDataChange( object sender, Dictionary<string, Dictionary<int, SignalKlSB>> dic )
        {
            // The records come in as the event sender. Records whose key (symbol, side and time
            // from DeliverToHashCode) is already in the symbol's map are skipped.
            if (!(sender is List<Deliver> arr) || arr.Count == 0)
                return;
            List<string> syms = new List<string>();
            foreach (var dl in arr)
            {
                if (!dic.TryGetValue(dl.Symbol, out var sigdic))
                    dic.Add(dl.Symbol, sigdic = new Dictionary<int, SignalKlSB>());
                int hashcode = SignalKlSB.DeliverToHashCode(dl);
                if (!sigdic.ContainsKey(hashcode))
                {
                    sigdic.Add(hashcode, SignalKlSB.From(dl));
                    syms.Add(dl.Symbol);
                }
            }
            this.OnCharFormSymbolChanged(syms);
        }

        protected void EntrustDataChange( object sender, EventArgs e )
        {
            if (!(sender is List<Entrust> arr) || arr.Count == 0)
                return;
            // The map is cleared only after a non-empty List<Entrust> arrives, so an empty push
            // keeps the previous cancel markers, unlike the real-time fill handler.
            this.DicCancel.Clear();
            List<string> syms = new List<string>();
            foreach (var et in arr)
            {
                if (!this.DicCancel.TryGetValue(et.Symbol, out var sigdic))
                    this.DicCancel.Add(et.Symbol, sigdic = new Dictionary<int, SignalKlSB>());
                int hashcode = SignalKlSB.EntrustToHashCode(et);
                if (!sigdic.ContainsKey(hashcode))
                {
                    sigdic.Add(hashcode, SignalKlSB.From(et));
                    syms.Add(et.Symbol);
                }
            }
            this.OnCharFormSymbolChanged(syms);
        }
    }

    /// <summary>
    /// 成交买卖点显示
    /// </summary>
    sealed class CandleSticksShowDeliverSignal : CandleSticksShowSignal<CandleSticksShowDeliverSignal>
    {
        private CandleSticksShowDeliverSignal()
        {
        }

        public override void GcCollect()
        {
            // Detaching before base.GcCollect drops the singleton stops this instance from still
            // receiving pushes.
            CurrentInfo.Instance.RealDeliverDataChange -= this.DeliverDataChange;
            CurrentInfo.Instance.HistoryDeliverDataChange -= this.DeliverHistoryChanged;
            base.GcCollect();
        }

        protected override void InitStaticInstance()
        {
            EnableShowSignal = true;
            // The handlers are attached before the refreshes are requested, so refreshed data
            // finds them subscribed.
            CurrentInfo.Instance.RealDeliverDataChange += this.DeliverDataChange;
            CurrentInfo.Instance.HistoryDeliverDataChange += this.DeliverHistoryChanged;
            CurrentInfo.Instance.RefreshHistoryDeliver();
            CurrentInfo.Instance.RefreshRealDeliver();
        }
    }

    /// <summary>
    /// 撤单点显示
    /// </summary>
    sealed class CandleSticksShowCancelSignal : CandleSticksShowSignal<CandleSticksShowCancelSignal>
    {
        private CandleSticksShowCancelSignal()
        {
        }

        protected override void InitStaticInstance()
        {
            // Only DicCancel is ever filled in this variant; the two fill maps stay empty.
            EnableShowSignal = true;
            CurrentInfo.Instance.CancelListDataChange += this.EntrustDataChange;
            CurrentInfo.Instance.RefreshCancelList();
        }

        public override void GcCollect()
        {
            CurrentInfo.Instance.CancelListDataChange -= this.EntrustDataChange;
            base.GcCollect();
        }
    }


    /// <summary>
    /// 撤单点及成交买卖点显示
    /// </summary>
    sealed class CandleSticksShowCancelDeliverSignal : CandleSticksShowSignal<CandleSticksShowCancelDeliverSignal>
    {
        private CandleSticksShowCancelDeliverSignal()
        {
        }

        public override void GcCollect()
        {
            CurrentInfo.Instance.CancelListDataChange -= this.EntrustDataChange;
            CurrentInfo.Instance.RealDeliverDataChange -= this.DeliverDataChange;
            // History pushes feed DeliverHistoryChanged here, so they are kept apart from the
            // real-time set.
            CurrentInfo.Instance.HistoryDeliverDataChange -= this.DeliverHistoryChanged;
            base.GcCollect();
        }

        protected override void InitStaticInstance()
        {
            EnableShowSignal = true;
            CurrentInfo.Instance.CancelListDataChange += this.EntrustDataChange;
            CurrentInfo.Instance.RealDeliverDataChange += this.DeliverDataChange;
            CurrentInfo.Instance.HistoryDeliverDataChange += this.DeliverHistoryChanged;
            CurrentInfo.Instance.RefreshHistoryDeliver();
            CurrentInfo.Instance.RefreshRealDeliver();
            CurrentInfo.Instance.RefreshCancelList();
        }
    }
}
