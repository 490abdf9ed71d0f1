/*
 * Shows popup alerts for AH speed-up strategy pushes and keeps them stacked at the bottom-left of
 * the primary screen's working area. The constructor loads saved alert settings and subscribes to
 * the middle-server response event. On a PushSelfStrategy response, the first cached strategy
 * result goes to HandleFrmByNewStrategy, which trims old alerts, restacks the rest and opens a new
 * one on the UI thread. A background timer closes alerts shown past the configured time and
 * restacks the others, under the same lock as the push path.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.QuantModel;
using GALMEZA.Service.Storage.Quant;
using GALMEZA.UI.Core;
using System;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using VTradePro.FrmStock;

namespace VTradePro.App_Code.UI.Component.CmptQuant
{
    public class QuantAHWarn : AModule, IDisposable
    {
        private readonly Control control;
        private readonly IServiceProvider service;
        private readonly GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage.IProOmsMiddleManageServer proOmsMiddleManageServer;
        private readonly GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer.IProOmsMiddleServerIo proOmsMiddleServerIo;
        private readonly GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        private readonly GALMEZA.Service.Storage.Quant.IQuantFrmSetService quantFrmSetService;

        /// <summary>
        /// Runs RefrushCloseWarnFrm on thread-pool threads, so every form change it makes goes
        /// through control.Invoke.
        /// </summary>
        private readonly System.Threading.Timer timer;


        public QuantAHWarn(
            Control control,
            IServiceProvider service,

            GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage.IProOmsMiddleManageServer proOmsMiddleManageServer,
            GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer.IProOmsMiddleServerIo proOmsMiddleServerIo,
            GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer,
            GALMEZA.Service.Storage.Quant.IQuantFrmSetService quantFrmSetService) : base(control)
        {
            this.control = control;
            this.service = service;
          
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            this.quantFrmSetService = quantFrmSetService;
            // 读取已保存的异动设置, 否则在打开设置窗口之前不弹窗
            quantFrmSetService.InitData(GALMEZA.Service.Market.StockMarket.HsLogin.Instance.Account);
            proOmsMiddleServerIo.omsMiddleResponseEvent += ProOmsMiddleServerIo_OmsMiddleResponseEvent;
            this.proOmsMiddleManageServer = proOmsMiddleManageServer;

            // First tick comes 5000 ms after construction, then one every 3000 ms.
            timer = new System.Threading.Timer(RefrushCloseWarnFrm, this, 5000, 3000);
        }
        /// <summary>
        /// Shared by the timer callback and HandleFrmByNewStrategy, so closing, restacking and
        /// showing never interleave and popLocationY stays consistent between restacking and
        /// showing.
        /// </summary>
        object lockFrmStrategyWarn = new object();
        /// <summary>
        /// 刷新弹窗整理
        /// </summary>
        /// <param name="state"></param>
        private void RefrushCloseWarnFrm(object state)
        {
            try
            {
                lock (lockFrmStrategyWarn)
                {
                    // Expired alerts are closed first so the restack below only counts alerts
                    // still on screen.
                    CloseShowMoreTimeFrm();
                    SetFrmStrategyWarnLocation();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"{ex}");
            }

        }
        /// <summary>
        /// 关闭显示时长过了的窗体
        /// </summary>
        private void CloseShowMoreTimeFrm()
        {
            if (quantFrmSetService.GetQuantWarnSetByQuantType(QuantType.AhSpeedUp, out QuantWarnSet quantWarnSet))
            {
                // A value of zero or less turns timed closing off.
                if (quantWarnSet.showQuantFrmPeriodMin > 0)
                {
                    // A copy is walked, because closing an alert removes it from OpenForms.
                    foreach (Form item in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (item is FrmStrategyWarn frmStrategyWarn)
                        {
                            // Elapsed time is truncated to whole seconds and compared with the
                            // setting. For example, with a setting of 10, an alert shown 10.9 s
                            // ago gives 10, which is not greater, so it stays; at 11 s it closes.
                            if ((int)(DateTime.Now - frmStrategyWarn.startShowFrmTime).TotalSeconds > quantWarnSet.showQuantFrmPeriodMin && frmStrategyWarn.Visible && !frmStrategyWarn.IsDisposed)
                            {
                                CloseFrmStrategyWarn(frmStrategyWarn);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 窗体从上到下依次排列
        /// </summary>
        int popLocationY;
        private void SetFrmStrategyWarnLocation()
        {
            // Reset on every pass. Each visible alert adds 120 before it is placed, so with a
            // working-area bottom of 1040 the alerts found in order get Y = 920, 800, 680 and so
            // on.
            popLocationY = 0;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i] is FrmStrategyWarn frmStrategyWarn)
                {
                    if (frmStrategyWarn.Visible && !frmStrategyWarn.IsDisposed)
                    {
                        popLocationY += 120;
                        UpdataFrmStrategyWarnLocation(frmStrategyWarn);
                    }
                    else
                    {
                        // Hidden or disposed alerts are closed instead of counted, so they leave
                        // no gap in the stack.
                        CloseFrmStrategyWarn(frmStrategyWarn);
                    }
                }
            }
        }
        private void UpdataFrmStrategyWarnLocation(FrmStrategyWarn frmServerStatus)
        {
            // The timer path arrives off the UI thread and takes the Invoke branch. Invoke blocks
            // until the move is done, so popLocationY still holds this alert's slot when the
            // lambda reads it.
            if (!control.InvokeRequired)
            {
                var locationX = Screen.PrimaryScreen.WorkingArea.Left;
                var locationY = Screen.PrimaryScreen.WorkingArea.Bottom - popLocationY;
                frmServerStatus.Location = new Point(locationX, locationY);
                frmServerStatus.Invalidate();
            }
            else
            {
                control.Invoke(new Action(() =>
                {
                    var locationX = Screen.PrimaryScreen.WorkingArea.Left;
                    var locationY = Screen.PrimaryScreen.WorkingArea.Bottom - popLocationY;
                    frmServerStatus.Location = new Point(locationX, locationY);
                    frmServerStatus.Invalidate();
                }));
            }
        }
        /// <summary>
        /// Walks OpenForms from the end backward and counts alerts. At the fourth alert found, it
        /// closes that one and stops, so at most one alert is closed per call. With three alerts
        /// open, none is closed.
        /// </summary>
        private void CloseMoreCountFrm()
        {
            int start = 0;
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                if (Application.OpenForms[i] is FrmStrategyWarn frmStrategyWarn)
                {
                    start += 1;
                    if (start >= 4)
                    {
                        CloseFrmStrategyWarn(frmStrategyWarn);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Close always goes through control.Invoke, so both the timer path and the push path can
        /// call this.
        /// </summary>
        private void CloseFrmStrategyWarn(FrmStrategyWarn frmServerStatus)
        {
            control.Invoke(new Action(() =>
            {
                frmServerStatus.Close();
            }));
        }

        /// <summary>
        /// 处理弹出异动
        /// </summary>
        /// <param name="newStrategy"></param>
        public void HandleFrmByNewStrategy(GALMEZA.Service.ProOmsMiddle.Model.Strategy.StrategyResoult newStrategy)
        {
            lock (lockFrmStrategyWarn)
            {
                try
                {
                    // If alerts for AhSpeedUp are switched off in the saved settings, nothing is
                    // trimmed, moved or shown.
                    if (quantFrmSetService.CheckShowQuantWarnFrmByQuantType(QuantType.AhSpeedUp))
                    {

                        // The order matters. Trimming and restacking first leave popLocationY at
                        // the top of the current stack, and the new alert is placed one slot above
                        // it.
                        CloseMoreCountFrm();
                        SetFrmStrategyWarnLocation();
                        if (!control.InvokeRequired)
                        {
                            ShowFrmStrategyWarn(newStrategy);
                        }
                        else
                        {
                            control.Invoke(new Action(() =>
                            {
                                ShowFrmStrategyWarn(newStrategy);
                            }));

                        }

                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"显示量化异动异常:{ex}");

                }
            }
        }
        private void ShowFrmStrategyWarn(GALMEZA.Service.ProOmsMiddle.Model.Strategy.StrategyResoult newStrategy)
        {
            var frmStrategyWarn = new FrmStrategyWarn(service, newStrategy);
            var locationX = Screen.PrimaryScreen.WorkingArea.Left;
            // For example, with two visible alerts popLocationY is 240, so the new alert goes at
            // the working-area bottom minus 360, directly above them.
            var locationY = Screen.PrimaryScreen.WorkingArea.Bottom - (popLocationY + 120);
            frmStrategyWarn.Location = new Point(locationX, locationY);

            frmStrategyWarn.Show();
        }

        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ProOmsMiddleServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            // Exceptions are logged rather than rethrown, so a bad push cannot escape this
            // handler.
            try
            {
                // The sender carries the response type and is cast to it. A sender of any other
                // type throws, and the exception is logged.
                if ((GALMEZA.Service.ProOmsMiddle.Model.OmsMiddleResponseType)sender == GALMEZA.Service.ProOmsMiddle.Model.OmsMiddleResponseType.PushSelfStrategy)
                {
                    // The first cached entry is taken as the newest strategy. If the cache list is
                    // null, null is passed on.
                    var lastStrategy = proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas?.FirstOrDefault();
                    HandleFrmByNewStrategy(lastStrategy);
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"触发新策略弹窗提示异常:{ex}");

            }
        }

        /// <summary>
        /// Releases nothing.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Paints nothing; the module has no drawn surface of its own.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
        }
    }
}
