/*
 * Models one trade marker: side, time, price, cancel flag, and the bar index and screen position
 * set while painting. From builds markers from fill and cancel records, Pair matches time-sorted
 * markers to the visible bars, and Draw paints a triangle inside the chart area. The hash helpers
 * supply the keys used to skip repeated records.
 */
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UI.Style.Common;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 买卖点
    /// </summary>
    class SignalKlSB
    {
        /// <summary>
        /// Holds √3/2, an equilateral triangle's height per unit of side: a 10-pixel side gives a
        /// marker about 8.66 pixels tall.
        /// </summary>
        readonly static float Sqrt3 = (float)Math.Sqrt(3) / 2;
        public readonly static float KlMINWIDTH = 4f;
        public readonly static float YPosOffset = 6; //买卖点位置相差值

        /// <summary>
        /// Positive for buy and negative for sell; From sets only 1 or −1.
        /// </summary>
        public int SB;
        public DateTime DateTime;

        public RectangleF Rect;
        /// <summary>
        /// These fields are layout state, overwritten on every paint by Pair, DrawInner and the
        /// draw methods.
        /// </summary>
        public int Index;
        public float Xpos;
        public float Ypos;

        public bool IsCanceled = false;

        public float Price;

        /// <summary>
        /// 绘制买卖点
        /// </summary>
        public void DrawSB( Graphics gp, float klWidth ,CandleSticksChart chart)
        {
            if (klWidth < KlMINWIDTH) klWidth = KlMINWIDTH;
            Rect = new RectangleF(Xpos - klWidth / 2, SB > 0 ? Ypos : Ypos - klWidth, klWidth, klWidth);
            var rect = chart.cmptChartMajor.ClientRectangle;
            if (Rect.Y < rect.Y || Rect.Bottom > rect.Bottom)
                return;
            
            string SB_Symbol = SB > 0 ? "B" : "S";
            // Canceled markers are gray whatever their side; Draw ignores IsCanceled and colours
            // only by side.
            Brush color = IsCanceled ? Brushes.Gray : SB > 0 ? Brushes.Red : Brushes.Green;

            const string FontName = "微软雅黑";
            using (var font = new Font(FontName, klWidth, FontStyle.Regular, GraphicsUnit.Pixel))
                gp.DrawString(SB_Symbol, font, color, Xpos, Ypos, StringFormats.MiddleCenter);
        }
        
        /// <summary>
        /// 绘制买卖点
        /// </summary>
        public void Draw( Graphics gp, float klWidth, ModChartMajor cmptChartMajor)
        {
            if (klWidth < KlMINWIDTH) klWidth = KlMINWIDTH;
            // A buy's box hangs below Ypos and a sell's box sits above it; a box crossing the
            // chart's top or bottom is not drawn.
            Rect = new RectangleF(Xpos - klWidth / 2, SB > 0 ? Ypos : Ypos - klWidth, klWidth, klWidth);

            var rect = cmptChartMajor.ClientRectangle;
            if (Rect.Y < rect.Y || Rect.Bottom > rect.Bottom || Rect.Width <= 0)
                return;
            if (SB > 0)
            {
                using (var brush = new SolidBrush(ModChartMajor.KLRedColor))
                    gp.FillPolygon(brush, new PointF[] { new PointF(Rect.Left, Rect.Bottom), new PointF(Rect.Right, Rect.Bottom), new PointF(Xpos, Rect.Bottom - klWidth * Sqrt3) });
            }
            else
            {
                using (var brush = new SolidBrush(ModChartMajor.KLGreenColor))
                    gp.FillPolygon(brush, new PointF[] { new PointF(Rect.Left, Rect.Top), new PointF(Rect.Right, Rect.Top), new PointF(Xpos, Rect.Top + klWidth * Sqrt3) });
            }
        }

        public static int DeliverToHashCode( Deliver deliver )
        {
            // XOR of the hashes of the symbol, the side text and the raw time string, so the same
            // record pushed twice yields the same key.
            return deliver.Symbol.GetHashCode() ^ deliver.BuyOrSell.GetHashCode() ^ deliver.DeliverTime.GetHashCode();
        }

        public static int EntrustToHashCode( Entrust entrust )
        {
            return entrust.Symbol.GetHashCode() ^ entrust.BuyOrSell.GetHashCode() ^ entrust.EntrustTime.GetHashCode();
        }

        public override int GetHashCode()
        {
            return SB ^ DateTime.GetHashCode() ^ IsCanceled.GetHashCode();
        }

        public static SignalKlSB From( Deliver dl )
        {
            var s = new SignalKlSB();
            s.SB = dl.BuyOrSell.StartsWith("买", System.StringComparison.OrdinalIgnoreCase) ? 1 : -1;
            var datetime = dl.DeliverTime;
            // Expects 14 characters with two-digit month, day, hour, minute and second at offsets
            // 0, 3, 6, 9 and 12; separators are not checked and the year comes from the clock.
            // Anything else gives DateTime.MinValue, which Pair treats as earlier than every bar.
            if (datetime.Length == 14 && 
                int.TryParse(datetime.Substring(0, 2), out var mon) && 
                int.TryParse(datetime.Substring(3, 2), out var day) && 
                int.TryParse(datetime.Substring(6, 2), out var h) && 
                int.TryParse(datetime.Substring(9, 2), out var m) && 
                int.TryParse(datetime.Substring(12, 2), out var s1))
            {
                s.DateTime = new DateTime(DateTime.Now.Year, mon, day, h, m, s1);
            }
            else
                s.DateTime = default;
            s.Price = (float)dl.DeliverPrice;
            return s;
        }

        public static SignalKlSB From( Entrust et )
        {
            var s = new SignalKlSB();
            s.SB = et.BuyOrSell.StartsWith("买", System.StringComparison.OrdinalIgnoreCase) ? 1 : -1;
            // TryParse uses the current culture; a failure leaves MinValue.
            if (!DateTime.TryParse(et.EntrustTime, out s.DateTime))
                s.DateTime = default;
            s.IsCanceled = true;
            s.Price = (float)et.EntrustPrice;
            return s;
        }

        /// <summary>
        /// A marker belongs to bar i when bar i's time &lt; marker time &lt; bar i+1's time, with
        /// no upper bound after the last bar; e.g. bars at times 100 and 160 take a marker at 130
        /// into the first bar. Markers before the window or exactly on a bar time are skipped, and
        /// the walk ends when the markers run out.
        /// </summary>
        public static List<SignalKlSB> Pair<T>( List<T> dtS, IEnumerable<SignalKlSB> sgS, int showLeft, int showRight ) where T : GALMEZA.StockLibrary.IDateTime
        {
            var r = new List<SignalKlSB>();
            int i = showLeft;
            if (showRight >= dtS.Count)
                showRight = dtS.Count - 1;
            int n = dtS.Count;
            var iter = sgS.GetEnumerator();
            if (!iter.MoveNext()) return r;
            for (; i <= showRight;)
            {
                var ti = dtS[i].Time;
                var niTime = i + 1 == n ? DateTime.MaxValue : dtS[i + 1].Time;
                while (ti > iter.Current.DateTime)
                    if (!iter.MoveNext()) return r;
                while (ti < iter.Current.DateTime && iter.Current.DateTime < niTime)
                {
                    iter.Current.Index = i;
                    r.Add(iter.Current);
                    if (!iter.MoveNext()) return r;
                }
                ++i;
            }
            return r;
        }
    }
}
