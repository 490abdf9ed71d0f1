/*
 * Draws a tools panel of five clickable labels, each followed by a one-line description, and opens
 * a tool window when a label is clicked. The constructor builds the labels with GetLabel and wires
 * each one to its own handler; Draw only lays them out. The Ticker, AH and L2_SF windows are
 * resolved from the injected IServiceProvider, and the ping window is created here and kept in
 * _pingDelayForm for reuse. The condition window is reached through the first open FrmBarv4, and
 * each handler catches any exception and logs it through Logger.Singleton instead of letting it
 * reach the UI.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using UI.Style.Common;
using VTradePro.FrmCommon;
using VTradePro.FrmQuant;
using VTradePro.FrmTool;

namespace VTradePro.App_Code.UI.Component.CmptTools
{
    public class CmptToolManage : AModule, IDisposable
    {
        private DrwLabel lbTicker;

        private DrwLabel lbQuantAHFastUp;

        private DrwLabel lbPingDelay;
        private DrwLabel lbL2Sf;
        private DrwLabel lbCondition;

        /// <summary>
        /// Host control that the labels are created on; it is also passed to the base class.
        /// </summary>
        private Control control;
        /// <summary>
        /// Used by the click handlers to resolve window instances.
        /// </summary>
        private readonly IServiceProvider service;

        /// <summary>
        /// Single ping window reused between clicks; it is recreated once the user has closed it.
        /// </summary>
        private VTradePro.FrmTool.PingDelayForm _pingDelayForm;
        private readonly int frmUrlRemarkGap = 10;

        private readonly int frmGap = 15;

        /// <summary>
        /// Description lines that Draw paints under each label, in the same order as the labels.
        /// </summary>
        private readonly string lbTickerRemarkt = "Ticker：同时监控多只股票逐笔成交明细";
        private readonly string lblbQuantAHFastUpRemarkt = "AH股异动监控：监控AH股，A股有主力介入时，提示H股异动信号";
        private readonly string lbPingDelayRemarkt = "测试网络：统计行情、交易延时";


        private readonly string lbL2SfRemarkt = "L2_SF：显示20档行情";
        private readonly string lbConditionRemarkt = "条件单：行情满足条件时自动下单";

        public CmptToolManage(Control control, IServiceProvider service) : base(control)
        {
            this.control = control;
            this.service = service;

            lbTicker = GetLabel("Ticker");
            lbTicker.Click += LbTos_Click;

            lbQuantAHFastUp = GetLabel("AH股异动监控");
            lbQuantAHFastUp.Click += LbQuantAHFastUp_Click;

            lbPingDelay = GetLabel("PingDelay");
            lbPingDelay.Click += LbPingDelay_Click;

            lbL2Sf = GetLabel("L2_SF");
            lbL2Sf.Click += LbL2Sf_Click;

            lbCondition = GetLabel("条件单");
            lbCondition.Click += LbCondition_Click;
        }

        /// <summary>
        /// Restores a minimized window to Normal before showing and focusing it. GetService returns
        /// null when the type isn't registered; the NullReferenceException that follows is caught
        /// and logged.
        /// </summary>
        private void LbQuantAHFastUp_Click(object sender, EventArgs e)
        {
            try
            {
                var frmQuantHk = service.GetService<FrmQuantMain>();
                frmQuantHk.WindowState = FormWindowState.Normal;
                frmQuantHk.Show();
                frmQuantHk.Focus();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"打开量化平台异常:{ex}");
            }
        }

        private void LbTos_Click(object sender, EventArgs e)
        {
            try
            {
                var frmTos = service.GetService<VTradePro.FrmStock.FrmTicker>();
                frmTos.Show();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"打开Ticker异常:{ex}");
            }
        }

        private void LbPingDelay_Click(object sender, EventArgs e)
        {
            try
            {
                // IsDisposed covers a window the user has closed, because a modeless form is
                // disposed on close. In that case a new one replaces it; otherwise the open one is
                // activated.
                if (_pingDelayForm == null || _pingDelayForm.IsDisposed)
                {
                    _pingDelayForm = new PingDelayForm();
                    _pingDelayForm.Show();
                }
                else
                {
                    _pingDelayForm.Activate();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"打开PingDelay异常:{ex}");
            }
        }

        private void LbL2Sf_Click(object sender, EventArgs e)
        {
            try
            {
                var frm = service.GetService<VTradePro.FrmStock.FrmL2Sf>();
                frm.Show();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"打开L2_Sf异常:{ex}");
            }
        }

        /// <summary>
        /// The condition window opens through the bar's ShowCondition, which asks for the trade
        /// login first.
        /// </summary>
        private void LbCondition_Click(object sender, EventArgs e)
        {
            try
            {
                // First throws InvalidOperationException when no FrmBarv4 is open, and the catch
                // only logs it.
                Application.OpenForms.OfType<FrmBarv4>().First().ShowCondition();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"打开条件单异常:{ex}");
            }
        }


        /// <summary>
        /// Every label gets the same font and colour, with EnterColor set equal to ForeColor.
        /// </summary>
        private DrwLabel GetLabel(string txtTicker)
        {
            var drwLb = new DrwLabel(control)
            {
                Text = txtTicker,
                ForeColor = FontColorCommon.CrTableTitleSelect,
                EnterColor = FontColorCommon.CrTableTitleSelect,
                Font = Style.Font18Bold
            };

            drwLb.ForeColor =
                drwLb.EnterColor = FontColorCommon.CrTableTitleSelect;
            return drwLb;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Layout is a single column stacked top to bottom. leftGap doubles as the vertical offset
        /// from a title to its description, and tabHeitMove is the offset from a description to the
        /// next title. Example with rect.Top = 0: Ticker at 40, its description at 70, AH title at
        /// 110, its description at 140, PingDelay title at 180, its description at 210, L2_SF title at 250,
        /// its description at 280, 条件单 title at 320, its description at 350.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            // Besides the vertical steps described above, leftGap also sets the column's x
            // (rect.Left+30), and tabHeitMove sets the first title's y (rect.Top+40).
            var leftGap = 30;
            var tabHeitMove = 40;
            var font = FontCommon.ChartTextFont;
            var fontColor = Color.White;

            var size = g.MeasureString(lbTicker.Text, lbTicker.Font);
            // Each rectangle is the measured text size truncated to int plus 1, so truncating the
            // float size does not leave a box smaller than the text.
            var drawRect = new Rectangle(rect.Left + leftGap, rect.Top + tabHeitMove, (int)size.Width + 1, (int)size.Height + 1);
            
            lbTicker.Draw(g, drawRect);
            size = g.MeasureString(lbTickerRemarkt, font);
            // The description keeps the title's x, so every line starts at the same left edge, and
            // it is centred in a box exactly its own measured size.
            drawRect = new Rectangle(drawRect.X, drawRect.Y + leftGap, (int)size.Width + 1, (int)size.Height + 1);
            // A brush is created and disposed for each description.
            using (var brush = new SolidBrush(fontColor))
            {
                g.DrawString(lbTickerRemarkt, font, brush, drawRect, StringFormats.MiddleCenter);
            }

            size = g.MeasureString(lbQuantAHFastUp.Text, lbQuantAHFastUp.Font);
            // Offsets build on the previous rectangle's Y, so changing one gap shifts every later
            // row.
            drawRect = new Rectangle(drawRect.X, drawRect.Y + tabHeitMove, (int)size.Width + 1, (int)size.Height + 1);
            lbQuantAHFastUp.Draw(g, drawRect);
            size = g.MeasureString(lblbQuantAHFastUpRemarkt, font);

            drawRect = new Rectangle(drawRect.X, drawRect.Y + leftGap, (int)size.Width + 1, (int)size.Height + 1);
            using (var brush = new SolidBrush(fontColor))
            {
                g.DrawString(lblbQuantAHFastUpRemarkt, font, brush, drawRect, StringFormats.MiddleCenter);
            }

            size = g.MeasureString(lbPingDelay.Text, lbPingDelay.Font);
            drawRect = new Rectangle(drawRect.X, drawRect.Y + tabHeitMove, (int)size.Width + 1, (int)size.Height + 1);
            lbPingDelay.Draw(g, drawRect);
            size = g.MeasureString(lbPingDelayRemarkt, font);

            drawRect = new Rectangle(drawRect.X, drawRect.Y + leftGap, (int)size.Width + 1, (int)size.Height + 1);
            using (var brush = new SolidBrush(fontColor))
            {
                g.DrawString(lbPingDelayRemarkt, font, brush, drawRect, StringFormats.MiddleCenter);
            }

            size = g.MeasureString(lbL2Sf.Text, lbL2Sf.Font);
            drawRect = new Rectangle(drawRect.X, drawRect.Y + tabHeitMove, (int)size.Width + 1, (int)size.Height + 1);
            lbL2Sf.Draw(g, drawRect);
            size = g.MeasureString(lbL2SfRemarkt, font);

            drawRect = new Rectangle(drawRect.X, drawRect.Y + leftGap, (int)size.Width + 1, (int)size.Height + 1);
            using (var brush = new SolidBrush(fontColor))
            {
                g.DrawString(lbL2SfRemarkt, font, brush, drawRect, StringFormats.MiddleCenter);
            }

            size = g.MeasureString(lbCondition.Text, lbCondition.Font);
            drawRect = new Rectangle(drawRect.X, drawRect.Y + tabHeitMove, (int)size.Width + 1, (int)size.Height + 1);
            lbCondition.Draw(g, drawRect);
            size = g.MeasureString(lbConditionRemarkt, font);

            drawRect = new Rectangle(drawRect.X, drawRect.Y + leftGap, (int)size.Width + 1, (int)size.Height + 1);
            using (var brush = new SolidBrush(fontColor))
            {
                g.DrawString(lbConditionRemarkt, font, brush, drawRect, StringFormats.MiddleCenter);
            }

        }
    }
}
