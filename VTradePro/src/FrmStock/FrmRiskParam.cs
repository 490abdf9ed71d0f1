/*
 * Shows a small borderless window of risk parameters, one row per risk type with a warning line
 * and a liquidation line, drawn through a custom table. The constructor builds the empty table,
 * subscribes to the risk server's riskSetEvert, then asks the server for the risk info. The
 * handler swaps the received list into the table and redraws. Mouse movement sets two hover flags
 * that AddBackground reads to draw explanation boxes over the first column. A user close hides the
 * form, so one instance and its subscription can be reused.
 */
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using static GALMEZA.UI.Core.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using UI.Style.Common;
using WinFormAnimation;
using GALMEZA.Service.TradeModel.Hs.Risk;
using static VTradePro.App_Code.Resources.ProRes;
using GALMEZA.Service.RiskMgt.HsRiskServer;

namespace VTradePro.FrmStock
{
    public partial class FrmRiskParam : NoBorderForm
    {
        private DrwTable<HsRiskParam> hsRiskParamTable;
        private IHsRiskServerIo hsRiskServerIo;
        protected override bool IsNeedDescICon => false;
        /// <summary>
        /// Holds the icon drawn in rows 2 and 3 of the first column, read once from the resources
        /// in the constructor.
        /// </summary>
        readonly Image imgIcon_Asn;
        private Rectangle topDownModelRct;
        private Rectangle singlePositionLimitRct;
        private bool isShowTopDownExp = false;
        private bool isShowSinglePositionExp = false;
        public FrmRiskParam(IHsRiskServerIo hsRiskServerIo)
        {
            imgIcon_Asn = icon_Asn;
            InitializeComponent();

            // Reading Handle creates the window handle here, and OR-ing WS_POPUP into the current
            // style keeps the existing style bits.
            Win32.SetWindowLong(base.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(base.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            Font = FontCommon.TextFont;
            this.Name = Desc = "风控参数";
            this.Text = "风控参数";
            // Overrides the 800x450 size set in InitializeComponent.
            this.ClientSize = new Size(333, 197);
            this.InitTable();
            ShowIcon = false;
         
            this.hsRiskServerIo = hsRiskServerIo;
            // Subscribing before GetRiskInfo means that if the server raises the event
            // synchronously during that call, the result still reaches the table.
            this.hsRiskServerIo.riskSetEvert         += hsRiskServerIo_RiskSetEvert;
            this.hsRiskServerIo.GetRiskInfo();
            this.MouseMove += Frm_MouseMove;
        }
        private void Frm_MouseMove(object sender, MouseEventArgs e) {
            // The hover targets are fixed 20x20 squares: one at x 95–115, y 110–130, and one 20
            // pixels to the right at y 135–155. They are rebuilt on every move.
            this.topDownModelRct = new Rectangle(this.ClientRectangle.X + 95, this.ClientRectangle.Y + 110, 20, 20);
            this.singlePositionLimitRct = new Rectangle(this.ClientRectangle.X + 95 + 20, this.ClientRectangle.Y + 135, 20, 20);
            // These flags only change what the next AddBackground call draws.
            this.isShowTopDownExp = this.topDownModelRct.Contains(e.Location) ? true : false;
            this.isShowSinglePositionExp = this.singlePositionLimitRct.Contains(e.Location) ? true : false;
            
        }
        void InitTable()
        {
            hsRiskParamTable                               = new DrwTable<HsRiskParam>(this);
            hsRiskParamTable.CustomScroll                  = ScrollBars.Vertical;
            hsRiskParamTable.IsResetOnDataSourceChange     = false;
            hsRiskParamTable.RowHeight                     = 26;
            hsRiskParamTable.IsDrawHGrid                   = true;
            hsRiskParamTable.IsDrawVGrid                   = true;
            hsRiskParamTable.ForeColor                     = FontColorCommon.CrTableContent;
            hsRiskParamTable.CustomSelectedRowBg           = TableCustomSelectedRowBgDrawRect;
            hsRiskParamTable.CustomMouseEnterRowBg         = TableCustomMouseEnterRowBgDrawRect;

            // The first column has an empty header and is drawn custom. Its text comes from the
            // HsRiskParam member named in the first argument, like the other two columns.
            hsRiskParamTable.Columns.Add(new DrwTable<HsRiskParam>.ColumnHeader("riskTypeDesc", "", 123)
            {
                IsDrawCustom = true,
            });
            hsRiskParamTable.Columns[0].StringFormat    = StringFormats.MiddleCenter;
            hsRiskParamTable.Columns.Add(new DrwTable<HsRiskParam>.ColumnHeader("warnLine", "预警线", 88));
            hsRiskParamTable.Columns.Add(new DrwTable<HsRiskParam>.ColumnHeader("liquidationLine", "平仓线", 88));
            // Handles only column 0, and only rows 2 and 3. There it draws the icon. In row 2 the
            // icon is placed 38 pixels left of the cell's right edge, and in row 3 it is placed 24
            // pixels left. For example, with a right edge of 125, the icons start at x 87 and x
            // 101. The icon is drawn 7 pixels below the cell's top, and the source area is
            // RowHeight wide by the cell height.
            hsRiskParamTable.CustomDrawCell = (row, col, entrust, rctDrw, isSelected, g) =>
            {
                if (col == 0) {
                    if (row == 2 || row == 3) {
                        var asnWH = hsRiskParamTable.RowHeight;
                        var iconRctLPos = row == 2 ? ((int)rctDrw.Right - 28 - 10) : ((int)rctDrw.Right - 14 - 10);
                        var iconRctTPos = (int)rctDrw.Top + 7;
                        var iconDistRct = new Rectangle(iconRctLPos, iconRctTPos, asnWH, (int)rctDrw.Height);
                        var iconSourceRct = new Rectangle(0, 0, asnWH, (int)rctDrw.Height);
                        g.DrawImage(imgIcon_Asn, iconDistRct, iconSourceRct, GraphicsUnit.Pixel);
                    }
                }
                return string.Empty;
            };

            // Gives the table an empty source until the first riskSetEvert arrives.
            hsRiskParamTable.DataSource             = new List<HsRiskParam>();
        }
        private void hsRiskServerIo_RiskSetEvert(object sender, EventArgs e)
        {
            // The list travels as the event sender. If the sender is not a List<HsRiskParam>, the
            // as-cast yields null, and null is assigned as the data source.
            var hsRiskParams = sender as List<HsRiskParam>;
            this.hsRiskParamTable.DataSource = hsRiskParams;
            hsRiskParamTable.Invalidate();
        }
     

        protected override void AddBackground(Graphics g)
        {
            // The table fills the client area, leaving 2 pixels on each side, 32 at the top and 8
            // at the bottom.
            hsRiskParamTable.Draw(g, new Rectangle(2, 32, this.ClientSize.Width - 4, this.ClientSize.Height - 40));
            //添加总线回撤解释弹框
            var x = 104;
            var y = 133;
            var higth = 26;
            var width = 180;
            // The first explanation box is 180x26 at (104,133), with its text offset 2 right and 5
            // down.
            if (isShowTopDownExp) {
                

                var r = new Rectangle(x, y, width, higth);
                g.FillRectangle(BrushCommon.ExplanBackBrush, r);
                g.DrawString("当前盈亏到今日盈亏高点的差值", FontCommon.ChartTextFont, BrushCommon.ExplanFontBrush, new Point(x + 2, y + 5));
            }
            

            //添加单个委托资金占比 解释弹框
            if (isShowSinglePositionExp) {
                // The offsets build on the first box's values, so this box lands at (120,163) with
                // width 190, whether or not the first box was drawn.
                y = y + 30;
                x = x + 16;
                width += 10;
                var r1 = new Rectangle(x, y, width, higth);
                g.FillRectangle(BrushCommon.ExplanBackBrush, r1);
                g.DrawString("单个标的持仓占总资金的占比限制", FontCommon.ChartTextFont, BrushCommon.ExplanFontBrush, new Point(x + 2, y + 5));
            }
        }

        /// <summary>
        /// A user close only hides the form. The instance and its riskSetEvert subscription stay alive,
        /// so it can be shown again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }
    }
}
