/*
 * Shows an annual bill inside a borderless module window by handing all drawing to a
 * CmptAnnualBill component. The constructor first fills the component from the annualBillM the OMS
 * middle Io already holds. It then sends a QueryAnnualBill request, and QueryAnnualBill_Response
 * refills the component with the returned model. AddBackground paints the component into the
 * client area, and OnMouseDown skips the base mouse-down handling when the press lands on the
 * component's login button or its page-change rectangle.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProLoginManage.Model;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.Model.AnnualBill;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VTradePro.App_Code.UI.Component;

namespace VTradePro.FrmStock
{
    /// <summary>
    /// 年度账单
    /// </summary>
    public class FrmAnnualBill : NoBorderForm, IModule
    {
        CmptAnnualBill cmptAnnualBill;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;//OMS中台Io
        private readonly IProOmsMiddleManageServer proOmsMiddleManageServer;//OMS中台服务
        private System.ComponentModel.IContainer components;
        public FrmAnnualBill(IProOmsMiddleServerIo proOmsMiddleServerIo, IProOmsMiddleManageServer proOmsMiddleManageServer)
        {
            InitializeComponent();

            // The component has to exist before the first InitAnnualBillShowStr call below and
            // before the query callback can run.
            cmptAnnualBill = new CmptAnnualBill(this);

            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            this.proOmsMiddleManageServer = proOmsMiddleManageServer;
            // Until the query answers, the component shows whatever model the Io already caches.
            cmptAnnualBill.InitAnnualBillShowStr(this.proOmsMiddleServerIo.annualBillM);

            // Reads the current window style and ORs in WS_POPUP, so every other style bit is
            // kept.
            GALMEZA.UI.Core.Win32.SetWindowLong(Handle, GALMEZA.UI.Core.Win32.GWL_STYLE, GALMEZA.UI.Core.Win32.GetWindowLong(Handle, GALMEZA.UI.Core.Win32.GWL_STYLE) | GALMEZA.UI.Core.Win32.WS_POPUP);

            Desc = Name = ("年度账单");
            // Overrides the 800x450 client size set in InitializeComponent; this only works
            // because InitializeComponent runs first.
            ClientSize = new System.Drawing.Size(750, 620);
            IConImage = VTradePro.App_Code.Resources.ProRes.annual_bill_frm;
            Icon = System.Drawing.Icon.FromHandle(VTradePro.App_Code.Resources.ProRes.annual_bill_frm.GetHicon());
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;

            // The request goes out last, after cmptAnnualBill and both services are set, because
            // the response handler writes into cmptAnnualBill.
            this.proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.QueryAnnualBill, string.Empty, QueryAnnualBill_Response);
        }
        private void BtnOpenAnnualBill_ClickAsync(object sender, EventArgs e)
        {

        }
        private void QueryAnnualBill_Response(object obj1, object obj2)
        {
            try
            {
                // If obj2 is not an AnnualBillM, the as cast yields null and that null goes
                // straight to the component; any exception is logged and not rethrown.
                var annualBillM = obj2 as AnnualBillM;
                this.cmptAnnualBill.InitAnnualBillShowStr(annualBillM);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("处理年度账单回报异常:{0}", ex));
            }
        }

        //点击登录按钮或翻页区域时不走拖拽
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The cast to AModule exposes ClientRectangle, and both rectangles are tested against
            // the press point in form client coordinates.
            if (((AModule)cmptAnnualBill.btnLogin).ClientRectangle.Contains(e.Location) ||
                cmptAnnualBill.clickChangePageRct.Contains(e.Location))
            {
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void AddBackground(Graphics g)
        {
            // Insets the drawing area 2 px on each side, 38 px at the top and 20 px at the bottom;
            // at 750x620 it draws into (2, 38, 746, 562).
            this.cmptAnnualBill.Draw(g, new Rectangle(2, 38, ClientSize.Width - 4, ClientSize.Height - 58));
        }

        public void Draw(Graphics g, Rectangle rect)
        {

        }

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "年度账单";
        }
    }
}
