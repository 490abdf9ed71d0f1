using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;

namespace VTradePro
{
    /// <summary>
    /// 此为股票交易登录方法
    /// </summary>
    public class FrmStockLogin : NoBorderForm
    {
        DrwButton btnLogin;
        DefPanel pnlFocus;
        HsTradeClient hsTradePB;
        HsTradeFuturesClient hsTradePBFutures;

        private IContainer components;
        private DefTextBox txtStockAccount;
        private DefTextBox txtStockPwd;

        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private string LastError
        {
            get { return lastError; }
            set
            {
                lastError = value;
                Invalidate(rctError);
            }
        }
        private bool IsLogining { get; set; }

        /// <summary>绘制的时候是否需要图标</summary>
        protected override bool IsNeedDescICon
        {
            get { return false; }
        }

        string lastError;

        public FrmStockLogin()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            this.IsHighlightBorder = false;
            this.Icon = Icon.FromHandle(ProRes.icon_32_app.GetHicon());
            this.Text = "登  录";
            this.MinimizeBox = false;
            this.BackColor = Color.FromArgb(26, 26, 27);
            pnlFocus = new DefPanel { Size = new Size(0, 0) };
            Controls.Add(pnlFocus);

            txtStockAccount.PaddingEx = new Padding(5, 5, 10, 0);
            txtStockAccount.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            txtStockAccount.BorderColor = Color.FromArgb(196, 196, 201);
            txtStockAccount.FocusBorderColor = Color.FromArgb(100, 100, 105);

            if (HsLogin.Instance.IsLv2)
            {
                txtStockAccount.Text = HsLogin.Instance.strategyNo;
            }

            txtStockPwd.BackColor = Color.White;
            txtStockPwd.ForeColor = Color.Black;
            txtStockPwd.PaddingEx = new Padding(5, 5, 10, 0);
            txtStockPwd.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            txtStockPwd.GotFocus += ControlGotFocus;
            txtStockPwd.BorderColor = Color.FromArgb(196, 196, 201);
            txtStockPwd.FocusBorderColor = Color.FromArgb(100, 100, 105);

            btnLogin = new DrwButton(this) { Text = "登  录" };
            btnLogin.MouseEnteredFont = btnLogin.FocusedFont = btnLogin.Font = FontCommon.BtnFontBig;
            btnLogin.FocusedFrColor = btnLogin.ForeColor = btnLogin.MouseEnteredFrColor = Color.White;
            btnLogin.Click += new EventHandler<EventArgs>(BtnLogin_ClickAsync);

        }

        private void ControlGotFocus(object sender, EventArgs e)
        {
            DrwUnFocus();
        }

        string StockAccount;
        string StockPwd;

        async void BtnLogin_ClickAsync(object sender, EventArgs e)
        {
            ControlUnFocus();
            btnLogin.Focused = true;

            //空账户判定
            if (txtStockAccount.Text.Equals("00000000"))
            {
                lastError = "交易账号未开通权限，请联系客服处理";
            }
            else
            {
                //空密码判定
                if (string.IsNullOrEmpty(txtStockPwd.Text))
                {
                    txtStockPwd.Focus();
                    lastError = "请输入密码";
                }
                else
                {
                    //正常情况
                    if (!IsLogining)
                    {
                        IsLogining = true;
                        btnLogin.Text = "取  消";
                        StockAccount = HsLogin.Instance.Account;
                        StockPwd = txtStockPwd.Text;
                        //必须两个登录接口都完成，才能继续操作界面
                        loginResult = await vTradeLogin
                            .LoginTradeAsync(StockAccount, StockPwd);
                      
                        if (vTradeLogin.Platform.Equals("0"))
                        {
                            loginRiskResult = await RiskLogin.Instance
                             .LoginTradeAsync(StockAccount, StockPwd);
                        }
                        else
                        {
                            loginRiskResult = true;
                        }

                        loginFuturesResult = false;

                        if (!loginResult || !loginRiskResult)//登录失败
                        {
                            lastError = loginResult ? "风控密码不正确" : "密码不正确";
                            loginResult = false;
                            txtStockPwd.Focus();
                            btnLogin.Text = "登  录";
                            IsLogining = false;

                        }
                        else
                        {
                            if (loginResult)
                            {
                                hsTradePB = HsTradeClient.Instance;
                            }

                            if (loginFuturesResult)
                            {
                                hsTradePBFutures = HsTradeFuturesClient.Instance;
                            }

                            AppEvent.OnTradeLoginEvent(this, null);//通知交易界面与风控核实登录
                            LoginResult();
                        }

                    }
                    else
                    {
                        btnLogin.Text = "登  录";
                        IsLogining = false;
                    }
                }
            }

            btnLogin.Focused = false;

            Invalidate(rctError);
        }

        bool loginResult;
        bool loginRiskResult;
        bool loginFuturesResult;

        void LoginResult()
        {
            if (IsLogining)
            {
                HsLogin.Instance.isTradeLogined = true;//增加股票登录状态判断

                DialogResult = DialogResult.OK;
            }
            else
            {
                btnLogin.Text = "登  录";
            }
            IsLogining = false;
        }

        #region 推送个人信息至风控页面
        private void SendLoginToRisk()
        {
            JObject request = new JObject(new JProperty("Key", "TradeUserLogin"),
                                      new JProperty("Account", UserPrm.SysLoginAccount),
                                      new JProperty("ClientId", StockAccount),
                                      new JProperty("Pwd", StockPwd)
                                      );

            string SendContent = request.ToString();
            SendMessageToRisk(SendContent);
        }
        #endregion

        #region 发送持仓给风控页面
        private void SendPositionToRisk()
        {
            //订阅资产
            hsTradePB.SubscribeMsg(GetTradeInfo, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Trade);//订阅推送，订阅后，发生交易就会告知
        }

        private void GetTradeInfo(object arg1, object arg2)
        {
            hsTradePB.GetMsg(SendFundsMsgToRisk, GALMEZA.Service.Model.MarketType.HK, GALMEZA.Service.Model.MsgType.Funds, false);
        }

        private void SendFundsMsgToRisk(object obj, object obj2)
        {
            JObject js = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(obj).ToString());
            string SendContent = GetFindStaff(js);
            SendMessageToRisk(SendContent);

            string SendContent2 = GetHoldsList(js["HoldsList"].ToObject<System.Collections.Generic.List<HoldsVo>>());
            SendMessageToRisk(SendContent2);
        }

        /// <summary>
        /// 组装账户资金数据结构
        /// </summary>
        /// <param name="js">JobjectRoot</param>
        private string GetFindStaff(JObject js)
        {
            JObject jo = new JObject(
                                      new JProperty("Key", "StaffFunds"),
                                      new JProperty("Account", UserPrm.SysLoginAccount),
                                      new JProperty("Content",
                                          new JObject(new JProperty("marginRatio", js["FundInfo"]["MarginRatio"].ToString() + "%"),
                                          new JProperty("gfFetchBalanceT", js["FundInfo"]["GfFetchBalanceT"].ToString()),
                                          new JProperty("cashOnHold", js["FundInfo"]["CashOnHold"].ToString()),
                                          new JProperty("maxExposure", js["FundInfo"]["MaxExposure"].ToString()),
                                          new JProperty("leftLoanValue", js["FundInfo"]["LeftLoanValue"].ToString()),
                                          new JProperty("enableBalance", js["FundInfo"]["EnableBalance"].ToString()),
                                          new JProperty("fineIntegral", js["FundInfo"]["FineIntegral"].ToString()),
                                          new JProperty("loanValue", js["FundInfo"]["LoanValue"].ToString()),
                                          new JProperty("forzenBalance", js["FundInfo"]["FrozenBalance"].ToString()),
                                          new JProperty("marginValue", js["FundInfo"]["MarginValue"].ToString()),
                                          new JProperty("marketValue", js["FundInfo"]["MarketValue"].ToString()),
                                          new JProperty("assetBalance", js["FundInfo"]["AssetBalance"].ToString()),
                                          new JProperty("tradedayBalance", js["FundInfo"]["TradedayBalance"].ToString()),
                                          new JProperty("marginCall", js["FundInfo"]["MarginCall"].ToString()))));

            string SendContent = jo.ToString();
            return SendContent;
        }

        private string GetHoldsList(System.Collections.Generic.List<HoldsVo> holdsList)
        {
            JArray ja = new JArray();
            for (int i = 0; i < holdsList.Count; i++)
            {
                JObject jo = new JObject(new JProperty("stockCode", holdsList[i].StockCode),
                            new JProperty("stockName", holdsList[i].StockName),
                            new JProperty("currentAmount", holdsList[i].CurrentAmount),
                            new JProperty("costPrice", holdsList[i].CostPrice),
                            new JProperty("lastPrice", holdsList[i].LastPrice),
                            new JProperty("incomeBalance", holdsList[i].IncomeBalance),
                            new JProperty("marketValue", holdsList[i].MarketValue),
                            new JProperty("marketValueRate", holdsList[i].MarketValueRate),
                            new JProperty("incomRatio", holdsList[i].IncomeRatio));
                ja.Add(jo);

            }

            JObject request = new JObject(
                                       new JProperty("Key", "StaffPosition"),
                                       new JProperty("Account", UserPrm.SysLoginAccount),
                                       new JProperty("Content", ja));

            string SendContent = request.ToString();
            return SendContent;
        }


        #endregion

        #region 往风控界面推送信息

        private void SendMessageToRisk(string SendContent)
        {
            RiskMgtServer.Instance.SendMessage(SendResult, "SendFundsMessage", SendContent);
        }

        private void SendResult(object arg1, object arg2)
        {

        }
        #endregion

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case '\t':
                    ProcessTabKeyPress();
                    break;
                case '\r':
                    btnLogin.OnClick(null);
                    break;
            }
            base.OnKeyPress(e);
        }

        private void ProcessTabKeyPress()
        {
            DrwUnFocus();

            if (txtStockPwd.Focused)
            {
                pnlFocus.Focus();
                btnLogin.Focused = true;
            }
            else
            {
                txtStockPwd.Focus();
            }
        }

        private void DrwUnFocus()
        {
            btnLogin.Focused = false;
        }

        private void ControlUnFocus()
        {
            pnlFocus.Focus();
        }

        protected override void AddBackground(Graphics g)
        {

            int PanelTopHeight = 34;

            int left = ClientRectangle.Top + PanelTopHeight;
            int right = ClientRectangle.Left + 3;
            GraphicsPath RoundedRectPath = DrawUtil.DrawRoundRect(right, left, ClientRectangle.Right - right - 4, ClientRectangle.Bottom - left - 4, 3);

            //设置绘图的质量  这句是使图划更平滑 
            if (RoundedRectPath != null)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.CompositingQuality = CompositingQuality.HighQuality;
                using (SolidBrush RoundBrush = new SolidBrush(Color.FromArgb(241, 244, 250))) //填充颜色
                    g.FillPath(RoundBrush, RoundedRectPath);
                //还原设置
                g.SmoothingMode = SmoothingMode.Default;
                g.InterpolationMode = InterpolationMode.Default;
                g.CompositingQuality = CompositingQuality.Default;
            }




            using (SolidBrush brush = new SolidBrush(Color.FromArgb(36, 56, 83)))
            {
                Rectangle rct = new Rectangle(right + 5, txtStockAccount.Top, txtStockAccount.Left - right - 10, txtStockAccount.Height);
                g.DrawString("资金账号", FontCommon.MsgTextFontBig, brush, rct, StringFormats.MiddleRight);


                rct = new Rectangle(right + 5, txtStockPwd.Top, txtStockPwd.Left - right - 10, txtStockPwd.Height);
                g.DrawString("交易密码", FontCommon.MsgTextFontBig, brush, rct, StringFormats.MiddleRight);
            }



            if (!string.IsNullOrEmpty(lastError))
            {
                rctError = new Rectangle(txtStockPwd.Left + 8,
                    txtStockPwd.Bottom + 4,
                    ClientRectangle.Right - txtStockPwd.Left,
                    16);
                g.DrawString(lastError, FontCommon.TextFont,
                    new SolidBrush(Color.FromArgb(245, 19, 0)), rctError, StringFormats.TopLeft);
            }


            int top = txtStockPwd.Bottom + 40;
            btnLogin.Draw(g, new Rectangle(right + 116,
                top,
                ClientRectangle.Width - 238,
                26));
        }

        public void CustomTxtBorder(DefTextBox txt, Graphics g, Rectangle rect)
        {
            Color c = Color.FromArgb(196, 196, 201);
            if (txt.Focused) { c = Color.FromArgb(100, 100, 105); }
            using (Pen pen = new Pen(c))
            {
                g.DrawRectangle(pen, rect);
            }
        }


        Rectangle rctError;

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
            this.txtStockPwd = new DefTextBox();
            this.txtStockAccount = new DefTextBox();
            this.SuspendLayout();
            // 
            // txtStockPwd
            // 
            this.txtStockPwd.BorderColor = Color.Black;
            this.txtStockPwd.BorderPositon = DefTextBox.BorderPos.None;
            this.txtStockPwd.BorderStyle = BorderStyle.None;
            this.txtStockPwd.FocusBorderColor = Color.Black;
            this.txtStockPwd.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.txtStockPwd.IsRoundBorder = true;
            this.txtStockPwd.Location = new Point(108, 130);
            this.txtStockPwd.Margin = new Padding(4, 5, 4, 5);
            this.txtStockPwd.Multiline = true;
            this.txtStockPwd.Name = "txtStockPwd";
            this.txtStockPwd.PaddingEx = new Padding(0);
            this.txtStockPwd.PasswordChar = '●';
            this.txtStockPwd.PlaceHolder = "请输入交易密码";
            this.txtStockPwd.Size = new Size(216, 30);
            this.txtStockPwd.TabIndex = 1;
            this.txtStockPwd.WordWrap = false;
            // 
            // txtStockAccount
            // 
            this.txtStockAccount.BackColor = Color.White;
            this.txtStockAccount.BorderColor = Color.Black;
            this.txtStockAccount.BorderPositon = DefTextBox.BorderPos.None;
            this.txtStockAccount.BorderStyle = BorderStyle.None;
            this.txtStockAccount.Enabled = false;
            this.txtStockAccount.FocusBorderColor = Color.Black;
            this.txtStockAccount.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.txtStockAccount.IsRoundBorder = true;
            this.txtStockAccount.Location = new Point(108, 80);
            this.txtStockAccount.Margin = new Padding(4, 5, 4, 5);
            this.txtStockAccount.Multiline = true;
            this.txtStockAccount.Name = "txtStockAccount";
            this.txtStockAccount.PaddingEx = new Padding(0);
            this.txtStockAccount.PlaceHolder = "请输入资金账号";
            this.txtStockAccount.Size = new Size(216, 30);
            this.txtStockAccount.TabIndex = 0;
            this.txtStockAccount.Text = "00000000";
            this.txtStockAccount.WordWrap = false;
            // 
            // FrmStockLogin
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(348, 260);
            this.Controls.Add(this.txtStockPwd);
            this.Controls.Add(this.txtStockAccount);
            this.Desc = "交易登录";
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "FrmStockLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FrmStockLogin";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
