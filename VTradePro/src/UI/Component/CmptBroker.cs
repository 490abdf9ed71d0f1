/*
 * Draws a pair of header-less broker tables side by side on a host control, bids on the left half
 * and asks on the right. The constructor builds both tables through Init, and the BidSource and
 * AskSource setters push each new list straight into its table. Row colours depend on each
 * broker's Level. Both scrollbars are shown only while the mouse is over the host control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.Service.Model;
using GALMEZA.UI.Core.Controls;

namespace VTradePro.UI.Component
{
    class CmptBroker : AModule
    {
        public List<Color> CrItemBg { get; set; }
        public int Height { get; set; }

        public DrwTable<Broker> tbBid;
        public DrwTable<Broker> tbAsk;
        List<Broker> lstBid;
        List<Broker> lstAsk;
        public List<Broker> BidSource
        {
            get => lstBid;
            set
            {
                lstBid = value;
                tbBid.DataSource = this.lstBid;
            }
        }
        public List<Broker> AskSource
        {
            get => lstAsk;
            set
            {
                lstAsk = value;
                tbAsk.DataSource = this.lstAsk;
            }
        }
        public CmptBroker(Control control)
            : base(control)
        {
            Init();
        }
        void Init()
        {
            // Copies the reference, so this component uses the same list as CmptL2V2 and sees any
            // changes made to it.
            CrItemBg = CmptL2V2.CrItemBg;

            tbBid = new DrwTable<Broker>(this.Control);
            BrokerTable(tbBid);
            tbAsk = new DrwTable<Broker>(this.Control);
            BrokerTable(tbAsk);
            tbBid.SetScrollBar(true);
            tbAsk.SetScrollBar(true);

            this.Control.MouseLeave += Control_MouseLeave;
            this.Control.MouseEnter += Control_MouseEnter;
        }

        private void Control_MouseEnter(object sender, EventArgs e)
        {
            tbBid.ShowScrollBar = true;
            tbBid.showTableScrollBar();
            tbAsk.ShowScrollBar = true;
            tbAsk.showTableScrollBar();
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            tbBid.ShowScrollBar = false;
            tbBid.showTableScrollBar();
            tbAsk.ShowScrollBar = false;
            tbAsk.showTableScrollBar();
        }

        void BrokerTable(DrwTable<Broker> table)
        {
            table.IsHaveHeader = false;
            // Turns off the table's reset-on-data-source-change behaviour, since new lists arrive
            // through the Source setters.
            table.IsResetOnDataSourceChange = false;
            table.Columns.Add(new DrwTable<Broker>.ColumnHeader("Code", "编号", 40, 0));
            table.Columns.Add(new DrwTable<Broker>.ColumnHeader("Name", "名称", 60, 0));
            table.Columns[1].StringFormat = global::UI.Style.Common.StringFormats.MiddleLeft;
            table.Font = global::UI.Style.Common.FontCommon.TextFont;
            table.HeaderColor = global::UI.Style.Common.FontColorCommon.CrTableContent;
            table.ForeColor = ColorTranslator.FromHtml("#212639");
            table.CellPadding = new Padding(2, 0, 0, 0);
            table.RowHeight = 20;
            table.HeaderBackColor = Color.FromArgb(31, 40, 56);
            table.IsDrawHGrid = true;
            table.GridColor = Color.Black;
            // Level is mapped to a colour cyclically starting at 1: with 4 colours, Level 1 uses
            // index 0 and Level 5 wraps back to index 0.
            table.CustomItemBackColor = (idx, broker) => CrItemBg[(broker.Level - 1) % CrItemBg.Count];
            table.CustomScroll = ScrollBars.None;
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            // The width is halved with integer division, so for a width of 201 both halves are 100
            // and the rightmost pixel column is left undrawn.
            int halfWidth = this.ClientRectangle.Width / 2;
            Rectangle rectL = this.ClientRectangle; rectL.Width = halfWidth;
            Rectangle rectR = this.ClientRectangle; rectR.X += halfWidth; rectR.Width = halfWidth;

            ((AModule)this.tbBid).Draw(g, rectL);
            ((AModule)this.tbAsk).Draw(g, rectR);
        }
    }
}
