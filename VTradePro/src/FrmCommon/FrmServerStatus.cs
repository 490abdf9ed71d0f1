/*
 * Shows a topmost, borderless popup with the connection state of the market service and the trade
 * service. Each status setter acts only when the value changes. It refreshes the shared title and
 * body through UpdataConnectText, swaps that service's label text and icon, and invalidates just
 * the label and the icon rectangle. The TradeType setter rebuilds the label prefixes.
 * AddBackground paints all parts and records the icon rectangles that the setters invalidate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VTradePro.FrmAbstract;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.Controls;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code;
using GALMEZA.Service;
using GALMEZA.Service.VTrade;

namespace VTradePro.FrmCommon
{
    /// <summary>
    /// 启动连接服务
    /// </summary>
    public class FrmServerStatus : NoBorderForm
    {
        private DrwLabel lbTitle;

        private DrwLabel lbBody;

        private DrwLabel lbMarket;

        private DrwLabel lbTrade;

        private Image imageMarket;

        private Image imageTrade;

        //图片绘制区域
        private Rectangle marketImageRect;

        //图片绘制区域
        private Rectangle tradeImageRect;

        /// <summary>
        /// Null until TradeType is assigned, so strings built from it before then carry no prefix.
        /// </summary>
        public string tradeTypeDesc;

        public string maketDescPre;

        public string tradeDescPre;

        public bool MarketConnectStatus
        {
            get { return marketConnectStatus; }
            set
            {
                // Reads as (!current) == value, so it is true only when the value changes: with
                // current true and value false, !true == false holds, so the update runs. Repeated
                // identical reports are ignored.
                if (!marketConnectStatus == value)
                {
                    marketConnectStatus = value;
                    // Called after the field is stored so the combined title reflects the new pair
                    // of states.
                    UpdataConnectText();
                    if (marketConnectStatus)
                    {
                        lbMarket.Text = maketDescPre + "已连接";
                        imageMarket = ProRes.icon_connect_true;
                    }
                    else
                    {
                        lbMarket.Text = maketDescPre + "已断开";
                        imageMarket = ProRes.icon_connect_false;
                    }
                    //重绘下状态
                    lbMarket.Invalidate();
                    // Repaints only the 28x28 icon area; the label invalidates itself on the line
                    // above.
                    this.Invalidate(marketImageRect);
                }
            }
        }

        public bool TradeConnectStatus
        {
            get { return tradeConnectStatus; }
            set
            {
                if (!tradeConnectStatus == value)
                {
                    tradeConnectStatus = value;
                    UpdataConnectText();
                    if (tradeConnectStatus)
                    {
                        lbTrade.Text = tradeDescPre + "已连接";
                        imageTrade = ProRes.icon_connect_true;
                    }
                    else
                    {
                        lbTrade.Text = tradeDescPre + "已断开";
                        imageTrade = ProRes.icon_connect_false;
                    }
                    //重绘下状态
                    lbTrade.Invalidate();
                    // Same partial repaint for the trade icon.
                    this.Invalidate(tradeImageRect);
                }
            }
        }

        /// <summary>
        /// Three outcomes: both connected, both disconnected, or exactly one down. The mixed case
        /// shares the waiting message with the all-down case but has its own title.
        /// </summary>
        private void UpdataConnectText()
        {
            if (marketConnectStatus && tradeConnectStatus)
            {
                lbTitle.Text = "服务已连接";
                lbBody.Text = "我们已为您重新连接成功";
            }
            else
            if (!marketConnectStatus && !tradeConnectStatus)
            {
                lbTitle.Text = "服务已断开";
                lbBody.Text = "我们正在努力重新连接,请耐心等待...";

            }
            else
            {
                lbTitle.Text = "服务已断连";
                lbBody.Text = "我们正在努力重新连接,请耐心等待...";
            }
            //重绘下状态
            lbTitle.Invalidate();
            lbBody.Invalidate();
        }

        public TradeType TradeType {
            get { return tradeType; }
            set
            {
                tradeType = value;
                // Any value other than default(TradeType) selects the futures label; the default
                // value selects the Hong Kong stock label.
                tradeTypeDesc = tradeType != default(TradeType) ? "期货": tradeTypeDesc = "港股";
                this.Text = tradeTypeDesc + "连接服务";
                maketDescPre = tradeTypeDesc + "行情服务：";
                tradeDescPre = tradeTypeDesc + "交易服务：";

                // Resets both status lines to the connected text no matter what the flags and
                // icons currently show.
                lbMarket.Text = maketDescPre + "已连接";
                lbTrade.Text = tradeDescPre + "已连接";

            }
        }
        
        /// <summary>
        /// Public backing fields; writing them directly skips the label, icon and repaint updates
        /// that the properties perform.
        /// </summary>
        public bool tradeConnectStatus;

        public bool marketConnectStatus;

        public TradeType tradeType;

        private IContainer components;

        protected override bool IsNeedDescICon => false;

        public FrmServerStatus()
        {
            TopMost = true;

            InitializeComponent();
            this.BackColor = ColorTranslator.FromHtml("#FFE0E5EC");
            this.ClientSize = new Size(436, 150);
            this.MinimumSize = new Size(100, 100);
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            // Adds WS_POPUP to the current style; reading Handle forces handle creation here.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, (Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP));

            lbTitle = new DrwLabel(this);
            lbTitle.Text = "服务已连接";
            lbTitle.ForeColor = ColorTranslator.FromHtml("#FF222222");
            lbTitle.Font = global::UI.Style.Common.FontCommon.FormTitleFontBold;

            lbBody = new DrwLabel(this);
            lbBody.Text = "我们已为您重新连接成功";
            lbBody.ForeColor = ColorTranslator.FromHtml("#FF222222");
            lbBody.Font = global::UI.Style.Common.FontCommon.TextFontBig;

            // tradeTypeDesc is still null at this point, so these prefixes hold only the service
            // names until TradeType is set.
            maketDescPre = tradeTypeDesc + "行情服务：";
            lbMarket = CreateLbStatus(maketDescPre);
            tradeDescPre = tradeTypeDesc + "交易服务：";
            lbTrade = CreateLbStatus(tradeDescPre);

            // Starts as fully connected to match the initial texts and icons, so the first false
            // assignment to either property registers as a change.
            tradeConnectStatus = true;
            marketConnectStatus = true;
            imageMarket = ProRes.icon_connect_true;
            imageTrade = ProRes.icon_connect_true;
            base.DescBackColor = Color.Empty;
        }

        private DrwLabel CreateLbStatus(string ServerType)
        {
            var lbStatus = new DrwLabel(this);
            lbStatus.Text = ServerType + "已连接";
            lbStatus.ForeColor = ColorTranslator.FromHtml("#FF555555");
            lbStatus.Font = global::UI.Style.Common.FontCommon.TextFontBig;
            return lbStatus;
        }

        protected override void AddBackground(Graphics g)
        {
            using (var brush = new SolidBrush(ColorTranslator.FromHtml("#FFFFFFFF")))
            {
                // Height 300+36+100 = 436 reaches far past the 150-high client, so the white fill
                // covers everything below y 41.
                g.FillRectangle(brush, new Rectangle(0, 41, 434, 300+36+100));
            }
            lbTitle.Draw(g, new Rectangle(20, 10, 80, 21));
            lbBody.Draw(g, new Rectangle(20, 61, 260, 19));


            // Each label starts 10 px right of its 28 px icon (20+28+10 = 58, 238+28+10 = 276) and
            // 5 px lower, so the text lines up with the icon.
            marketImageRect = new Rectangle(20, 111, 28, 28);
            g.DrawImageUnscaled(imageMarket, marketImageRect);

            lbMarket.Draw(g, new Rectangle(58, 116, 143, 20));


            tradeImageRect = new Rectangle(238, 111, 28, 28);
            g.DrawImageUnscaled(imageTrade, tradeImageRect);

            lbTrade.Draw(g, new Rectangle(276, 116, 143, 20));

        }

        /// <summary>
        /// Disposes the form once it has closed, so a closed instance cannot be reopened.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            Dispose();
            Close();
            GC.Collect();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmServerStatus";
        }
    }
}
