/*
 * Shows a Level 2 quote table of bid and ask rows, built on a DrwTable<L2> with three bid columns
 * on the left and three ask columns on the right. The constructor sets the table's look and three
 * callbacks: a row colour by level, a height change on shrink or expand, and a hover highlight on
 * the two price columns. The positions of those price columns are found by name and cached, and
 * the hover callback reads them. Draw takes the rectangle it is given and hands drawing to the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.ViewModel;

using GALMEZA.Service.Model;
using System.Drawing.Drawing2D;
using UI.Style.Common;

namespace VTradePro.UI.Component
{
    public class CmptL2V2 : AModule
    {
        /// <summary>
        /// Row colours, picked by level and cycled. Alpha 240 leaves rows slightly see-through; the
        /// hover highlight redraws the same colour fully opaque.
        /// </summary>
        public static List<Color> CrItemBg { get; set; } = new List<Color>() {
            Color.FromArgb(240, 198, 243, 245),
            Color.FromArgb(240, 25,202,173),
            Color.FromArgb(240, 209,186,116),
            Color.FromArgb(240, 140,199,181),
            Color.FromArgb(240, 220,172,230),
            Color.FromArgb(240, 160,172,238),
            Color.FromArgb(240, 236,173,158),
            Color.FromArgb(240, 214,213,183),
            Color.FromArgb(240, 235,159,164),
            Color.FromArgb(240, 191,237,199)
        };

        public DrwTable<L2> TableL2 { get; set; }

        private List<L2> _l2Source;
        /// <summary>
        /// The setter passes the list straight to the table, so TableL2 must already exist; the
        /// constructor creates it.
        /// </summary>
        public List<L2> L2Source
        {
            get
            {
                return _l2Source;
            }
            set
            {
                _l2Source = value;
                TableL2.DataSource = _l2Source;
            }
        }
        /// <summary>
        /// -1 means the column has not been found yet; the getters below rescan while it stays
        /// negative.
        /// </summary>
        private int _OLDCOLINDEXBid = -1;
        private int _OLDCOLINDEXAsk = -1;
        public CmptL2V2(Control control) : base(control)
        {
            {
                // The hover callback captures this pen and uses it for every highlight border.
                Pen bluePen = new Pen(Color.FromArgb(34, 162, 250), 2);
                TableL2 = new DrwTable<L2>(this.Control)
                {
                    Columns =
                {
                    IsHeaderSelectCol = true
                },
                    ScrollBar = ScrollBars.None,
                    HeaderFont = FontCommon.TabbarFont2,
                    Font = FontCommon.TextFont,
                    ShowWholeFirst = true,
                    RowHeight = 21,
                    HeaderColor = Color.White,
                    CellPadding = new Padding(2, 0, 0, 0),
                    HeaderBackColor = Color.FromArgb(31, 40, 56),
                    IsDrawHGrid = true,
                    GridColor = Color.Black,

                    CustomItemBackColor = (idx, l2) =>
                    {
                        // Level 1 uses index 0, and Level 0 or below is clamped to 0. Level 12
                        // gives (12 - 1) % 10 = 1, so colours repeat every ten levels.
                        return CrItemBg[Math.Max(0, (l2.Level - 1)) % CrItemBg.Count];
                    },

                    CustomShrink = (isShrink) =>
                    {
                        bool boole = !isShrink;
                        var rect = this.ClientRectangle;
                        // With RowHeight 21, the collapsed height is 42 px and the expanded height
                        // is 231 px. The callback returns the opposite of isShrink.
                        rect.Height = boole ? 2 * TableL2.RowHeight : 11 * TableL2.RowHeight;
                        this.ClientRectangle = rect;
                        return boole;
                    },

                    CustomMouseEnterCell = (row, col, l2, rect2, g) =>
                    {
                        // Only the BidPrice and AskPrice cells get the hover paint. If a column is
                        // missing its index stays -1, so no cell matches.
                        if(OLDCOLINDEXBid == col ||
                            OLDCOLINDEXAsk == col)
                        {
                            Color bgCr = CrItemBg[Math.Max(0, (l2.Level - 1)) % CrItemBg.Count];

                            // The row colour is redrawn at alpha 255, so the hovered cell shows an
                            // opaque version of its row background.
                            using (SolidBrush ssb = new SolidBrush(Color.FromArgb(255, bgCr)))
                            {
                                g.FillRectangle(ssb, rect2);
                            }

                            // The border is drawn one pixel down and one pixel smaller than the
                            // cell.
                            g.DrawRectangle(bluePen, rect2.Left, rect2.Top + 1, rect2.Width - 1, rect2.Height - 1);
                        }
                    }
                };
            }

            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidBroker", "经纪人", 40, 0));
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidSize", "买量", 60, 0));
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("BidPrice", "买方报价", 60, 0) { IsDrawCustom = true });

            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskPrice", "卖方报价", 60, 0) { IsDrawCustom = true });
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskSize", "卖量", 60, 0));
            TableL2.Columns.Add(new DrwTable<L2>.ColumnHeader("AskBroker", "经纪人", 40, 0));

            // The indexes are cached after all columns are added. With this order, bid is 2 and
            // ask is 3.
            ReLoadColIndex();
        }
        public int OLDCOLINDEXBid
        {
            get
            {
                if (_OLDCOLINDEXBid < 0)
                {
                    ReLoadColIndex();
                }
                return _OLDCOLINDEXBid;
            }
        }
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
        /// <summary>
        /// The scan counts every column, hidden ones included, so the cached values are positions
        /// in Columns. The first loop stops at the first match, and the second returns as soon as
        /// it matches.
        /// </summary>
        public void ReLoadColIndex()
        {
            {
                int idx = 0;
                foreach (var header in TableL2.Columns)
                {
                    if (header.Name.Equals("BidPrice", StringComparison.OrdinalIgnoreCase))
                    {
                        _OLDCOLINDEXBid = idx;
                        break;
                    }
                    idx++;
                }
            }
            {
                int idx = 0;
                foreach (var header in TableL2.Columns)
                {
                    if (header.Name.Equals("AskPrice", StringComparison.OrdinalIgnoreCase))
                    {
                        _OLDCOLINDEXAsk = idx;
                        return;
                    }
                    idx++;
                }
            }
        }

        /// <summary>
        /// The module adopts the rectangle passed in before the table draws into it.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            {
                var _rect = rect;
                this.ClientRectangle = _rect;
            }

            ((AModule)TableL2).Draw(g, this.ClientRectangle);
        }

        public void ResetAll()
        {
            TableL2.ResetAll();
        }

        /// <summary>
        /// 隐藏列
        /// </summary>
        /// <param name="keyValuePairs"></param>
        public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
        {
            // Only the "ModelOne" entry is used. Each string is parsed as a column position, so
            // "2" hides BidPrice. Empty entries are skipped. Text that is not a number, or a
            // number out of range, makes the call throw. Columns are only ever hidden here, never
            // shown again.
            foreach (KeyValuePair<string, List<string>> item in keyValuePairs)
            {
                if (item.Key == "ModelOne")
                {
                    foreach (string col in item.Value)
                    {
                        if (string.IsNullOrEmpty(col)) continue;
                        TableL2.Columns[Convert.ToInt32(col)].IsVisiable = false;
                    }
                }

            }
        }
    }
}
