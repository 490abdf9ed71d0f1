using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;

namespace VTradePro
{
    /// <summary>
    /// 期货交易登录，与股票交易登录（FrmStockLogin）同样的界面。登录成功后
    /// VTradeFuturesLogin 置 FuturesPermission，期货交易连接随之初始化。
    /// </summary>
    public class FrmFuturesLogin : NoBorderForm
    {
        DrwButton btnLogin;
        DefPanel pnlFocus;
        HsTradeFuturesClient hsTradePBFutures;

        private IContainer components;
        private DefTextBox txtFuturesAccount;
        private DefTextBox txtFuturesPwd;

        private bool IsLogining { get; set; }

        protected override bool IsNeedDescICon
        {
            get { return false; }
        }

        string lastError;
        Rectangle rctError;

        public FrmFuturesLogin()
        {
            InitializeComponent();

            IsHighlightBorder = false;
            Icon = Icon.FromHandle(ProRes.icon_32_app.GetHicon());
            Text = "登  录";
            MinimizeBox = false;
            BackColor = Color.FromArgb(26, 26, 27);
            pnlFocus = new DefPanel { Size = new Size(0, 0) };
            Controls.Add(pnlFocus);

            foreach (DefTextBox txt in new[] { txtFuturesAccount, txtFuturesPwd })
            {
                txt.BackColor = Color.White;
                txt.ForeColor = Color.Black;
                txt.PaddingEx = new Padding(5, 5, 10, 0);
                txt.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
                txt.BorderColor = Color.FromArgb(196, 196, 201);
                txt.FocusBorderColor = Color.FromArgb(100, 100, 105);
            }
            txtFuturesAccount.Text = VTradeFuturesLogin.Instance.Account;

            btnLogin = new DrwButton(this) { Text = "登  录" };
            btnLogin.MouseEnteredFont = btnLogin.FocusedFont = btnLogin.Font = FontCommon.BtnFontBig;
            btnLogin.FocusedFrColor = btnLogin.ForeColor = btnLogin.MouseEnteredFrColor = Color.White;
            btnLogin.Click += new EventHandler<EventArgs>(BtnLogin_ClickAsync);
        }

        async void BtnLogin_ClickAsync(object sender, EventArgs e)
        {
            pnlFocus.Focus();
            btnLogin.Focused = true;

            if (string.IsNullOrEmpty(txtFuturesAccount.Text))
            {
                txtFuturesAccount.Focus();
                lastError = "请输入资金账号";
            }
            else if (string.IsNullOrEmpty(txtFuturesPwd.Text))
            {
                txtFuturesPwd.Focus();
                lastError = "请输入密码";
            }
            else if (!IsLogining)
            {
                IsLogining = true;
                btnLogin.Text = "取  消";
                bool loginResult = await VTradeFuturesLogin.Instance.LoginTradeAsync(txtFuturesAccount.Text, txtFuturesPwd.Text);
                // 等待期间点了取消，则不再进入
                if (loginResult && IsLogining)
                {
                    hsTradePBFutures = HsTradeFuturesClient.Instance;
                    DialogResult = DialogResult.OK;
                }
                else if (!loginResult)
                {
                    lastError = "密码不正确";
                    txtFuturesPwd.Focus();
                }
                btnLogin.Text = "登  录";
                IsLogining = false;
            }
            else
            {
                btnLogin.Text = "登  录";
                IsLogining = false;
            }

            btnLogin.Focused = false;
            Invalidate(rctError);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case '\t':
                    btnLogin.Focused = false;
                    if (txtFuturesAccount.Focused)
                    {
                        txtFuturesPwd.Focus();
                    }
                    else if (txtFuturesPwd.Focused)
                    {
                        pnlFocus.Focus();
                        btnLogin.Focused = true;
                    }
                    else
                    {
                        txtFuturesAccount.Focus();
                    }
                    break;
                case '\r':
                    btnLogin.OnClick(null);
                    break;
            }
            base.OnKeyPress(e);
        }

        protected override void AddBackground(Graphics g)
        {
            int left = ClientRectangle.Left + 3;
            int top = ClientRectangle.Top + 34;
            using (var roundedRectPath = DrawUtil.DrawRoundRect(left, top, ClientRectangle.Right - left - 4, ClientRectangle.Bottom - top - 4, 3))
            using (SolidBrush roundBrush = new SolidBrush(Color.FromArgb(241, 244, 250)))
            {
                g.FillPath(roundBrush, roundedRectPath);
            }

            using (SolidBrush brush = new SolidBrush(Color.FromArgb(36, 56, 83)))
            {
                Rectangle rct = new Rectangle(left + 5, txtFuturesAccount.Top, txtFuturesAccount.Left - left - 10, txtFuturesAccount.Height);
                g.DrawString("资金账号", FontCommon.MsgTextFontBig, brush, rct, StringFormats.MiddleRight);

                rct = new Rectangle(left + 5, txtFuturesPwd.Top, txtFuturesPwd.Left - left - 10, txtFuturesPwd.Height);
                g.DrawString("交易密码", FontCommon.MsgTextFontBig, brush, rct, StringFormats.MiddleRight);
            }

            if (!string.IsNullOrEmpty(lastError))
            {
                rctError = new Rectangle(txtFuturesPwd.Left + 8, txtFuturesPwd.Bottom + 4, ClientRectangle.Right - txtFuturesPwd.Left, 16);
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(245, 19, 0)))
                {
                    g.DrawString(lastError, FontCommon.TextFont, brush, rctError, StringFormats.TopLeft);
                }
            }

            btnLogin.Draw(g, new Rectangle(left + 116, txtFuturesPwd.Bottom + 40, ClientRectangle.Width - 238, 26));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!btnLogin.ClientRectangle.Contains(e.Location))
                base.OnMouseDown(e);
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
            txtFuturesAccount = new DefTextBox();
            txtFuturesPwd = new DefTextBox();
            SuspendLayout();
            foreach (DefTextBox txt in new[] { txtFuturesAccount, txtFuturesPwd })
            {
                txt.BorderStyle = BorderStyle.None;
                txt.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
                txt.IsRoundBorder = true;
                txt.Multiline = true;
                txt.Size = new Size(216, 30);
                txt.WordWrap = false;
            }
            txtFuturesAccount.Location = new Point(108, 80);
            txtFuturesAccount.PlaceHolder = "请输入资金账号";
            txtFuturesAccount.TabIndex = 0;
            txtFuturesPwd.Location = new Point(108, 130);
            txtFuturesPwd.PasswordChar = '●';
            txtFuturesPwd.PlaceHolder = "请输入交易密码";
            txtFuturesPwd.TabIndex = 1;

            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(348, 260);
            Controls.Add(txtFuturesPwd);
            Controls.Add(txtFuturesAccount);
            Desc = "期货交易登录";
            Name = "FrmFuturesLogin";
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
