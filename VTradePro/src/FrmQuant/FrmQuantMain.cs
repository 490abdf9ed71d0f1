/*
 * Hosts a CmptQuantMain component on a form, draws it as the whole background and refreshes it
 * whenever quant strategy data arrives from the OMS middle layer. The constructor subscribes to
 * omsMiddleResponseEvent and sends one ReqQuantStrategy request whose reply callback is passed in.
 * The reply callback and any QueryQuantStrategy event both reach HandleQuantStrategy, which
 * updates the component on the UI thread under a lock and repaints. Clicks on the strategy tab
 * button show or hide the listBoxSet menu, and a cell click in that menu opens a FrmQuantSet
 * window centred over this form. Closing the form removes the event subscription.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using VTradePro.App_Code.UI.Component.CmptQuant;
using VTradePro.FrmAbstract;
using GALMEZA.UI.Core;
using GALMEZA.Service.Model;
using GALMEZA.UI.Core.Forms;
using GALMEZA.Service.ProLoginManage.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Common.Logs;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.UI.Core.ExtendEventArgs;

namespace VTradePro.FrmQuant
{
    /// <summary>
    /// 一键量化
    /// </summary>  
    public class FrmQuantMain : StatefulFrom, IModule
    {
        /// <summary>
        /// Created in the constructor with this form, the service provider and the data cache
        /// server; it does the drawing and keeps the strategy display state.
        /// </summary>
        private CmptQuantMain cmptQuantMain;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;
        private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        private readonly IProOmsMiddleManageServer proOmsMiddleManageServer;
        private readonly IServiceProvider service;
        /// <summary>
        /// Serialises HandleQuantStrategy, which can be entered from both the request callback and
        /// the response event.
        /// </summary>
        private object handleQuantStrategyObj = new object();
        /// <summary>
        /// Reused while it is still open; a fresh instance is fetched when it is null, hidden or
        /// disposed.
        /// </summary>
        private FrmQuantSet frmQuantSet;
        private IContainer components;

        public FrmQuantMain(IServiceProvider service, IProOmsMiddleManageServer proOmsMiddleManageServer, IProOmsMiddleServerIo proOmsMiddleServerIo, IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer)
        {
            InitializeComponent();
            this.service = service;
            this.proOmsMiddleManageServer = proOmsMiddleManageServer;
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;

            /////////// 控件设置 
            IConImage = App_Code.Resources.ProRes.icon_form_tradeinfo;
            Icon = Icon.FromHandle(App_Code.Resources.ProRes.icon_form_tradeinfo.GetHicon());
            // Set after InitializeComponent, so this title replaces the one assigned there.
            Text = "AH异动监控";
            Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.QuantForm;
            cmptQuantMain = new CmptQuantMain(this, service, proOmsMiddleDataCacheServer);

            // Removed again in FrmL2_FormClosed, so the shared IO service stops calling into a
            // closed form.
            proOmsMiddleServerIo.omsMiddleResponseEvent += ProOmsMiddleServerIo_OmsMiddleResponseEvent;
            FormClosed += FrmL2_FormClosed;
            MouseClick += FrmQuant_MouseClick;
            // The reply goes to QueryQuantStrategy_Response, which ignores both arguments and
            // simply re-runs HandleQuantStrategy.
            this.proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.ReqQuantStrategy, string.Empty, new Action<object, object>(QueryQuantStrategy_Response));

            cmptQuantMain.listBoxSet.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Select>>(listBoxSet_CellMouseClick);
        }

        void listBoxSet_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            // Cell clicks only count while the settings menu is shown.
            if (!cmptQuantMain.listBoxSet.Visible)
                return;

            if (frmQuantSet == null || !frmQuantSet.Visible || frmQuantSet.IsDisposed)
            {
                frmQuantSet = service.GetService<FrmQuantSet>();
            }
            frmQuantSet.WindowState = FormWindowState.Normal;
            frmQuantSet.StartPosition = FormStartPosition.CenterParent;
            // Centres by hand on this form: a form at (100,100) sized 800x450 and a 300x200 window
            // give (100+250, 100+125) = (350,225).
            frmQuantSet.Location = new Point(Location.X + (Width - frmQuantSet.Width) / 2, Location.Y + (Height - frmQuantSet.Height) / 2);
            frmQuantSet.Show();
            frmQuantSet.Focus();
        }

        private void FrmQuant_MouseClick(object sender, MouseEventArgs e)
        {
            // A right-click inside the strategy tab button shows the menu and a left-click hides
            // it. Any other button there leaves it unchanged, and any click outside the button
            // hides it.
            if(cmptQuantMain.btnTabStrategy.ClientRectangle.Contains(e.Location))
            {
                if(e.Button == MouseButtons.Right)
                {
                    cmptQuantMain.listBoxSet.Visible = true;
                }
                else if(e.Button == MouseButtons.Left)
                {
                    cmptQuantMain.listBoxSet.Visible = false;
                }
            }
            else
            {
                cmptQuantMain.listBoxSet.Visible = false;
            }
        }

        private void QueryQuantStrategy_Response(object arg1, object arg2)
        {
            HandleQuantStrategy();
        }

        private void FrmL2_FormClosed(object sender, FormClosedEventArgs e)
        {
            proOmsMiddleServerIo.omsMiddleResponseEvent -= ProOmsMiddleServerIo_OmsMiddleResponseEvent;
        }

        private void ProOmsMiddleServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            try
            {
                // The sender carries the request type as text. A non-numeric value makes int.Parse
                // throw, which is caught and logged below.
                int type = int.Parse(sender.ToString());
                // Only QueryQuantStrategy responses trigger a refresh; every other type is
                // ignored.
                if (type == (int)OmsMiddleRequestType.QueryQuantStrategy)
                {
                    HandleQuantStrategy();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"处理沽空标识异常:{ex}");
            }
        }

        private void HandleQuantStrategy()
        { 
            lock (handleQuantStrategyObj)
            {
                // On the UI thread the update runs directly. Otherwise Invoke marshals it and
                // blocks this caller until the UI thread has run it, so Invalidate follows the
                // finished update.
                if (!InvokeRequired)
                {
                    cmptQuantMain.HandleQuantStrategy();
                    Invalidate();
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        cmptQuantMain.HandleQuantStrategy();
                    }));
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The component paints over the full client rectangle; the public Draw method below does
        /// nothing.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            cmptQuantMain.Draw(g, ClientRectangle);
        }

        public void Draw(Graphics g, Rectangle rect)
        { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "FrmQuantMain";
        }
    }
}
