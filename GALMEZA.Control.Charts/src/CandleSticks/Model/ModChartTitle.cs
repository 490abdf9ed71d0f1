/*
 * Draws the title row above the chart: the title text when in K-line mode, then the colored
 * indicator labels queued in Chart.CurrentIndexInfo, which are cleared after each paint so they
 * must be re-added every time. For the STOCK_HK bar type on a wide top row, it also shows a
 * selector for the price-adjustment mode with a drop-down arrow. Clicking the text toggles a list
 * of three options, and choosing a row updates the text and raises AppEvent.OnFqTypeChangeEvent
 * with the row index.
 */
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static System.Windows.Forms.DataFormats;
using GALMEZA.UI.Core.Resources;
using GALMEZA.UI.Core.ExtendEventArgs;
using UI.Style.Common;
using GALMEZA.Common;
using GALMEZA.Common.Extends;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    internal class ModChartTitle : AModule
    {
        private Font font;
        private DrwListBox<Select> listBox;
        private CmptMenu cmptCombobox;
        /// <summary>
        /// Index of the chosen option; it starts at 0, which matches the initial text.
        /// </summary>
        private int ShowSelectRow = 0;
        /// <summary>
        /// Whether the option list is open; it is toggled by clicking the selector text and by
        /// choosing a row.
        /// </summary>
        private bool isSelectCts;
        private Rectangle listBoxRect;
        /// <summary>
        /// Recomputed on every Draw, and the click handler tests against the last drawn position,
        /// so clicks before the first paint hit an empty rectangle.
        /// </summary>
        private Rectangle fqTypeTextRect;
        private List<Select> listSelect;
        public string fqTypeText;
        public ModChartTitle(CandleSticksChart chart)
        {
            this.Chart = chart;
            font = FontCommon.TextFont;
            chart.MouseClick += Chart_MouseClick;
            cmptCombobox = new CmptMenu();
            cmptCombobox.Visible = false;
            fqTypeText = "不复权";
            listSelect = new List<Select>();
            listSelect.Add(new Select(0, "不复权"));
            listSelect.Add(new Select(1, "前复权"));
            listSelect.Add(new Select(2, "后复权"));
            listBox = new DrwListBox<Select>(chart);
            listBox.IsHighlightBorder = true;
            listBox.BackColor = GALMEZA.UI.Core.Style.BackColorProperty.GetValue<Color>(listBox.GetType());
            listBox.ListSelect = listSelect;
            listBox.StringLeft = 15;
            listBox.RowHeight = 18;
            listBox.CellBorderColor = Color.Empty;
            listBox.CellNormalBColor = Color.Empty;
            listBox.Font = FontCommon.TabbarFont2;
            listBox.ForeColor = Color.White;
            listBox.ModalRectangle = new Rectangle(100, 100, 0, 0);
            listBox.MouseEnteredBgColor = GALMEZA.UI.Core.Style.Color_23325A;
            listBox.MouseEnteredBorderColor = Color.Empty;
            // Row clicks only count while the list is open. They close it, show the chosen text
            // and send the row index as a string.
            listBox.CellMouseClick += (s,e)=> {
                if (isSelectCts)
                {
                    ShowSelectRow = e.RowIndex;
                    isSelectCts = !isSelectCts;
                    fqTypeText = e.Element.SelectText;
                    AppEvent.OnFqTypeChangeEvent(this, new StringEventArgs(ShowSelectRow.ToString()));
                    listBox.Invalidate();
                }
            };



        }

        private void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            if (fqTypeTextRect.Contains(e.Location))
            {
                isSelectCts = !isSelectCts;
            }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            // The selector is 61 px wide and ends 10 px inside the right edge. The list sits
            // directly below it with one 18 px row per option, 54 px in total.
            fqTypeTextRect = new Rectangle(rect.Right - 61 - 10, rect.Y, (int)61, rect.Height);
            listBoxRect = new Rectangle(fqTypeTextRect.X, rect.Y + rect.Height, fqTypeTextRect.Width, listBox.RowHeight*listSelect.Count);
            
            // The inset applies only to text placement; ClientRectangle keeps the unshrunk bounds.
            rect.Width -= 1;
            rect.Height -= 1;
            rect.X += 8;
            using (SolidBrush brush = new SolidBrush(Chart.ForeColor))
            {
                if (Chart.CurrentTab.Type == Tab.ChartDataType.Kline)
                {
                    g.DrawString(Title, font, brush, rect, StringFormats.BottomLeft);
                }
            }
            if (Chart.CurrentIndexInfo != null && Chart.CurrentIndexInfo.Count > 0)
            {
                // Labels start 20 px after the measured title width, and each following label
                // advances by its own width plus 20.
                int indexWidth = (int)(g.MeasureString(Title, font).Width) + 2;
                int indexInfoX = ClientRectangle.X + indexWidth + 20;
                for (int i = 0; i < Chart.CurrentIndexInfo.Count; i++)
                {
                    using (SolidBrush brush = new SolidBrush(Chart.CurrentIndexInfo[i].IndexColor))
                    {
                        int drawWidth = (int)(g.MeasureString(Chart.CurrentIndexInfo[i].IndexTxt, font).Width) + 2;
                        Rectangle indexRect = new Rectangle(indexInfoX, rect.Y, drawWidth, rect.Height);
                        indexInfoX += drawWidth + 20;
                        g.DrawString(Chart.CurrentIndexInfo[i].IndexTxt, font, brush, indexRect, StringFormats.BottomLeft);
                    }
                }
                // Clearing here makes the labels last for one paint only, so the producer must add
                // them again before the next one.
                Chart.CurrentIndexInfo.Clear();
            }
            // The selector appears only when this row is near the top (Y below 50) and wider than
            // 570 px.
            if (rect.Y < 50 && rect.Width> 570)
            {
                if (isSelectCts)
                {
                    listBox.Visible = isSelectCts;
                    if (Chart.BarType == Bar.BarFactory.BarType.STOCK_HK)
                        listBox.Draw(g, listBoxRect);
                }
                if (Chart.BarType == Bar.BarFactory.BarType.STOCK_HK)
                {
                    #region 复权
                    using (SolidBrush brush = new SolidBrush(Chart.ForeColor))
                    {
                        g.DrawString(fqTypeText, font, brush, fqTypeTextRect, StringFormats.BottomLeft);
                    }
                    //图标尺寸  14*7  Left-14  Top+文本中心对齐
                    var iconRect = new RectangleF(fqTypeTextRect.Right - 14,
                        (int)(fqTypeTextRect.Top + (fqTypeTextRect.Height - 7f) / 2f + 3.5f), 14, 7);
                    g.DrawImage(CoreRes.icon_down_normal, iconRect);
                    #endregion

                }
            }
        }

    }
}
