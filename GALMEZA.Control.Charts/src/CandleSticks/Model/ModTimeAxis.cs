/*
 * Draws an overview strip of the whole K-point series and lets the mouse steer which part of it
 * the major chart shows. Draw plots every close as a filled area, marks year boundaries, and
 * shades the span from the major chart's LeftIndex to RightIndex, storing that span in ShadeArea.
 * MouseDown records whether the press landed in ShadeArea or within 3 pixels of one of its edges.
 * While the mouse stays captured, MouseMove pans or resizes the window through ToLeft, LeftMove
 * and RightMove. A plain click instead recentres the window on the click. Each of these maps an x
 * coordinate to a K-point index proportionally across ClientRectangle.
 */
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;


namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    class ModTimeAxis : AModule
    {
        /// <summary>
        /// Close-price range of the whole series, widened by 10% of the span on each side and
        /// recomputed on every Draw; MinVal below works the same way.
        /// </summary>
        public float MaxVal { get; set; }


        public float MinVal { get; set; }



        public float CandleSpacing
        {
            get { return this.modChartMajor.CandleSpacing; }
        }

        /// <summary>
        /// The full series from the major chart, or null when it has none. The mouse handlers check
        /// this before using the index mappings.
        /// </summary>
        public List<KPt> KPts
        {
            get {
                if (this.modChartMajor.KPts != null)
                {
                    return this.modChartMajor.KPts.Data;
                }
                else
                {
                    return null;
                }
            }
        }
        private ModChartMajor modChartMajor;
        private Font font;
        /// <summary>
        /// Unwidened rectangle of the visible window from the last Draw. Hit tests and the index
        /// mappings use it, and it keeps its last painted position until the next Draw.
        /// </summary>
        public RectangleF ShadeArea;

        public ModTimeAxis(CandleSticksChart chart, ModChartMajor modChartMajor)
        {
            this.Chart = chart;
            this.modChartMajor = modChartMajor;
            this.Init();
        }

        private void Init()
        {
            this.font = FontCommon.TextFont;

            this.Chart.MouseMove += new MouseEventHandler(Chart_MouseMove);

            this.Chart.MouseDown += new MouseEventHandler(Chart_MouseDown);

            this.Chart.MouseClick += new MouseEventHandler(Chart_MouseClick);

        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            List<KPt> lstKPts = this.KPts;
            if (lstKPts == null) return;

            int leftIndex = modChartMajor.LeftIndex;
            int rightIndex = modChartMajor.RightIndex;
            // Point k sits at pts[k + 1], with pts[0] and the last entry being bottom corners.
            // This test keeps leftIndex + 1 and rightIndex + 1 inside the first count + 1 entries
            // of pts.
            if (leftIndex + 1 < 0 || leftIndex + 1 > lstKPts.Count || rightIndex + 1 < 0 || rightIndex + 1 > lstKPts.Count) return;

            if (lstKPts.Count <= 0) return;
            // Removes one YAXIS_WIDTH from each side. For example, an 800-wide rect becomes 690
            // wide, starting 55 px in.
            rect.X += ModYAxis.YAXIS_WIDTH;
            rect.Width -= 2 * ModYAxis.YAXIS_WIDTH;

            this.ClientRectangle = rect;
            MaxVal = lstKPts.Max(p => p.Close);
            MinVal = lstKPts.Min(p => p.Close);

            // Example: closes from 10 to 20 give len 10, a padded range of 9 to 21 and len 12, so
            // a close of 15 plots halfway up. If all closes are equal, len is 0 and nothing is
            // drawn.
            float len = MaxVal - MinVal;
            MaxVal += len * 0.1f;
            MinVal -= len * 0.1f;
            len = MaxVal - MinVal;
            using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(60, 65, 75)))
            {
                if (len > 0)
                {
                    int count = lstKPts.Count;
                    PointF[] pts = new PointF[count + 2];

                    int leftx = this.ClientRectangle.Left;
                    pts[0] = new PointF(leftx, this.ClientRectangle.Bottom);
                    int year = lstKPts[0].Time.Year;
                    List<float> xs = new List<float>();
                    for (int i = 0; i < count; i++)
                    {
                        // Spreads points evenly so the first lands on the left edge and the last
                        // on the right. For example, 5 points over 400 px put point 2 at 200 px.
                        pts[i + 1] = new PointF(
                            leftx + i * 1.0f / (count - 1) * this.ClientRectangle.Width,
                            this.ClientRectangle.Bottom - (lstKPts[i].Close - MinVal) / len * this.ClientRectangle.Height);
                        // xs collects [year, x] pairs for the first point of each later year, in
                        // ascending x order.
                        if (year < lstKPts[i].Time.Year)
                        {
                            year = lstKPts[i].Time.Year;
                            xs.Add(year);
                            xs.Add(pts[i + 1].X);
                        }
                    }
                    // Bottom corners at both ends close the polygon, so FillPolygon fills the area
                    // under the close line.
                    pts[count + 1] = new PointF(this.ClientRectangle.Right, this.ClientRectangle.Bottom);

                    g.FillPolygon(fillBrush, pts);

                    using (SolidBrush shadeBrush = new SolidBrush(Color.FromArgb(80, 120, 120, 120)))
                    {
                        this.ShadeArea = new RectangleF(pts[leftIndex + 1].X, this.ClientRectangle.Top, pts[rightIndex + 1].X - pts[leftIndex + 1].X, this.ClientRectangle.Height);
                        RectangleF rct = this.ShadeArea;
                        // A window narrower than 1.5 px is widened around its centre and clipped
                        // at the right edge, for drawing only. ShadeArea keeps the true width.
                        float minWidth = 1.5F;
                        if (rct.Width < minWidth)
                        {
                            rct.X = rct.Left - (minWidth - rct.Width) / 2F;
                            rct.Width = Math.Min(minWidth, this.ClientRectangle.Right - rct.Left);
                        }
                        g.FillRectangle(shadeBrush, rct);
                    }

                    float lastX = float.MaxValue;
                    // Labels are placed from the rightmost year boundary leftwards, skipping any
                    // within 50 px of the last one drawn, so among crowded years the later label
                    // wins.
                    for (int i = xs.Count - 2; i >= 0; i -= 2)
                    {
                        if (lastX - xs[i + 1] > 50)
                        {
                            lastX = xs[i + 1];
                            g.DrawLine(Pens.Gray, xs[i + 1], this.ClientRectangle.Top, xs[i + 1], this.ClientRectangle.Bottom);

                            string str = xs[i].ToString("F0");
                            SizeF sizef = g.MeasureString(str, font);
                            g.DrawString(str, font, Brushes.Gray, xs[i + 1] - sizef.Width / 2F, this.ClientRectangle.Top);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Set when a captured move dragged the window, so the MouseClick that ends the drag does
        /// not also recentre it.
        /// </summary>
        bool isCancelClick;
        void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            // Capture holds while a button stays down after a press on the chart. The drag modes
            // are tried in order: pan, left edge, right edge.
            if (this.Chart.Capture && this.KPts != null)
            {
                this.isCancelClick = true;
                if (this.downPtToShadowLeft > 0)
                {
                    this.modChartMajor.ToLeft(CalcFixedLeftIndex(e.X - this.downPtToShadowLeft));
                }
                else if (this.downPtLeftMove > 0)
                {
                    this.modChartMajor.LeftMove(CalcMoveLeftIndex(e.X));
                }
                else if (this.downPtRightMove > 0)
                {
                    this.modChartMajor.RightMove(CalcMoveRightIndex(e.X));
                }
                else
                {
                    this.isCancelClick = false;
                }
            }
            else
            {
                // Without capture, all drag markers drop to -1, so the next press starts with no
                // mode active. MouseDown then sets only the markers its position matches.
                this.downPtToShadowLeft = -1;
                this.downPtLeftMove = -1;
                this.downPtRightMove = -1;
            }
            // Cursor feedback only in K-line mode after a Draw: the move cursor over the window,
            // the resize cursor within 3 px outside either edge, and the default cursor elsewhere.
            if (this.ClientRectangle.Width > 0 && this.Chart.CurrentTab.Type == Tab.ChartDataType.Kline)
            {
                if (this.ShadeArea.Contains(e.Location))
                {
                    Chart.Cursor = Cursors.SizeAll;
                    return;
                }
                //拖拽左右平移指标
                if (e.Y <= this.ClientRectangle.Bottom && e.Y >= this.ClientRectangle.Top)
                {
                    if ((e.X <= this.ShadeArea.Left && e.X >= this.ShadeArea.Left - 3) ||
                        (e.X >= this.ShadeArea.Right && e.X <= this.ShadeArea.Right + 3))
                    {
                        Chart.Cursor = Cursors.SizeWE;
                        return;
                    }
                }
                this.Chart.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Drag markers: the press offset from ShadeArea.Left for panning, and the press x for edge
        /// drags. Only positive values count as active, so a press exactly on the left edge pixel
        /// (offset 0) resizes the left edge rather than panning.
        /// </summary>
        private float downPtToShadowLeft = 0;
        private float downPtLeftMove = 0;
        private float downPtRightMove = 0;

        void Chart_MouseDown(object sender, MouseEventArgs e)
        {
            // The hit area extends 3 px past both sides so that edge grips at the strip borders
            // can still be pressed.
            Rectangle rectArea = this.ClientRectangle;
            rectArea.X -= 3;
            rectArea.Width += 6;
            if (rectArea.Contains(e.Location))
            {
                if (this.ShadeArea.Contains(e.Location))
                    this.downPtToShadowLeft = e.X - this.ShadeArea.Left;
                if (e.X <= this.ShadeArea.Left && e.X >= this.ShadeArea.Left - 3)
                    this.downPtLeftMove = e.X;
                if (e.X >= this.ShadeArea.Right && e.X <= this.ShadeArea.Right + 3)
                    this.downPtRightMove = e.X;
            }
        }

        /// <summary>
        /// Recentres the window: its left is placed half its width to the left of the click, then
        /// clamped and converted by CalcFixedLeftIndex.
        /// </summary>
        void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            float x = e.X;
            float left = this.ClientRectangle.Left;
            if (this.isCancelClick)
            {
                this.isCancelClick = false;
                return;
            }
            if (this.KPts != null)
            {
                if (this.ClientRectangle.Contains(e.Location))
                {
                    this.modChartMajor.ToLeft(CalcFixedLeftIndex(e.X - this.ShadeArea.Width / 2F));
                }
            }
        }

        /// <summary>
        /// Clamps a proposed window left to [Left, Right - ShadeArea.Width] so the window stays
        /// inside the strip, then maps it proportionally and truncates. Example: Left 55, Width
        /// 690, 300 points, curLeft 400 gives (400 - 55) / 690 × 300 = 150.
        /// </summary>
        private int CalcFixedLeftIndex(float curLeft)
        {
            return (int)((Math.Min(Math.Max(this.ClientRectangle.Left, curLeft), this.ClientRectangle.Right - this.ShadeArea.Width) - this.ClientRectangle.Left) * 1.0f / this.ClientRectangle.Width * this.KPts.Count);
        }

        /// <summary>
        /// Same mapping for a dragged left edge, clamped to [Left, ShadeArea.Right] so it cannot
        /// pass the right edge.
        /// </summary>
        private int CalcMoveLeftIndex(float curLeft)
        {
            return (int)((Math.Min(Math.Max(this.ClientRectangle.Left, curLeft), this.ShadeArea.Right) - this.ClientRectangle.Left) * 1.0f / this.ClientRectangle.Width * this.KPts.Count);
        }

        /// <summary>
        /// Same mapping for a dragged right edge, clamped to [ShadeArea.Left, Right] so it cannot
        /// pass the left edge.
        /// </summary>
        private int CalcMoveRightIndex(float curRight)
        {
            return (int)((Math.Max(Math.Min(this.ClientRectangle.Right, curRight), this.ShadeArea.Left) - this.ClientRectangle.Left) * 1.0f / this.ClientRectangle.Width * this.KPts.Count);
        }


    }
}
