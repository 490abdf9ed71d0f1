/*
 * Shows level-2 market depth as one drawn table of six columns spanning the whole rectangle passed
 * to Draw: bid broker, size and price, then ask price, size and broker. The constructor builds the
 * table, and L2Source supplies its rows. Row colours come from CrItemBg by price level, and
 * hovering either price column fills and outlines that cell. Colour properties set after
 * construction reach the table once UpdataL2Style runs, and ResetTBCol hides columns by the
 * indices that GetIndex lists.
 */
using Newtonsoft.Json;
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptL2
{
    /// <summary>
    /// Tradestation 样式 的 L2 Table
    /// </summary>
    public class CmptL2TableV2 : AModule
    {
        /// <summary>
        /// L2
        /// </summary>
        private DrwTable<L2> drwTbL2;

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

        public DrwTable<L2> TableL2 => drwTbL2;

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
                // The table exists once the constructor has run InitTable; before that the list is
                // only stored.
                if (drwTbL2 is null)
                    return;

                drwTbL2.DataSource = l2Source;
            }
        }

        public CmptL2TableV2(Control control) : base(control)
        {
            InitTable();
        }

        private void InitTable()
        {
            bluePen = new Pen(Color.FromArgb(34, 162, 250), 2.0f);
            #region 买 L2
            drwTbL2 = new DrwTable<L2>(Control);

            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidBroker", "经纪", 19, 0) { IsDrawCustom = true });
            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidSize", "买量", 26, 30));
            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidPrice", "买方报", 35, 0) { IsDrawCustom = true });
            // Columns 2 and 3 are the bid and ask prices, adjacent in the middle; the hover code
            // below keys on these indices, so reordering columns means updating it too.
            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskPrice", "卖方报", 35, 0) { IsDrawCustom = true });
            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskSize", "卖量", 26, 30));
            drwTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskBroker", "经纪", 19, 0) { IsDrawCustom = true });
            InitTableAttribute(drwTbL2);

            drwTbL2.CellPadding = new Padding(2, 0, 0, 0);
            drwTbL2.IsSupportShrink = false;
            // A hovered price cell gets the row colour with alpha forced to 255 and a bluePen
            // outline; the bid price outline starts 2 pixels in, the ask price one 3, and both end
            // 4 pixels short of the right edge.
            drwTbL2.CustomMouseEnterCell = (row, col, l2, rect, g) =>
            {
                if (col == 2)
                {
                    // Level 1 and below use the first colour and higher levels wrap, e.g. Level 5
                    // with two colours gives (5-1)%2 = 0; CrItemBg must hold at least one colour
                    // before rows are painted.
                    var bg = CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, bg)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                    g.DrawRectangle(bluePen, rect.Left + 2, rect.Top + 1, rect.Width - 6, rect.Height - 2);
                } 
                else if (col == 3)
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
            drwTbL2.HeaderColor = FontColorCommon.CrTableTitle2;
            // The colour is copied now, so a later tbL2ForeColor needs UpdataL2Style to show.
            drwTbL2.ForeColor = tbL2ForeColor;
            drwTbL2.CustomItemBackColor = (idx, l2) =>
            {
                return CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
            };
        }

        Pen bluePen;
        /// <summary>
        /// Pushes tbL2ForeColor, the level colour callback and a new pen in mouseEnterCellColor to
        /// the table; the hover lambda reads bluePen on each call, so the next hover uses the new
        /// pen.
        /// </summary>
        public void UpdataL2Style()
        {
            drwTbL2.ForeColor = tbL2ForeColor;
            drwTbL2.CustomItemBackColor = (idx, l2) =>
            {
                return CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
            };
            bluePen = new Pen(mouseEnterCellColor, 2.0f);
        }

        #region 绘制 TAble
        public override void Draw(Graphics g, Rectangle rect)
        {
            var rt = rect;

            this.ClientRectangle = rt;
            // The single table takes the full width and height of the given area, which also
            // becomes this module's client rectangle.
            int tbWidth = rt.Width;
            Rectangle rtTbBL2 = new Rectangle(rt.Left, rt.Top, tbWidth, rt.Height);
            ((AModule)drwTbL2).Draw(g, rtTbBL2);
        }
        #endregion

        /// <summary>
        /// 重置 L2
        /// </summary>
        public void ResetItem(int idx)
        {
            drwTbL2.ResetAll();
        }

        /// <summary>
        /// 重置 L2
        /// </summary>
        public void ResetAll()
        {
            drwTbL2.ResetAll();
        }


        /// <summary>
        /// 去除 L2 中 不需要显示的列
        /// 每个键对应的值为需隐藏的列索引
        /// </summary>
        public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
        {
            // Keys are not checked: every non-empty entry in every list is parsed with
            // Convert.ToInt32 and hides that column, so {"Model": ["1", "4"]} hides both size
            // columns. Non-numeric text throws FormatException, and hidden columns are never shown
            // again here.
            foreach (var v in keyValuePairs)
            {
                foreach (var item in v.Value)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        this.drwTbL2.Columns[Convert.ToInt32(item)].IsVisiable = false;
                    }
                }
            }
        }


        /// <summary>
        /// 获取列索引
        /// </summary>
        public string GetIndex(bool isVisible = false)
        {
            var colName = string.Join(",", this.drwTbL2.Columns.GetVisibleColIdx(isVisible));
            // Indices 0, 2 and 3 give "Model:0,2,3;".
            return "Model:" + colName + ";";
        }

    }
}
