/*
 * Shows level-2 futures depth as one four-column table drawn inside a host control: bid size, bid
 * price, ask price, ask size. Each row is tinted by its Level from a shared ten-color palette.
 * Hovering a price cell repaints it in its level color at full opacity with a blue outline; the
 * price column positions are found by name and cached. Assigning L2Source binds rows to the table.
 * ResetTBCol hides columns from a saved layout, and GetIndex reports column indexes as a
 * comma-separated string.
 */
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptFutures
{
    public class CmptL2FuturesL2 : AModule
    {
        /// <summary>
        /// Ten semi-transparent (alpha 240) row colors shared by all instances; a row picks its
        /// color by Level, wrapping after ten levels.
        /// </summary>
        public static List<Color> CrItemBg { get; set; }
        static CmptL2FuturesL2()
        {
            CrItemBg = new List<Color>()
            {
                Color.FromArgb(240,198,243,245),
                Color.FromArgb(240,25,202,173),
                Color.FromArgb(240,209,186,116),
                Color.FromArgb(240,140,199,181),
                Color.FromArgb(240,220,172,230),
                Color.FromArgb(240,160,172,238),
                Color.FromArgb(240,236,173,158),
                Color.FromArgb(240,214,213,183),
                Color.FromArgb(240,235,159,164),
                Color.FromArgb(240,191,237,199)
            };
        }
        public DrwTable<L2> TableL2 { get; set; }

        // l2数据源
        private List<L2> _l2Source;
        /// <summary>
        /// Setting the list rebinds the table at once, so it relies on TableL2 having been created
        /// in the constructor.
        /// </summary>
        public List<L2> L2Source
        {
            get { return _l2Source; }
            set 
            {
                _l2Source = value;
                TableL2.DataSource = _l2Source;
            }
        }
        /// <summary>
        /// Cached positions of the bid and ask price columns; -1 means not yet found and makes the
        /// getters search again.
        /// </summary>
        private int _OLDCOLINDEXBid = -1;
        private int _OLDCOLINDEXAsk = -1;


        public CmptL2FuturesL2(Control control) : base(control)
        {
            Pen bluePen = new Pen(Color.FromArgb(34, 162, 250), 2);
            TableL2 = new DrwTable<L2>(Control)
            {
                Columns = { IsHeaderSelectCol = true },
                ScrollBar = ScrollBars.None,
                HeaderFont = FontCommon.TabbarFont2,
                Font = FontCommon.TextFont,
                ShowWholeFirst = true,
                RowHeight = 21,
                HeaderColor = Color.White,
                CellPadding = new Padding(2, 0, 0, 0),
                HeaderBackColor = Color.FromArgb(31, 40, 56),
                IsDrawHGrid = true,
                GridColor = Color.DimGray,
                // 对每个 Cell 背景着色
                CustomItemBackColor = (idx, l2) =>
                {
                    // Palette index is max(0, Level-1) mod 10: Level 0 and Level 1 give 0, Level
                    // 10 gives 9, and Level 12 gives 1.
                    return CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
                },
                CustomShrink = (isShrink) =>
                {
                    // Receives the current shrink state and returns the flipped one; with
                    // RowHeight 21 the module becomes 42 pixels high when shrunk and 231 (eleven
                    // row heights) when expanded.
                    isShrink = !isShrink;
                    // 用十行模式
                    var rect = ClientRectangle;
                    rect.Height = isShrink ? 2 * TableL2.RowHeight : 11 * TableL2.RowHeight;
                    ClientRectangle = rect;
                    return isShrink;
                },
                CustomMouseEnterCell = (row, col, l2, rect, g) =>
                {
                    // Only the two price columns get a hover highlight; with the columns added
                    // below, bid price is index 1 and ask price is index 2. The cell is refilled
                    // with its level color at alpha 255 instead of 240, then outlined with the
                    // 2-pixel blue pen.
                    if(OLDCOLINDEXBid == col  || OLDCOLINDEXAsk == col)
                    {
                        var cellColor = CrItemBg[Math.Max(0, l2.Level - 1) % CrItemBg.Count];
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, cellColor)))
                        {
                            g.FillRectangle(brush, rect);
                        }
                        g.DrawRectangle(bluePen, rect.Left, rect.Top + 1, rect.Width - 1, rect.Height - 1);
                    }
                    
                }
            };
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidSize", "买量", 60));
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidPrice", "买方报价", 60) { IsDrawCustom = true });
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskPrice", "卖方报价", 60) { IsDrawCustom = true });
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskSize", "卖量", 60));
            ReLoadColIndex();
            GetIndex();
        }
        //col 买方報價報價 起始索引
        public int OLDCOLINDEXBid
        {
            get
            {
                // If no column matched, the field stays -1, so every later read repeats the
                // search.
                if (_OLDCOLINDEXBid < 0)
                {
                    ReLoadColIndex();
                }
                return _OLDCOLINDEXBid;
            }
        }
        //col 賣方報價報價 起始索引
        public int OLDCOLINDEXAsk
        {
            get
            {
                if (_OLDCOLINDEXAsk < 0)
                {
                    ReLoadColIndex();
                }
                return _OLDCOLINDEXAsk;
            }
        }

        public void ReLoadColIndex()
        {            // col 買方報價報價 起始索引
            int i = 0;
            // Case-insensitive linear search by column name; the first match wins, and the field
            // is left unchanged when nothing matches.
            foreach (var d in TableL2.Columns)
            {
                if (d.Name.Equals("BidPrice", StringComparison.OrdinalIgnoreCase))
                {
                    _OLDCOLINDEXBid = i;
                    break;
                }
                i++;
            }
            // col 賣方報價報價 起始索引
            i = 0;
            foreach (var d in TableL2.Columns)
            {
                if (d.Name.Equals("AskPrice", StringComparison.OrdinalIgnoreCase))
                {
                    _OLDCOLINDEXAsk = i;
                    break;
                }
                i++;
            }

        }



        public override void Draw(Graphics g, Rectangle rect)
        {
            var rectangle = rect;
            // The rectangle passed in replaces ClientRectangle before the table paints into it.
            ClientRectangle = rectangle;

            TableL2.Draw(g, ClientRectangle);
        }



        public void ResetAll()
        {
            TableL2.ResetAll();
        }

        /// <summary>
        /// 设置用户布局
        /// </summary>
        public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
        {

            // Only the "ModelOne" key is acted on; its values are column indexes written as
            // strings, and each one hides that column. Null or empty entries are skipped, a
            // non-numeric entry makes Convert.ToInt32 throw FormatException, and columns are never
            // shown again here.
            foreach (var item in keyValuePairs)
            {
                switch (item.Key)
                {
                    case "ModelOne":
                        foreach (var i in item.Value)
                        {
                            if (!string.IsNullOrEmpty(i))
                            {
                                TableL2.Columns[Convert.ToInt32(i)].IsVisiable = false;
                            }
                        }
                        break;
                }
            }
        }
        public string GetIndex(bool isVisible = false)
        {

            // Joins the indexes from GetVisibleColIdx with commas; for example, indexes 0, 1 and 3
            // give "0,1,3".
            return string.Join(",", TableL2.Columns.GetVisibleColIdx(isVisible));
        }
    }
}
