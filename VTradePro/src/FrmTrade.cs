/*
 * Hosts the stock order panel, a form that hands drawing, mouse clicks, symbol searches and
 * position selection to one CmptOrder_Stock component. The component gets a callback that switches
 * this form to a Futures form for a given symbol. The form joins the '*' group and its client size
 * goes back to the default width and height each time it is shown. Double buffering and full
 * redraw on resize are switched on after Init has created the component.
 */
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.UserInfo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro.App_Code.UI.Component.CmptOrder;
using VTradePro.FrmAbstract;

namespace VTradePro
{
    using GALMEZA.Common;
    using GALMEZA.Service;
    using GALMEZA.Service.Model;
    using GALMEZA.Service.Storage;
    using GALMEZA.Service.Trade;
    using GALMEZA.Service.VTrade;
    using GALMEZA.StockLibrary;
    using GALMEZA.UI.Core;
    using GALMEZA.UI.ViewModel;
    using VTradePro.App_Code.Resources;

    /// <summary>
    /// 交易界面
    /// </summary>
    public class FrmTrade : SwitchableFrom, ISearchableFrom
    {
        private CmptOrder_Stock cmptOrder;
        private ISymbolDataService _symbolDataService;
        /// <summary>
        /// Passed to the order component unchanged; the form itself does not read it.
        /// </summary>
        private readonly Global.IClock clock;
        private IContainer components;

        /// <summary>
        /// 交易界面宽度(当前用户分组沉底的订单的Client宽)：256 + 38
        /// </summary>
        public static int DefaultWidth = 294;

        /// <summary>
        /// 交易界面高度(当前用户分组沉底的订单的Client宽)： 281
        /// </summary>
        public static int DefaultHeight = 281;

        /// <summary>
        /// 扩展高度： 345
        /// </summary>
        public static int ExentedHeight = 345;

        public override FormSpecies Species => FormSpecies.Sotck;
        public override FormDomain Domain => FormDomain.OrderPanle;

        /// <summary>
        /// 初始化交易界面
        /// </summary>
        /// <param name="symbolDataService"></param>
        /// <param name="serviceProvider"></param>
        public FrmTrade(ISymbolDataService symbolDataService, Global.IClock clock, IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            MaximizeBox = false;
            InitializeComponent();

            _symbolDataService = symbolDataService;
            this.clock = clock;
            Init();

            SetStyle(ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }
        /// <summary>
        /// 交易界面初始化
        /// </summary>
        private void Init()
        {
            Icon = Icon.FromHandle(ProRes.icon_form_trade.GetHicon());

            // The lambda lets the component ask for a switch to the Futures species with the
            // chosen symbol, passing false as the third argument.
            cmptOrder = new CmptOrder_Stock(this, _symbolDataService, clock, (string symbol) => SwitchAsync(FormSpecies.Futures, symbol, false));

            MinimumSize = new Size(200, 232);
            ClientSize = new Size(DefaultWidth, DefaultHeight);
            // Unlike forms that take a group from saved state, this one is set to the '*' group
            // identifier at creation.
            this.GroupId = '*';

            this.Model.Type = ModelEnum.FormType.OrderForm;

            // Sizing on Shown overrides any client size applied between construction and display,
            // so the panel always opens at 294x281.
            Shown += FrmTrade_Shown;

        }



        private void FrmTrade_Shown(object sender, EventArgs e)
        {
            SetDefaultClientSize();
        }

        public void SetDefaultClientSize()
        {
            ClientSize = new Size(DefaultWidth, DefaultHeight);
        }

        protected override void AddBackground(Graphics g)
        {
            Padding padding = base.ClientPadding;
            // Uses the left, right and top padding but not the bottom, so the component reaches
            // the bottom edge of the client area.
            Rectangle r = new Rectangle(
              padding.Left,
              padding.Top,
              ClientRectangle.Width - padding.Horizontal,
              ClientRectangle.Height - padding.Top);

            cmptOrder.Draw(g, r);

        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The component decides whether the base form sees the click; returning false keeps
            // base handling such as dragging from running.
            if (cmptOrder.OnMouseDown(e))
                base.OnMouseDown(e);
        }

        /// <summary>
        /// Always reports success, whatever the component does with the symbol, since the lookup
        /// happens inside OnSearch.
        /// </summary>
        public Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            cmptOrder.OnSearch(symbol);
            return Task.FromResult(true);
        }

        public void AppEvent_PositionSelected(object sender, PositionEventArgs e)
        {
            cmptOrder.AppEvent_PositionSelected(sender, e);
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
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            Font = new System.Drawing.Font("微软雅黑", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
            Name = "FrmTrade";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "交易";
            ResumeLayout(false);
        }
    }
}
