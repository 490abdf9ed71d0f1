/*
 * Hosts a futures order panel in a switchable form: a CmptOrder_Futures component does the
 * drawing, mouse handling, symbol search and app-event handling, while the form supplies icon,
 * size and lifecycle. Init builds the component before InitializeComponent runs and gives it a
 * callback that switches this form to FormSpecies.Sotck for a symbol. Painting goes through
 * AddBackground, which hands the padded client area to the component. The component is
 * unsubscribed when a close is not cancelled, and again on dispose.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market;
using GALMEZA.Service.Storage;
using GALMEZA.UI.ViewModel;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.CmptOrder;
using VTradePro.FrmAbstract;
using static VTradePro.FrmAbstract.SwitchableFrom;

namespace VTradePro
{
    public class FrmTradeFutures : SwitchableFrom,ISearchableFrom
    {
        /// <summary>
        /// Default client size, applied in Init and again when the form is shown.
        /// </summary>
        public static int DefaultWidth = 294;
        public static int DefaultHeight = 258;
        public static int ExtendHeight = 465;
        private CmptOrder_Futures cmptOrder;
        private ISymbolDataService _symbolDataService;
        private readonly IFuturesMarketService futuresMarketService;
        private System.ComponentModel.IContainer components;

        public override FormSpecies Species
        {
            get
            {
                return FormSpecies.Futures;
            }
        }

        public override FormDomain Domain
        {
            get
            {
                return FormDomain.OrderPanle;
            }
        }

        public FrmTradeFutures(ISymbolDataService symbolDataService,IFuturesMarketService futuresMarketService, IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _symbolDataService = symbolDataService;
            this.futuresMarketService = futuresMarketService;
            

            // Init runs first so cmptOrder exists before the designer setup, since AddBackground
            // and OnMouseDown use it without a null check.
            Init();
            InitializeComponent();
            MaximizeBox = false;

            // ResizeRedraw repaints the whole form on every resize, so the component is redrawn
            // into the new rectangle.
            SetStyle(ControlStyles.ResizeRedraw, true);
            Invalidate();
        }

        private void Init()
        {
            Icon = System.Drawing.Icon.FromHandle(ProRes.icon_form_trade.GetHicon());

            // The component calls this to switch the form to FormSpecies.Sotck for the given
            // symbol, passing false as the last argument.
            cmptOrder = new CmptOrder_Futures(this, _symbolDataService, futuresMarketService, (symbol) =>
            {
                return SwitchAsync(FormSpecies.Sotck, symbol, false);
            });

            this.MinimumSize = new System.Drawing.Size(200, 200);
            ClientSize = new Size(DefaultWidth, DefaultHeight);
            GroupId = '*';

            Model.Type = ModelEnum.FormType.OrderFutureForm;
            BackColor = global::UI.Style.Common.ColorCommon.CrFormBack;
            Shown += FrmTradeFutures_Shown;
        }

        private void FrmTradeFutures_Shown(object sender, EventArgs e)
        {
            // Reapplies the default size once the form is on screen, replacing any size set
            // between construction and display.
            SetDefaultClientSize();
        }

        /// <summary>
        /// 设置用户区域为默认大小
        /// </summary>
        public void SetDefaultClientSize()
        {
            ClientSize = new Size(DefaultWidth, DefaultHeight);
        }


        #region 窗体UI绘制
        protected override void AddBackground(System.Drawing.Graphics g)
        {
            var padding = ClientPadding;

            // Width drops both side paddings but height drops only the top one, so the area
            // reaches the bottom edge; for a 294x258 client with padding 4 all round this gives
            // (4, 4, 286, 254).
            Rectangle rectangle = new Rectangle(padding.Left, padding.Top, ClientRectangle.Width - padding.Horizontal, ClientRectangle.Height - padding.Top);
            cmptOrder.Draw(g, rectangle);
        }


        #endregion

        #region 鼠标事件
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The base handler runs only when the component returns true for the click.
            if (this.cmptOrder.OnMouseDown(e))
            {
                base.OnMouseDown(e);
            }
        }

        #endregion

    

        /// <summary>
        /// 跳转股票（股票表格新建交易单窗口）
        /// </summary>
        /// <param name="symbol"></param>
        public void Search(string symbol)
        {
            cmptOrder.OnSearch(symbol);
        }

        /// <summary>
        /// 跳转股票
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            // Completes synchronously and always reports true; groupChange is not used.
            cmptOrder.OnSearch(symbol);
            return Task.FromResult(true);

        }

    
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // A cancelled close returns early, so the component keeps its subscriptions.
            if (e.Cancel)
            {
                return;
            }
            this.cmptOrder.Unsubscribe();
        }

        public void AppEvent_Lv2StockSelected(object sender, StockTradeEventArgs e)
        {
            // Forwards the level-2 selection to the component's futures handler.
            cmptOrder.AppEvent_Lv2FuturesSelected(sender, e);
        }

        public void AppEvent_PositionSelected(object sender, PositionEventArgs e)
        {
            cmptOrder.AppEvent_PositionSelected(sender, e);
        }




        public void AppEvent_StockChange(object sender, StringEventArgs e)
        {
            cmptOrder.AppEvent_StockChange(sender, e);
        }


        protected override void Dispose(bool disposing)
        {
            // Runs even when disposing is false; the null check covers a dispose before Init
            // assigned cmptOrder.
            cmptOrder?.Unsubscribe();
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmTradeFutures
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "FrmTradeFutures";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "交易";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
