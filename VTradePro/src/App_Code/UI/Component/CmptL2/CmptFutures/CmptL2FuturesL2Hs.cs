/*
 * Shows level-2 futures depth as two three-column tables side by side, both bound to the same L2
 * list. The left buy table lists level, bid size and bid price. The right sell table mirrors it as
 * ask price, ask size and level, so the two price columns meet in the middle. Each table has its
 * own dark row background and text color, white level cells and a blue hover outline on its price
 * cell. Draw gives each table half the module width, and layout data keyed ModelSell and ModelBuy
 * hides columns or reports column indexes per table.
 */
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptFutures
{
    public class CmptL2FuturesL2Hs : AModule
    {
        /// <summary>
        /// Both tables are built in the constructor and read the same data list; BuyTableL2 and
        /// SellTableL2 expose these same instances.
        /// </summary>
        private DrwTable<L2> drwBuyTbL2, drwSellTbL2;

        private List<L2> l2Source;
        internal static List<Color> CrItemBg { get; set; }

        /// <summary>
        /// Both hover handlers read this field when they draw, so they use whichever pen it holds
        /// at that moment.
        /// </summary>
        private Pen bluePen;

        //买五档
        public DrwTable<L2> BuyTableL2
        {
            get
            {
                return drwBuyTbL2;
            }
        }
        //卖五档
        public DrwTable<L2> SellTableL2
        {
            get
            {
                return drwSellTbL2;
            }
        }
        static CmptL2FuturesL2Hs()
        {
        }
        public List<L2> L2Source
        {
            get
            {
                return this.l2Source;
            }

            set
            {
                l2Source = value;
                // One assignment rebinds both tables to the same list instance.
                drwBuyTbL2.DataSource = l2Source;
                drwSellTbL2.DataSource = l2Source;
            }
        }
        public CmptL2FuturesL2Hs(Control control)
            : base(control)
        {
            bluePen = new Pen(Color.FromArgb(34, 162, 250), 2);
            #region 买五档

            drwBuyTbL2 = new DrwTable<L2>(Control);
            // Level is the outer left column here and the outer right column in the sell table, so
            // the two sides mirror each other around the price columns.
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("Level", "层数", 30) { IsDrawCustom = true });
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidSize", "买量", 40, 30));
            drwBuyTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidPrice", "买方报价", 40) { IsDrawCustom = true });

            drwBuyTbL2.HeaderFont = FontCommon.TabbarFont2;
            drwBuyTbL2.Font = FontCommon.TextFont;

            drwBuyTbL2.ScrollBar = ScrollBars.None;
            drwBuyTbL2.ShowWholeFirst = true;
            drwBuyTbL2.RowHeight = 21;
            drwBuyTbL2.HeaderColor = Color.White;
            drwBuyTbL2.CellPadding = new Padding(2, 0, 0, 0);
            drwBuyTbL2.HeaderBackColor = Color.FromArgb(31, 40, 56);

            drwBuyTbL2.ItemBackColor = Color.FromArgb(22, 25, 36);
            drwBuyTbL2.ForeColor = Color.FromArgb(18, 189, 33);
            drwBuyTbL2.GridColor = Color.Black;

            drwBuyTbL2.IsSupportShrink = false;
            // Index 2 is the bid price column here, but in the sell table it is the level column,
            // which gets the same centering.
            drwBuyTbL2.Columns[2].StringFormat = StringFormats.MiddleCenter;
            drwBuyTbL2.Columns.IsHeaderSelectCol = true;
            drwBuyTbL2.CustomMouseEnterCell = (int row, int col, L2 l2, RectangleF rect, Graphics g) =>
            {
                // Hover highlight applies only to the bid price cell (index 2): it is refilled
                // with the opaque row background and outlined from 5 pixels in on the left to 4
                // pixels in on the right (left+5, width-9).
                if (col == 2)
                {

                    var cellColor = Color.FromArgb(22, 25, 36);
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, cellColor)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                    g.DrawRectangle(bluePen, rect.Left + 5, rect.Top + 1, rect.Width - 9, rect.Height - 1);
                }

            };
            drwBuyTbL2.CustomCellColor = (row, col, stock) =>
            {
                var color = Color.Empty;
                // The level column is drawn white; every other column gets Color.Empty.
                if (col == 0)
                {
                    color = Color.White;
                }
                return color;
            };

            #endregion

            #region 卖五档

            bluePen = new Pen(Color.FromArgb(34, 162, 250), 2);

            drwSellTbL2 = new DrwTable<L2>(Control);
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskPrice", "卖方报价", 40) { IsDrawCustom = true });
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskSize", "卖量", 40, 30));
            drwSellTbL2.Columns.Add(new DrwTable<L2>.ColumnHeader("Level", "层数", 30) { IsDrawCustom = true });

            drwSellTbL2.HeaderFont = FontCommon.TabbarFont2;
            drwSellTbL2.ScrollBar = ScrollBars.None;
            drwSellTbL2.Font = FontCommon.TextFont;
            drwSellTbL2.ShowWholeFirst = true;
            drwSellTbL2.RowHeight = 21;
            drwSellTbL2.HeaderColor = Color.White;
            drwSellTbL2.CellPadding = new Padding(-2, 0, 2, 0);
            drwSellTbL2.HeaderBackColor = Color.FromArgb(31, 40, 56);

            drwSellTbL2.ItemBackColor = Color.FromArgb(35, 30, 28);
            drwSellTbL2.ForeColor = Color.FromArgb(245, 19, 19);
            drwSellTbL2.GridColor = Color.Black;
            drwSellTbL2.Columns[2].StringFormat = StringFormats.MiddleCenter;
            drwSellTbL2.Columns.IsHeaderSelectCol = true;
            drwSellTbL2.CustomMouseEnterCell = (int row, int col, L2 l2, RectangleF rect, Graphics g) =>
            {

                // Same highlight as the buy side, placed on index 0, which is the ask price column
                // in this table's reversed order.
                if (col == 0)
                {
                    var cellColor = Color.FromArgb(35, 30, 28);
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, cellColor)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                    g.DrawRectangle(bluePen, rect.Left + 5, rect.Top + 1, rect.Width - 9, rect.Height - 1);
                }

            };
            drwSellTbL2.CustomCellColor = (row, col, stock) =>
            {
                var color = Color.Empty;
                // Level is index 2 in this table, so this colors the level cells white, as index 0
                // does in the buy table.
                if (col == 2)
                {
                    color = Color.White;
                }
                return color;

            };
            #endregion

            GetIndex();

        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            var rectangle = rect;
            // Position and width come from the argument, but the height is kept from
            // ClientRectangle, so the rectangle a caller passes cannot change it.
            rectangle.Height = ClientRectangle.Height;
            ClientRectangle = rectangle;

            // Each table gets half the width by integer division; with width 301 both get 150, the
            // sell table starts 150 pixels right of the left edge, and the last pixel column is
            // covered by neither table.
            var rectangBuyTB = new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width / 2, rectangle.Height);
            var rectangSellleTB = new Rectangle(rectangle.Left + rectangle.Width / 2, rectangle.Top, rectangle.Width / 2, rectangle.Height);
            drwBuyTbL2.Draw(g, rectangBuyTB);
            drwSellTbL2.Draw(g, rectangSellleTB);

        }

        public void ResetItem(int idx)
        {
            drwBuyTbL2.ResetAll();
            drwSellTbL2.ResetAll();
        }
        public void ResetAll()
        {
            drwBuyTbL2.ResetAll();
            drwSellTbL2.ResetAll();
        }

        /// <summary>
        /// 设置用户布局
        /// </summary>
        public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
        {

            // "ModelSell" entries hide sell-table columns and "ModelBuy" entries hide buy-table
            // columns, each given as an index string; other keys are ignored. Null or empty
            // entries are skipped, a non-numeric entry makes Convert.ToInt32 throw
            // FormatException, and columns are never shown again here.
            foreach (var item in keyValuePairs)
            {
                switch (item.Key)
                {
                    case "ModelSell":
                        foreach (var i in item.Value)
                        {
                            if (!string.IsNullOrEmpty(i))
                            {
                                drwSellTbL2.Columns[Convert.ToInt32(i)].IsVisiable = false;

                            }
                        }
                        break;
                    case "ModelBuy":
                        foreach (var i in item.Value)
                        {
                            if (!string.IsNullOrEmpty(i))
                            {
                                drwBuyTbL2.Columns[Convert.ToInt32(i)].IsVisiable = false;
                            }
                        }
                        break;
                }
            }
        }


        public string GetIndex(bool isVisible = false)
        {
            var sellStr = string.Join(",", drwSellTbL2.Columns.GetVisibleColIdx(isVisible));
            var buyStr = string.Join(",", drwBuyTbL2.Columns.GetVisibleColIdx(isVisible));
            // Labels each part with the keys ResetTBCol reads; for example, sell indexes 0,1,2 and
            // buy indexes 0,1 give "ModelSell:0,1,2;ModelBuy:0,1;".
            return $"ModelSell:{sellStr};ModelBuy:{buyStr};";
        }


    }

}
