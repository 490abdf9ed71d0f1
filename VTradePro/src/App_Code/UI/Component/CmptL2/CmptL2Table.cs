/*
 * Shows level-2 market depth as two drawn tables side by side, with bids in the left half and asks
 * in the right half of the area given to Draw. The constructor builds both tables, and L2Source
 * binds them to the same L2 list, each showing its own side's columns of every row. Row colours
 * come from CrItemBg by price level, and a hovered price cell is filled and outlined. Colour
 * properties set after construction reach the tables only through UpdataL2Style. ResetTBCol hides
 * columns from index lists in the ModelSell/ModelBuy layout that GetIndex writes.
 */
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    /// <summary>
    /// Tradestation 样式 的 L2 Table
    /// </summary>
    public class CmptL2Table : AModule
    {
        /// <summary>
        /// 买 L2
        /// </summary>
        private DrwTable<L2> drwBuyTbL2;
        /// <summary>
        /// 卖 L2
        /// </summary>
        private DrwTable<L2> drwSellTbL2;

        List<L2> l2Source;

        public List<Color> CrItemBg { get; set; }

        /// <summary>
        /// L2字体颜色
        /// </summary>
        public Color tbL2ForeColor { get; set; }

        /// <summary>
        /// 经纪人字体选中颜色
        /// </summary>
        public Color mouseEnterCellColor { get; set; }

        public DrwTable<L2> BuyTableL2 => drwBuyTbL2;

        public DrwTable<L2> SellTableL2 => drwSellTbL2;

        /// <summary>
        /// 买价和卖价之间的间隔
        /// </summary>
        public int bidAskGap { get; set; }

        /// <summary>
        /// L2 数据提供者
        /// </summary>
        public List<L2> L2Source
        {
            get =>
                l2Source;
            set
            {
                this.l2Source = value;
                if (drwBuyTbL2 is null)
                    return;
                if (drwSellTbL2 is null)
                    return;

                drwBuyTbL2.DataSource = l2Source;
                drwSellTbL2.DataSource = l2Source;
            }
        }

        public CmptL2Table(Control control) : base(control)
        {
            InitTable();
        }

        private void InitTable()
        {
            // Starting outline pen for hovered price cells; UpdataL2Style swaps it for one in
            // mouseEnterCellColor.
            bluePen = new Pen(Color.FromArgb(34, 162, 250), 2.0f);
            #region 买 L2
            drwBuyTbL2 = new DrwTable<L2>(Control);

            // Bid columns run broker, size, price, so the bid price (index 2) lies next to the ask
            // price (index 0) across the middle.
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidBroker", "经纪", 19, 0) { IsDrawCustom = true });
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidSize", "买量", 26, 30));
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidPrice", "买方报", 35, 0) { IsDrawCustom = true });
            InitTableAttribute(drwBuyTbL2);

            drwBuyTbL2.CellPadding = new Padding(2, 0, 0, 0);
            drwBuyTbL2.IsSupportShrink = false;
            // Only the bid price column reacts to hover: the row colour is painted with alpha
            // forced to 255, then outlined inset 2 pixels from the left and 4 from the right.
            // bluePen is read on each call, so a pen swapped in later is used at once.
            drwBuyTbL2.CustomMouseEnterCell = (row, col, l2, rect, g) =>
            {
                if (col == 2)
                {
                    // Level 1 and below take the first colour and higher levels wrap, e.g. Level 4
                    // with three colours gives (4-1)%3 = 0; CrItemBg must hold at least one colour
                    // before any row is painted.
                    var bg = CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, bg)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                    g.DrawRectangle(bluePen, rect.Left + 2, rect.Top + 1, rect.Width - 6, rect.Height - 2);
                }
            };
            #endregion

            #region 卖 L2
            drwSellTbL2 = new DrwTable<L2>(Control);
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskPrice", "卖方报", 35, 0) { IsDrawCustom = true });
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskSize", "卖量", 26, 30));
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskBroker", "经纪", 19, 0) { IsDrawCustom = true });
            InitTableAttribute(drwSellTbL2);
            drwSellTbL2.CellPadding = new Padding(-2, 0, 2, 0);
            drwSellTbL2.CustomMouseEnterCell = (row, col, l2, rect, g) =>
            {
                // Same treatment on the ask price; starting 3 pixels in with the width cut by 7
                // still ends 4 short of the right edge, e.g. x=100, width 60 gives an outline from
                // 103, 53 wide.
                if (col == 0)
                {
                    var bg = CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, bg)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                    g.DrawRectangle(bluePen, rect.Left + 3, rect.Top + 1, rect.Width - 7, rect.Height - 2);
                }
            };

            #endregion

            GetIndex(false);
        }

        private void InitTableAttribute(DrwTable<L2> drwTbL2)
        {
            drwTbL2.HeaderFont = FontCommon.TabbarFont2;
            drwTbL2.ScrollBar = ScrollBars.None;
            drwTbL2.Font = FontCommon.TextFont;

            drwTbL2.ShowWholeFirst = true;
            drwTbL2.RowHeight = 20;
            drwTbL2.HeaderColor = Color.White;
            drwTbL2.GridColor = Color.Black;
            drwTbL2.StringFormat = StringFormats.MiddleCenter;
            drwTbL2.Columns.IsHeaderSelectCol = true;
            drwTbL2.HeaderBackColor = ColorCommon.CrTableHeaderBack;
            drwTbL2.HeaderFont = FontCommon.TabbarFont2;
            drwTbL2.Font = FontCommon.TextFont;
            // HeaderColor, HeaderFont and Font are each set twice in this method; the later values
            // stay, so header text ends in CrTableTitle2, not white.
            drwTbL2.HeaderColor = FontColorCommon.CrTableTitle2;
            // The colour is copied now, so a later tbL2ForeColor only shows after UpdataL2Style.
            drwTbL2.ForeColor = tbL2ForeColor;
            drwTbL2.CustomItemBackColor = (idx, l2) =>
            {
                return CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
            };
        }

        Pen bluePen;
        /// <summary>
        /// Pushes the current tbL2ForeColor and level colour callback to both tables and replaces
        /// the outline pen with one in mouseEnterCellColor.
        /// </summary>
        public void UpdataL2Style()
        {
            drwSellTbL2.ForeColor =
            drwBuyTbL2.ForeColor = tbL2ForeColor;
            drwSellTbL2.CustomItemBackColor =
            drwBuyTbL2.CustomItemBackColor = (idx, l2) =>
            {
                return CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
            };
            bluePen = new Pen(mouseEnterCellColor, 2.0f);
        }

        #region 绘制 TAble
        /// <summary>
        /// The area becomes this module's client rectangle and is halved by integer division: width
        /// 301 gives two 150-pixel tables at Left and Left+150, leaving the last pixel column to
        /// neither.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            var rt = rect;

            this.ClientRectangle = rt;

            int tbWidth = rt.Width / 2;
            Rectangle rtTbBL2 = new Rectangle(rt.Left, rt.Top, tbWidth, rt.Height);
            Rectangle rtTbSL2 = new Rectangle(rt.Left + tbWidth, rt.Top, tbWidth, rt.Height);

            ((AModule)drwBuyTbL2).Draw(g, rtTbBL2);
            ((AModule)drwSellTbL2).Draw(g, rtTbSL2);
        }
        #endregion

        /// <summary>
        /// 重置 L2
        /// </summary>
        public void ResetItem(int idx)
        {
            drwBuyTbL2.ResetAll();
            drwSellTbL2.ResetAll();
        }

        /// <summary>
        /// 重置 L2
        /// </summary>
        public void ResetAll()
        {
            drwBuyTbL2.ResetAll();
            drwSellTbL2.ResetAll();
        }


        /// <summary>
        /// 去除 L2 中 不需要显示的列
        /// ModelSell 对应卖方需隐藏的列索引，ModelBuy 对应买方需隐藏的列索引
        /// </summary>
        public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
        {
            // Only the ModelSell and ModelBuy keys act; others fall through the switch. Each entry
            // is parsed with Convert.ToInt32, so non-numeric text throws FormatException, and the
            // column is only hidden, never shown again: {"ModelSell": ["0"], "ModelBuy": ["2"]}
            // hides both price columns.
            foreach (var v in keyValuePairs)
            {
                string k = v.Key;

                switch (k)
                {
                    case "ModelSell":
                        foreach (var item in v.Value)
                        {
                            // Skips null and empty entries, such as the single empty string from
                            // splitting an empty index list.
                            if (!string.IsNullOrEmpty(item))
                            {
                                this.drwSellTbL2.Columns[Convert.ToInt32(item)].IsVisiable = false;
                            }
                        }
                        break;
                    case "ModelBuy":
                        foreach (var item in v.Value)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                this.drwBuyTbL2.Columns[Convert.ToInt32(item)].IsVisiable = false;
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// 获取卖方和买方的列索引
        /// </summary>
        public string GetIndex(bool isVisible = false)
        {
            // Both sides use the same flag; lists 0,2 and 1 give "ModelSell:0,2;ModelBuy:1;",
            // which splits back into the keys and lists ResetTBCol reads.
            var colNames = string.Join(",", this.drwSellTbL2.Columns.GetVisibleColIdx(isVisible));
            var approachColNames = string.Join(",", this.drwBuyTbL2.Columns.GetVisibleColIdx(isVisible));
            return "ModelSell:" + colNames + ";ModelBuy:" + approachColNames + ";";
        }

    }
}
