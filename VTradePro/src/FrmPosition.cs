/*
 * Shows trading information in a form that holds a stock panel and a futures panel and switches
 * between them with two drawn buttons. The current bar type is pushed into both panels and decides
 * which panel is painted, which form type the view model reports, and which button looks focused.
 * The button rectangles are recomputed on every background paint, and mouse-down uses them to keep
 * button clicks away from the base handler. Each panel's table column layout is saved to the form
 * state and restored from it under its own key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static GALMEZA.Control.Bar.BarFactory;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.ViewModel;
using GALMEZA.Service.Market;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.UserInfo;
using VTradePro.FrmAbstract;
using VTradePro.Global;
using VTradePro.UI.Component.CmptTradeInfo;

namespace VTradePro
{
    [AuthorizeFrom]
    public class FrmPosition : StatefulFrom, IModule
    {

        /// <summary>
        /// 股票 ，期货 交易信息组件
        /// </summary>
        private CmptTradeInfoStock cmptTradeInfoStock;
        private CmptTradeInfoFutures cmptTradeInfoFutures;

        /// <summary>
        /// 商品列表键
        /// </summary>
        private DrwButton btnFutures;

        DrwButton btnStock;

        /// <summary>
        /// 商品列表键 矩形
        /// </summary>
        private Rectangle btnFuturesRect;
        /// <summary>
        /// Both rectangles are empty until the first background paint, so before then no click is
        /// treated as a button click.
        /// </summary>
        private Rectangle btnStockRect;

        /// <summary>
        /// Setting the property re-applies the bar type through InitBarType. Assigning the backing
        /// field directly does not.
        /// </summary>
        public BarType BarType
        {
            get => barType;
            set
            {
                barType = value;

                InitBarType();
            }
        }
        private BarType barType;
        private readonly IClock clock;
        private readonly ISymbolDataService symbolDataService;
        private readonly IFuturesMarketService futuresMarketService;
        private readonly IUserInforService userInforService;
        private readonly IServiceProvider service;
        /// <summary>
        /// 构建函数
        /// </summary>
        public FrmPosition(IClock clock, IServiceProvider service, IFuturesMarketService futuresMarketService, ISymbolDataService symbolDataService, IUserInforService userInforService,Func<string,IConditionService> funcFactory)
        {
            InitializeComponent();
            Size = new System.Drawing.Size(788, 298);
            MinimumSize = new System.Drawing.Size(100, 100);
            // Reads the current window style and ORs in WS_POPUP, so the existing style bits are
            // kept.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);

            this.service = service;
            this.symbolDataService = symbolDataService;
            this.futuresMarketService = futuresMarketService;
            this.clock = clock;
            this.userInforService = userInforService;
            // The factory is called once per panel with a different key, so each panel gets its
            // own condition service.
            cmptTradeInfoStock = new CmptTradeInfoStock(this, service, symbolDataService, clock, funcFactory("Stock"), userInforService);
            cmptTradeInfoFutures = new CmptTradeInfoFutures(this, clock, funcFactory("Futures"), futuresMarketService, symbolDataService);

            // Init subscribes the state handlers, and those handlers use both panels, so the
            // panels must exist before this call.
            Init();
        }

        private void Init()
        {
            this.IConImage = App_Code.Resources.ProRes.icon_form_tradeinfo;
            Icon = Icon.FromHandle(App_Code.Resources.ProRes.icon_form_tradeinfo.GetHicon());
            this.GroupId = '*';
            this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.PositionL2Form;

            this.btnFutures = new DrwButton(this) { Text = "期货" };
            this.btnStock = new DrwButton(this) { Text = "港股" };
            Style.SetStyleToButtonAsPosition(btnFutures);
            Style.SetStyleToButtonAsPosition(btnStock);

            btnStock.Click += BtnStock_Click;
            btnFutures.Click += BtnFutures_Click;
            this.StateLoaded += this.FrmPosition_StateLoad;
            this.StateSaving += this.FrmPosition_StateSaving;
        }

        private void FrmPosition_StateSaving(object sender, EventArgs e)
        {
            // Only the column indexes of each table are stored. The load handler reads them back
            // under the same two keys.
            this.State["future_table"] = this.cmptTradeInfoFutures.GetIndex(false);
            this.State["stock_table"] = this.cmptTradeInfoStock.GetIndex(false);
        }

        private void FrmPosition_StateLoad(object sender, EventArgs e)
        {
            // If a key is absent or holds another type, the 'as' cast passes null to ResetTBCol.
            this.cmptTradeInfoFutures.ResetTBCol(
                this.State["future_table"] as Dictionary<string, IEnumerable<int>>);
            this.cmptTradeInfoStock.ResetTBCol(this.State["stock_table"] as Dictionary<string, IEnumerable<int>>);
        }

        private void InitBarType()
        {
            // Both panels receive the bar type even when it is neither of the two handled values.
            cmptTradeInfoStock.barType = this.barType;
            cmptTradeInfoFutures.barType = this.barType;
            // Any other value leaves Model.Type and the button focus as they were.
            switch (barType)
            {
                case BarType.STOCK_HK:
                    Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.PositionL2Form;
                    btnStock.Focused = true;
                    btnFutures.Focused = false;
                    break;
                case BarType.FUTURES_HK:
                    Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.PositionFutureForm;
                    btnStock.Focused = false;
                    btnFutures.Focused = true;
                    break;
            }
        }

        #region 按键刷新消息
        /// <summary>
        /// 股票
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStock_Click(object sender, EventArgs e)
        {
            // Does the same work as setting the BarType property, and also switches which panel is
            // visible.
            cmptTradeInfoStock.SetVisiable(true);
            cmptTradeInfoFutures.SetVisiable(false);
            this.barType = BarType.STOCK_HK;
            this.InitBarType();
        }
        /// <summary>
        /// 期货
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnFutures_Click(object sender, EventArgs e)
        {
            cmptTradeInfoFutures.SetVisiable(true);
            this.barType = BarType.FUTURES_HK;
            this.InitBarType();
            // After the switch: hiding the stock edit boxes repaints the form at once (Mono), and a
            // repaint still on the stock view would show them again.
            cmptTradeInfoStock.SetVisiable(false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press inside either button rectangle stops here. Anywhere else it falls through to
            // the base form handling.
            if (!btnStockRect.Contains(e.Location) && !btnFuturesRect.Contains(e.Location))
            {
                base.OnMouseDown(e);
            }
        }
        #endregion



        #region 绘画器
        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="g"></param>
        protected override void AddBackground(Graphics g)
        {
            // Only the panel matching the bar type is painted. Any other value paints only the
            // buttons.
            switch (barType)
            {
                case BarType.STOCK_HK:
                    cmptTradeInfoStock.Draw(g, this.ClientRectangle);
                    break;
                case BarType.FUTURES_HK:
                    cmptTradeInfoFutures.Draw(g, this.ClientRectangle);
                    break;
            }


            //显示商品切换键
            btnStockRect = new Rectangle(2, 34, 104, 28);
            btnStock.Draw(g, btnStockRect);
            btnFuturesRect = new Rectangle(110, 34, 104, 28);
            btnFutures.Draw(g, btnFuturesRect);
        }
        #endregion


        /// <summary>
        /// Does nothing. This form does its painting in AddBackground.
        /// </summary>
        public void Draw(Graphics g, Rectangle rect) { }

        #region 系统

        protected override void Dispose(bool disposing)
        {
            // Only the component container is disposed here. Everything else is left to the base
            // class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        /// <summary>
        /// Sets only font-based auto scaling, the name and the title. The constructor sets the size
        /// afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmPostion
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FrmPostion";
            this.Text = "交易信息";
            this.ResumeLayout(false);
        }
        #endregion

    }
}
