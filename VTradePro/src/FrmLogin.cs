/*
 * Runs the login form. It checks the typed strategy number and password, maps the strategy number
 * to a trading account through the symbol data service, and logs in asynchronously through
 * HsLogin. After a successful login it sends a login message to the risk management server. Unless
 * the reply reports an incorrect version, it copies platform and channel settings into several
 * shared singletons, saves channel and trade-source files under the user's AppData folder, and
 * opens the main form. Clicking the button again while a login is running only clears the
 * in-progress flag.
 */
using GALMEZA.Common;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.Service.VTrade;
using VTradePro.App_Code.Resources;
using VTradeUpdater;
using VTradePro.FrmCommon;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using GALMEZA.Control.Bar;
using Grpc.Core;

namespace VTradePro
{
    public class FrmLogin : FrmLoginBase
    {
        private IProOmsMiddleClient proOmsMiddleClient;
        /// <summary>
        /// Set to the resolved trading account after a successful login and empty until then.
        /// </summary>
        public static string MarcketAccount = "";
        /// <summary>
        /// Holds Flag as a string after login; the value "0" keeps the user's chosen channel.
        /// </summary>
        public static string PlatForm = "";
        private readonly IProLoginManageClient proLoginManageClient;
        protected override Bitmap BmpGifWelcome { get; } = ProRes.gif_welcome;
        protected override Image ProLogoImage { get; } = ProRes.VTradePRO_icon;
        protected override Image SimLogoImage { get; } = ProRes.VTradePROSim_icon;

        public FrmLogin(ISymbolDataService symbolDataService, IProOmsMiddleClient proOmsMiddleClient, IProLoginManageClient proLoginManageClient) :
            base(symbolDataService, proOmsMiddleClient)
        {
            this.proOmsMiddleClient = proOmsMiddleClient;
            this.proLoginManageClient = proLoginManageClient;
            this.Icon = System.Drawing.Icon.FromHandle(ProRes.icon_32_app.GetHicon());
        }

        private HsMarket market = HsMarket.Instance;
        VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        private GlobolConfigServer globolConfigServer =
            GlobolConfigServer.Instance;

        private string _AccRecordName;
        /// <summary>
        /// Builds the path once, on first read. It creates the VTradePro folder under the roaming
        /// AppData directory if that folder is missing, then caches the path in _AccRecordName.
        /// </summary>
        protected override string AccRecordName
        {
            get
            {
                if (_AccRecordName == null)
                {
                    string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\VTradePro\";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    _AccRecordName = dir + "AccountInfo.config";
                }
                return _AccRecordName;
            }
        }
        /// <summary>
        /// The checks run in order, so an empty account is reported before an empty password.
        /// IsLogining keeps a second login from starting while one is in progress.
        /// </summary>
        protected override async void Login(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(TxtAccount.Text))
            {
                LastLoginError = "请输入用户名";
                TxtAccount.Focus();
            }
            else if (string.IsNullOrEmpty(TxtPassword.Text))
            {
                LastLoginError = "请输入密码";
                TxtPassword.Focus();
            }
            else if (!IsLogining)
            {
                // The typed text is a strategy number, trimmed before lookup. The login itself
                // uses the account that the number maps to, not the typed text.
                if (symbolDataService.strategyNoAccountDic.TryGetValue(TxtAccount.Text.Trim(),
                out StrategyNoAccount strategyNoObject))
                {

                    #region  go
                    // Set before the await, so a click during the login falls to the final else
                    // branch instead of starting another login.
                    IsLogining = true;
                    UserPrm.SysLoginAccount = strategyNoObject.account;
                    LastLoginError = string.Empty;
                    BtnLogin.Text = "取  消";
                    bool loginResult = await HsLogin.Instance.LoginAsync(_cbArea.SelectedText, strategyNoObject.account
                    , TxtPassword.Text);
                    if (loginResult)
                    {
                        HsLogin.Instance.strategyNo = TxtAccount.Text.Trim();
                        vTradeLogin.strategyNoAccount = strategyNoObject;
                        LastLoginError = string.Empty;

                        // The callback stores the server's trimmed reply in LoginInfo. A false
                        // return is only logged, and the flow still goes on to the version check.
                        if (!RiskMgtServer.Instance.SendMessage((obj, obj2) =>
                        {
                            LoginInfo = obj.ToString().Trim();
                        }, "Login",
                            new JObject(new JProperty("Key", "Login"),
                                new JProperty("Content",
                                new JObject(
                                    new JProperty("Account", strategyNoObject.account),
                                    new JProperty("UserName", strategyNoObject.account),
                                    new JProperty("UserPwd", TxtPassword.Text),
                                    new JProperty("UserRole", 1),
                                        new JProperty("ClientVision", Application.ProductVersion)))).ToString()))
                        {
                            Logger.Singleton.Info("服务连接异常...");
                        }

                        // Only the exact reply IncorrectVersion blocks entry; any other value of
                        // LoginInfo goes on to set up the session.
                        if (LoginInfo != "IncorrectVersion")
                        {
                            // Chained assignment: the string form of Flag goes to vTradeLogin, the
                            // static PlatForm and RiskLogin in one step.
                            vTradeLogin.Platform = PlatForm = GALMEZA.Service.RiskMgt.RiskLogin.Instance.Platform = Convert.ToString(Flag);
                            proLoginManageClient.loginMonit.platform = Flag;
                            proLoginManageClient.loginMonit.environment = vTradeLogin.isDaliy ? "daliy" : "product";
                            proLoginManageClient.loginMonit.loginTime = await NetworkTimeHttp.GetNetworkTimeAsync();
                            proLoginManageClient.channelCodeStr = selectChannelInfo.channelName;
                            // Platform "0" keeps the channel the user picked. Any other platform
                            // replaces it with a fixed hk channel whose code is 4, while
                            // loginMonit.channelCodeStr above still gets the picked channel's
                            // name.
                            if (PlatForm.Equals("0"))
                            {
                                vTradeLogin.channelInfo = GALMEZA.Service.RiskMgt.RiskLogin.Instance.channelInfo =
                                selectChannelInfo;
                            }
                            else
                            {
                                var tempChannelInfo = new ChannelInfo()
                                {
                                    channelName = "hk",
                                    channelCodePro = 4
                                };
                                vTradeLogin.channelInfo = GALMEZA.Service.RiskMgt.RiskLogin.Instance.channelInfo =
                                tempChannelInfo;
                            }

                            VTradeFuturesLogin.Instance.Platform = Convert.ToString(Flag);

                            if (selectChannelInfo != null)
                            {
                                string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\VTradePro\ChannelInfo\";

                                // Writes one file per account, named after HsLogin's account plus
                                // .txt, so each account keeps its own saved channel.
                                TxtFileHelp.SaveFile(selectChannelInfo, GALMEZA.Service.Market.StockMarket.HsLogin
                                .Instance.Account + ".txt", dir);
                            }

                            var tradeSource = globolConfigServer.tradeSource;

                            var clientIpSourceDir = System.Environment.GetFolderPath(
                                System.Environment.SpecialFolder.ApplicationData) + @"\VTradePro\ClientIpSource\";
                            TxtFileHelp.SaveFile(globolConfigServer.tradeSource, "ClientIpSource.txt", clientIpSourceDir);
                            // The form shrinks to the welcome animation's rectangle before the
                            // main form is opened.
                            Size = WelcomeGifRect.Size;
                            Location = WelcomeGifRect.Location;
                            IsLogined = true;
                            FrmLogin.MarcketAccount = strategyNoObject.account;
                            GotoMainForm();
                        }
                        else
                        {
                            LastLoginError = "版本号不对，请更新到最新版本";
                        }
                    }
                    else
                    {
                        LastLoginError = HsLogin.Instance.LastError.Trim();
                    }
                    // Reached after both success and failure, so the flag is cleared once the
                    // awaited login returns.
                    IsLogining = false;
                    #endregion
                }
                else
                {
                    LastLoginError = "策略编号不存在，请联系管理员";
                }
            }
            else
            {
                // A click during a login only clears the flag, which lets the button caption reset
                // below.
                IsLogining = false;
            }

            // Restores the button caption after validation errors, unknown strategy numbers,
            // failed logins and clicks made during a login. It does not run after a successful
            // login, because IsLogined is then true.
            if (!IsLogining && !IsLogined)
            {
                BtnLogin.Text = "登  录";
            }
        }
    }
}
