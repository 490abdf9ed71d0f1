/*
 * Pops up a small topmost, borderless alert for a strategy result, drawing its stock code in red.
 * Below the code, three drawn labels each open a window resolved from the service provider: an L2
 * view, a TOS view and a chart. Each window is then searched for the same code. Mouse presses on
 * the labels are not passed to the base form. Closing the form disposes it.
 */
#region Using Directives

using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Service.ProOmsMiddle.Model.Strategy;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Resources;
using static GALMEZA.UI.Core.Style;
using System;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.FrmCommon;

#endregion

namespace VTradePro.FrmStock
{
    public partial class FrmStrategyWarn : GALMEZA.UI.Core.Forms.NoBorderForm
    {
        #region 基础属性方法
        protected override bool IsNeedDescICon => false;
		/// <summary>
		/// 启动时间
		/// </summary>
		public DateTime startShowFrmTime { get; set; }
        #endregion
        private DrwLabel lbOpenL2;
        private DrwLabel lbOpenTos;
        private DrwLabel lbOpenKline;
        StrategyResoult strategyResoult;
        private readonly IServiceProvider service;
        string bodyString = "";
        public FrmStrategyWarn(IServiceProvider service, StrategyResoult strategyResoult)
        {
            this.InitializeComponent();
            this.service = service;
            this.strategyResoult = strategyResoult;
            this.Icon = Icon.FromHandle(CoreRes.icon_popFrm.GetHicon());
            IConImage = CoreRes.icon_popFrm;

            // Records when this alert was created, exposed through the public property.
            startShowFrmTime = DateTime.Now;
            this.Desc = "异动信号";
            this.Text = "异动信号";
            // A null stock code is drawn as an empty string.
            bodyString = strategyResoult.stockCode ?? "";
            this.TopMost = true;
            this.BackColor = ColorTranslator.FromHtml("#FFE0E5EC");
            ClientSize = new Size(236, 120);
            MinimumSize = new Size(100, 100);
            MinimizeBox = false;
            MaximizeBox = false;
            // Reading Handle creates the window handle here. OR-ing WS_POPUP keeps the current
            // style bits.
            Win32.SetWindowLong(base.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(base.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            InitLable();
        }
        private void InitLable()
        {
            this.lbOpenL2 = this.GetLb();
            this.lbOpenL2.Text = "打开L2";
            this.lbOpenL2.Click += lbOpenL2_Click;
            this.lbOpenTos = this.GetLb();
            this.lbOpenTos.Text = "打开TOS";
            this.lbOpenTos.Click += lbOpenTos_Click;
            this.lbOpenKline = this.GetLb();
            this.lbOpenKline.Text = "打开K线";
            this.lbOpenKline.Click += lbOpenKline_Click;
        }

        private async void lbOpenL2_Click(object sender, EventArgs e)
        {
            // GetService returns null when FrmL2 is not registered, so Show would then throw. The
            // window is shown before the search is awaited. The next two handlers follow the same
            // steps.
            var frm = this.service.GetService<FrmL2>();
            frm.Show();
            await frm.SearchAsync(strategyResoult.stockCode, false);
        }

        private async void lbOpenTos_Click(object sender, EventArgs e)
        {
            var frm = this.service.GetService<FrmTos>();
            frm.Show();
            await frm.SearchAsync(strategyResoult.stockCode, false);
        }
        private async void lbOpenKline_Click(object sender, EventArgs e)
        {
            var frm = this.service.GetService<FrmChart>();
            frm.Show();
            await frm.SearchAsync(strategyResoult.stockCode, false);
        }
      


        private DrwLabel GetLb()
        {
            return new DrwLabel(this)
            {
                ForeColor = ColorCommon.CrTableSelected,
                Font = FontCommon.FormTitleFontBold
            };
        }
        /// <summary>
        /// A press only reaches the base handler when it falls outside all three labels'
        /// rectangles. Clicking a label therefore triggers only that label's Click.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!this.lbOpenL2.ClientRectangle.Contains(e.Location) && 
                !this.lbOpenTos.ClientRectangle.Contains(e.Location) &&
                !this.lbOpenKline.ClientRectangle.Contains(e.Location)
                )
            {
                base.OnMouseDown(e);
            }
        }
       
       /// <summary>
       /// The code is drawn at (70,40). The labels sit in one row at y 78, each 62x20 with a
       /// 10-pixel gap: x 14, then 14+10+62 = 86, then 14+2·72 = 158.
       /// </summary>
       protected override void AddBackground(Graphics g)
        {
            using (var b = new SolidBrush(Color.Red))
            {
                g.DrawString(bodyString, FontCommon.TextFontBigBold, b, 70, 40);
            }
            var x = 14;
            var y =78;
            var listH = 10;
            var listHeight = 20;
            var listW = 62;
            lbOpenL2.Draw(g, new Rectangle(x, y, listW, listHeight));
            lbOpenTos.Draw(g, new Rectangle(x + listH+ listW, y, listW, listHeight));
            lbOpenKline.Draw(g, new Rectangle(x + 2 * (listH + listW), y, listW, listHeight));
        }

        /// <summary>
        /// Disposes the form, calls Close, and forces a garbage collection. The base OnFormClosed
        /// is not called.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this.Dispose();
            this.Close();
            GC.Collect();
        }
    }
}
