/*
 * A borderless login window that draws almost all of its widgets itself in AddBackground. The two
 * text boxes are the only real child controls. The constructor builds every drawn widget and
 * restores the remembered account from the XML file named by AccRecordName. It then forces live
 * mode, writes that file back, and only then builds the channel and trade-source lists; the
 * channel list must come last because it reads a per-account file named after TxtAccount.Text. The
 * login button checks the agreement box, saves the record and hands off to the derived Login.
 * AnimateImage plays the welcome GIF and closes the dialog with OK after enough frames, while two
 * dot images pulse through Animator-driven alpha matrices.
 */
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using GALMEZA.Service;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Controls.Extend;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using UI.Style;
using Common = UI.Style.Common;
using VTradePro.App_Code.Resources;
using WinFormAnimation;
using Control = System.Windows.Forms.Control;
using Path = WinFormAnimation.Path;

namespace VTradePro.FrmCommon
{
    /// <summary>
    /// Derived forms supply the record file path, the two logos, the welcome GIF and the Login
    /// action. Hit-testing in OnMouseDown and OnMouseMove relies on the rectangles that
    /// AddBackground passes to each drawn widget.
    /// </summary>
    public abstract class FrmLoginBase : NoBorderForm
    {
        Image ckbRemember = CoreRes.icon_12_checkbox;
        Image ckbRemember_checked = CoreRes.icon_12_checkbox_checked;
        Image icon_Account = ProRes.icon_login_account2;
        private RectangleF imgRect;
        private Image _TitleImg;
        private DrwRadioSP _RadioSim;
        private DrwRadioSP _RadioPro;
        /// <summary>
        /// 0 means live mode and any other value means simulated mode. It is only written through
        /// Flag, which keeps the radios and logo in sync.
        /// </summary>
        private int _flag;
        private DrwCheckBox _AccRecordCkBox;
        private DrwCheckBox cbBox_argeeProtocol;
        private DrwCheckBox cbBox_Daliy;
        private readonly Image _PwdImage;
        private DrwButton _btnShowPassword;
        /// <summary>
        /// Copied into _ErroLabel on every paint, so the label always shows the latest value after
        /// the next repaint.
        /// </summary>
        private string _lastLoginError;
        private DrwLabel _ErroLabel;
        private DrwLabel _ProvisionLabel;
        private DrwLabel _ShowProvisionLabel;
        private DrwLabel _ForgetPwdLabel;
        private readonly string _appVersion;
        //动画
        int _gifFrame = 0;
        /// <summary>
        /// Set once the welcome animation is registered, so later AnimateImage calls return early
        /// instead of attaching a second frame handler.
        /// </summary>
        bool _currentlyAnimating;
        /// <summary>
        /// Full path of the XML record shared by AccRecord, GetRecord and LogOn. It holds one
        /// Account element with IsRecord, AccNum, ProOrSim and IsArgeeProtocol attributes.
        /// </summary>
        protected abstract string AccRecordName { get; }
        protected abstract Image ProLogoImage { get; }
        protected abstract Image SimLogoImage { get; }
        protected abstract Bitmap BmpGifWelcome { get; }
        /// <summary>
        /// Called by the login button click (and by Enter through it) only after the agreement box
        /// is checked and the record is saved.
        /// </summary>
        protected abstract void Login(object sender, EventArgs args);

        /// <summary>
        /// Receives the isDaliy flag each time cbBox_Daliy is toggled.
        /// </summary>
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        public override bool IsHighlightBorder => false;
        protected override bool IsNeedDescICon => false;
        protected override bool IsNeedDescBackColor => false;

        #region 动画
        private Rectangle redPointRect;
        private Rectangle bluePointRect;
        private Image redPoint = CoreRes.img_login_redpoint;
        private Image bluePoint = CoreRes.img_login_bluepoint;
        /// <summary>
        /// Each animator runs at up to 60 frames per second. Its callbacks replace the matching
        /// ImageAttributes field, which AddBackground uses to draw the dot with the current
        /// opacity.
        /// </summary>
        private readonly Animator animRedPoint = new Animator(FPSLimiterKnownValues.LimitSixty);
        private ImageAttributes redPointAttributes = new ImageAttributes();
        private readonly Animator animBluePoint = new Animator(FPSLimiterKnownValues.LimitSixty);
        private ImageAttributes bluePointAttributes = new ImageAttributes();

        #endregion

        /// <summary>
        /// 下拉列表
        /// </summary>
        UnEditDrwComboBoxByTable<String> comboBoxStopLossType;
        /// <summary>
        /// Country-code picker filled in the constructor with "+code" strings, starting at "+86".
        /// </summary>
        protected UnEditDrwComboBoxByTable<String> _cbArea;
        protected readonly DefAlphaBlendTextBox TxtAccount;
        protected readonly DefAlphaBlendTextBox TxtPassword;
        protected DrwButton BtnLogin;
        protected bool IsLogining;
        /// <summary>
        /// When true, AddBackground draws nothing on top of the background image.
        /// </summary>
        protected bool IsLogined;
        protected string LoginInfo;


        #region 渠道选择
        private Bitmap bmpSelectYes = new Bitmap(ProRes.YesSelect);
        private Bitmap bmpSelectNo = new Bitmap(ProRes.NoSelect);
        /// <summary>
        /// 框的区域
        /// </summary>
        private RectangleF channelRect;
        /// <summary>
        /// 下拉框的高度，用于显示选项，也是判断是否点击时用到
        /// </summary>
        private int rctListBoxHight;
        /// <summary>
        /// 选择框的区域，用于判断下拉框展开时鼠标点击时的位置
        /// </summary>
        private Rectangle rctSelectChannel;
        /// <summary>
        /// Channel picker drawn on the form. It starts hidden and is shown by a click on the
        /// channel area in FrmLogin_MouseClick.
        /// </summary>
        private DrwListBox<Select> listBox;

        #endregion 

        #region 交易源选择
        /// <summary>
        /// Set on each live-mode paint to the measured bounds of the current trade-source name. A
        /// click inside it opens listBoxTradeSource.
        /// </summary>
        private RectangleF rctTradeSource;
        /// <summary>
        /// 选择框的区域，用于判断下拉框展开时鼠标点击时的位置
        /// </summary>
        private Rectangle rctSelectTradeSource;
        /// <summary>
        /// Entries are in index order 0 and 1. The clicked index is cast straight to TradeSource,
        /// so the order must match that enum's values.
        /// </summary>
        private DrwListBox<Select> listBoxTradeSource;
        #endregion 交易源选择

        private GlobolConfigServer globolConfigServer = GlobolConfigServer.Instance;
        private GALMEZA.Service.Market.StockMarket.ClientImpl.MarketConfigServer marketConfigServer = MarketConfigServer.Instance;
        private readonly IProOmsMiddleClient proOmsMiddleClient;
        protected Rectangle WelcomeGifRect;

        public ISymbolDataService symbolDataService { get; set; }

        /// <summary>
        /// One assignment updates both radios, the title logo and the channel list's visibility,
        /// then repaints. For example, Flag = 1 checks the simulated radio, shows SimLogoImage and
        /// hides an open channel list. The setter touches _RadioPro, so it can only run after the
        /// radios are built.
        /// </summary>
        protected int Flag
        {
            get { return _flag; }
            set
            {
                _flag = value;
                _RadioPro.Checked = _flag == 0;
                _RadioSim.Checked = !_RadioPro.Checked;
                _TitleImg = _RadioPro.Checked ? ProLogoImage : SimLogoImage;
                if (listBox != null && !_RadioPro.Checked)
                {
                    listBox.Visible = false;
                }
                Invalidate();
            }
        }

        protected string LastLoginError
        {
            get { return _lastLoginError; }
            set
            {
                // A null value is ignored and the same text does not trigger a repaint. To clear
                // the message, assign an empty string, as TxtAccount_TextChanged does.
                if (value != null && !value.Equals(_lastLoginError))
                {
                    _lastLoginError = value;
                    // Only the error label's last drawn rectangle is invalidated. AddBackground
                    // copies the new text into the label during that repaint.
                    Invalidate(_ErroLabel.ClientRectangle);
                }
            }
        }

        /// <summary>
        /// The order of steps matters: the radios must exist before Flag is set, and the account
        /// text must be restored before InitListBox reads the per-account channel file.
        /// </summary>
        protected FrmLoginBase(ISymbolDataService symbolDataService, IProOmsMiddleClient proOmsMiddleClient)
        {
            this.symbolDataService = symbolDataService;
            this.proOmsMiddleClient = proOmsMiddleClient;
            DescBackColor = BackColor;
            globolConfigServer = globolConfigServer;
            MouseClick += FrmLogin_MouseClick;
            redPointRect = new Rectangle(245, 503, redPoint.Width, redPoint.Height);
            // Animated value runs 0 to 100 over 1200 ms with an ease-out curve, then back to 0
            // with an ease-in curve. With Repeat set, the red dot fades in and out continuously
            // once played.
            animRedPoint.Paths = new Path(0, 100, 1200, 300, AnimationFunctions.SinusoidalEaseOut).ContinueTo(new Path(100, 0, 1200, 300, AnimationFunctions.SinusoidalEaseIn));
            animRedPoint.Repeat = true;
            bluePointRect = new Rectangle(78, 531, redPoint.Width, redPoint.Height);
            // Same fade shape as the red dot but on a 1000 ms leg, so the two dots drift out of
            // step over time.
            animBluePoint.Paths = new Path(0, 100, 1000, 300, AnimationFunctions.SinusoidalEaseOut).ContinueTo(new Path(100, 0, 1000, 300, AnimationFunctions.SinusoidalEaseIn));
            animBluePoint.Repeat = true;

            BackgroundImage = CoreRes.img_login_background;
            Font = new Font("微软雅黑", 11.25F);
            BackColor = Color.FromArgb(26, 27, 26);
            StartPosition = FormStartPosition.CenterScreen;
            _PwdImage = CoreRes.icon_login_pwd;
            IsLogining = false;
            _RadioPro = new DrwRadioSP(this)
            {
                Text = "实盘"
            };
            _RadioSim = new DrwRadioSP(this)
            {
                Text = "模拟"
            };
            _RadioPro.Click += Pro_Sim_Click;
            _RadioSim.Click += Pro_Sim_Click;
            // Initial logo. The later Flag = 0 in this constructor sets it again.
            _TitleImg = ProLogoImage;

            _ErroLabel = new DrwLabel(this)
            {
                Text = LastLoginError,
                ForeColor = ColorTranslator.FromHtml("#F51313"),
                Font = Common.FontCommon.TextFont,
                TextAlign = ContentAlignment.MiddleCenter
            };
            BtnLogin = new DrwButton(this)
            {
                Text = "登  录",
                FocusedBgColor = ColorTranslator.FromHtml("#DB1313"),
                MouseEnteredBgColor = ColorTranslator.FromHtml("#FF3E3E"),
                BackColor = ColorTranslator.FromHtml("#EB2832")
            };
            BtnLogin.FocusedFrColor = BtnLogin.ForeColor = Color.White;
            BtnLogin.MouseEnteredFont = BtnLogin.FocusedFont = BtnLogin.Font = Common.FontCommon.BtnFontBig;
            // The agreement gate comes first; without it neither the record nor Login runs. The
            // record is saved before Login, so it is written even if the login later fails.
            BtnLogin.Click += (s, e) =>
            {
                // not agree the V help service statement yet
                if (!cbBox_argeeProtocol.Checked)
                {
                    LastLoginError = "请先阅读并同意条款";
                    return;
                }
                // Saves the account number only when the remember box is checked; otherwise AccNum
                // is written empty.
                AccRecord(_AccRecordCkBox.Checked, TxtAccount.Text);
                Login(s, e);
            };
            //记住账号
            _AccRecordCkBox = new DrwCheckBox(this)
            {
                Text = "记住账号",
                ForeColor = Color.FromArgb(186, 186, 186),
                BoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                MouseEnterColor = ColorTranslator.FromHtml("#FFFFFF"),
                CheckedBoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                Font = Common.FontCommon.TextFont,
                TickColor = Color.FromArgb(34, 162, 250),
                BoxSize = 12
            };
            // The handler flips Checked itself and then saves the record immediately.
            _AccRecordCkBox.Click += AccRecordCkBox_Click;
            // Both states are drawn from images instead of the box and tick colors set above.
            _AccRecordCkBox.CustomDrwBox = (g, rect) => g.DrawImage(ckbRemember, rect);
            _AccRecordCkBox.CustomDrwCheckedBox = (g, rect) => g.DrawImage(ckbRemember_checked, rect);

            // 添加复选框
            this.cbBox_argeeProtocol = new DrwCheckBox(this)
            {
                ForeColor = Color.FromArgb(186, 186, 186),
                BoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                MouseEnterColor = ColorTranslator.FromHtml("#FFFFFF"),
                CheckedBoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                Font = Common.FontCommon.TextFont,
                TickColor = Color.FromArgb(34, 162, 250),
                BoxSize = 12
            };
            // This box has no text. The _ProvisionLabel drawn beside it toggles it as well, so
            // clicking either one flips the agreement.
            cbBox_argeeProtocol.Click += (s, e) =>
            {
                cbBox_argeeProtocol.Checked = !cbBox_argeeProtocol.Checked;
            };
            cbBox_argeeProtocol.CustomDrwBox = (g, rect) => g.DrawImage(ckbRemember, rect);
            cbBox_argeeProtocol.CustomDrwCheckedBox = (g, rect) => g.DrawImage(ckbRemember_checked, rect);

            this.cbBox_Daliy = new DrwCheckBox(this)
            {
                Text = "登陆daliy",
                ForeColor = Color.FromArgb(186, 186, 186),
                BoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                MouseEnterColor = ColorTranslator.FromHtml("#FFFFFF"),
                CheckedBoxColor = ColorTranslator.FromHtml("#FFFFFF"),
                Font = Common.FontCommon.TextFont,
                TickColor = Color.FromArgb(34, 162, 250),
                BoxSize = 12
            };
            // Each toggle pushes the new state straight into both login singletons. It is not
            // written to the account record file.
            cbBox_Daliy.Click += (s, e) =>
            {
                cbBox_Daliy.Checked = !cbBox_Daliy.Checked;
                vTradeLogin.isDaliy = cbBox_Daliy.Checked;
                RiskLogin.Instance.isDaliy = cbBox_Daliy.Checked;
            };
            cbBox_Daliy.CustomDrwBox = (g, rect) => g.DrawImage(ckbRemember, rect);
            cbBox_Daliy.CustomDrwCheckedBox = (g, rect) => g.DrawImage(ckbRemember_checked, rect);

            // 没有左侧小图标
            _ProvisionLabel = new DrwLabel(this)
            {
                Text = "我已阅读并同意该",
                ForeColor = ColorTranslator.FromHtml("#D1D1D1")
            };
            // Clicking the plain label text toggles the agreement box, as a checkbox caption
            // would.
            _ProvisionLabel.Click += (s, e) =>
            {
                cbBox_argeeProtocol.Checked = !cbBox_argeeProtocol.Checked;
            };
            // 条款
            _ShowProvisionLabel = new DrwLabel(this)
            {
                Text = "软件使用条款",
                EnabelClick = true,
                ForeColor = ColorTranslator.FromHtml("#D1D1D1"),
                EnterColor = ColorTranslator.FromHtml("#22A2FA")
            };
            // Opens the terms document in a modal dialog.
            _ShowProvisionLabel.Click += ShowProvisionLabel_Click;


            _appVersion = "Version " + Application.ProductVersion;

            _cbArea = new UnEditDrwComboBoxByTable<string>(this);
            _cbArea.BorderColor = ColorTranslator.FromHtml("#FF1E1C2F");
            _cbArea.lbTextBoxEx.BackColor = ColorTranslator.FromHtml("#FF1E1C2F");
            _cbArea.drwButton.BackColor = ColorTranslator.FromHtml("#FF1E1C2F"); ;
            _cbArea.lbTextBoxEx.ForeColor = Color.FromArgb(255, 255, 255);
            _cbArea.lbTextBoxEx.Font = Common.FontCommon.TextFontBigBold;
            _cbArea.ImageDown = CoreRes.icon_down_small;
            _cbArea.ImageUp = CoreRes.icon_up_small;
            _cbArea.numberWidth = 100;
            _cbArea.isFillBtnImageRect = false;
            // Only AreaCode reaches the combo box. Each entry becomes "+" plus the code; for
            // example, 852 becomes "+852".
            List<Area> areasList = new List<Area>();
            areasList.Add(new Area()
            {
                AreaDesc = "中国大陆",
                AreaCode = 86.ToString(),
            });
            areasList.Add(new Area()
            {
                AreaDesc = "中国香港",
                AreaCode = 852.ToString(),
            });
            areasList.Add(new Area()
            {
                AreaDesc = "新西兰",
                AreaCode = 64.ToString(),
            });
            _cbArea.DataSources = areasList.Select(m => new CboxNum<string>()
            {
                Number = $"+{m.AreaCode}",
            }).ToArray();

            // The interpolation yields "+86", which matches the first data-source entry.
            _cbArea.SelectedText = $"{"+"}{86}";

            // 账户输入框
            TxtAccount = new DefAlphaBlendTextBox
            {
                Location = new Point(116, 215),
                Size = new Size(200, 23),
                TabStop = false,
                Font = Common.FontCommon.TextFontBigBold,
                ForeColor = Color.FromArgb(255, 255, 255),
                BackAlpha = 0,
                PlaceHolder = "请输入账号",
                BackColor = ColorTranslator.FromHtml("#1e1c2f"),
                BorderStyle = BorderStyle.None,
                TabIndex = 1
            };
            // Typing in either box clears the error message through LastLoginError.
            TxtAccount.TextChanged += TxtAccount_TextChanged;
            // TabStop is false, so Tab and Enter are handled by FrmLogin_KeyPress on both boxes
            // and on the form.
            TxtAccount.KeyPress += FrmLogin_KeyPress;
            TxtAccount.Bounds = new Rectangle(76, 226, 104, 18);
            Controls.Add(TxtAccount);


            // 密码输入框
            TxtPassword = new DefAlphaBlendTextBox
            {
                Location = new Point(116, 259),
                Size = new Size(200, 23),
                TabStop = false,
                Font = Common.FontCommon.TextFontBigBold,
                ForeColor = Color.FromArgb(255, 255, 255),
                BackAlpha = 0,
                PlaceHolder = "请输入您的密码",
                BackColor = ColorTranslator.FromHtml("#1e1c2f"),
                BorderStyle = BorderStyle.None,
                PasswordChar = '●',
                TabIndex = 2
            };
            TxtPassword.TextChanged += TxtAccount_TextChanged;
            TxtPassword.KeyPress += FrmLogin_KeyPress;
            TxtPassword.Bounds = new Rectangle(76, 275, 104, 18);
            Controls.Add(TxtPassword);


            // 显示密码
            _btnShowPassword = new DrwButton(this)
            {
                BackColor = Color.Transparent,
                MouseEnteredBgColor = Color.Transparent,
                Icon = CoreRes.icon_login_hpwd,
                MouseEnterIcon = CoreRes.icon_login_hpwd_focus,
            };
            _btnShowPassword.Click += _btnShowPassword_Click;

            //忘记密码
            _ForgetPwdLabel = new DrwLabel(this)
            {
                Text = "忘记密码",
                EnabelClick = true,
                Font = Common.FontCommon.TextFont,
                ForeColor = Color.FromArgb(186, 186, 186),
                EnterColor = ColorTranslator.FromHtml("#EB2832"),
            };
            _ForgetPwdLabel.Click += ForgetPwd_Click;

            // Centered on the primary monitor. For example, on a 1920×1080 screen the 610×320
            // rectangle starts at (655, 380).
            WelcomeGifRect.Size = new Size(610, 320);
            WelcomeGifRect.Location = new Point(SystemInformation.PrimaryMonitorSize.Width / 2 - WelcomeGifRect.Width / 2, SystemInformation.PrimaryMonitorSize.Height / 2 - WelcomeGifRect.Height / 2);


            // GetRecord also restores the agreement box from the same file, even when no account
            // was remembered.
            string lastAccNum = GetRecord();
            if (!string.IsNullOrEmpty(lastAccNum))
            {
                TxtAccount.Text = lastAccNum;
                _AccRecordCkBox.Checked = true;
            }
            ClientSize = new Size(414, 736);
            KeyPress += FrmLogin_KeyPress;
            Load += Form_Load;
            Shown += FrmLoginBase_ShownAsync;
            MouseDown += FrmLoginBase_MouseDown;
            // The form always opens in live mode. The next AccRecord call writes ProOrSim "true"
            // back to the file and creates the file if it does not exist.
            Flag = 0;
            AccRecord(_AccRecordCkBox.Checked, TxtAccount.Text);
            // Must run after the account text is restored, because the channel file name is built
            // from TxtAccount.Text.
            InitListBox();
            InitTradeSourceListBox();
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // Plays a 500 ms window animation on the form's handle when the form loads.
            Win32.AnimateWindow(Handle, 500, 0x80000);
        }

        /// <summary>
        /// Builds the two-entry trade-source list. Any failure is only logged, so the form still
        /// opens.
        /// </summary>
        private void InitTradeSourceListBox()
        {
            try
            {
                listBoxTradeSource = new DrwListBox<Select>(this);
                listBoxTradeSource.ListSelect = new List<Select>() { new Select(0, "HK"), new Select(1, "CN") };
                listBoxTradeSource.Visible = false;
                listBoxTradeSource.StringLeft = 2;
                listBoxTradeSource.StringTop = 5;
                listBoxTradeSource.RowHeight = 26;
                listBoxTradeSource.BackColor = listBoxTradeSource.CellNormalBColor = Common.ColorCommon.CrComboBack;
                listBoxTradeSource.CellBorderColor = Common.ColorCommon.CrComboBorder1;
                listBoxTradeSource.Font = Common.FontCommon.TextFont;
                listBoxTradeSource.ForeColor = Common.FontColorCommon.CrCombox;
                listBoxTradeSource.ModalRectangle = new Rectangle(10, 10, 0, 0);
                listBoxTradeSource.MouseEnteredBgColor = Common.ColorCommon.CrComboSelectedBack;
                listBoxTradeSource.CustomDrawCell = (int row, int col, RectangleF rctDrw, bool isSelected, Graphics g, string CellType) =>
                {
                    return string.Empty;
                };
                listBoxTradeSource.CellMouseClick += ListBoxTradeSource_CellMouseClick;
                InitTistBoxTradeSourceBySaveFile();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"初始化渠道选择框异常:{ex}");
            }
        }

        /// <summary>
        /// The trade source lives in globolConfigServer rather than in a file here, so this step
        /// only repaints the selector area.
        /// </summary>
        private void InitTistBoxTradeSourceBySaveFile()
        {
            // 文件不存在，不再另外读文件，在InitListBox()选择通道方法中已进行读取
            Invalidate(rctSelectTradeSource);
        }

        /// <summary>
        /// Hides the list after a pick. Only a pick that differs from the current source updates
        /// the global setting and refreshes the market node list. For example, picking "CN" (index
        /// 1) while the source is 0 sets it to 1 and refreshes; picking the current one does
        /// nothing more.
        /// </summary>
        private void ListBoxTradeSource_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            listBoxTradeSource.Invalidate();
            Invalidate(rctSelectTradeSource);
            listBoxTradeSource.Visible = false;
            if (listBoxTradeSource.SelectedIndex != (int)globolConfigServer.tradeSource)
            {
                globolConfigServer.tradeSource = (TradeSource)listBoxTradeSource.SelectedIndex;
                marketConfigServer.RefrashConnectNodeList();
            }
        }

        /// <summary>
        /// Clicking a selector's arrow or its text area opens its list. Any other click on the form
        /// closes it. The channel picker also sets isCanSelectCts to true when opened and false
        /// when closed.
        /// </summary>
        private void FrmLogin_MouseClick(object sender, MouseEventArgs e)
        {
            if (rctSelectChannel.Contains(e.Location) || channelRect.Contains(e.Location))
            {
                listBox.Visible = isCanSelectCts = true;
            }
            else
            {
                if (rctSelectChannel.Contains(e.Location) && listBox.Visible)
                {
                    isCanSelectCts = true;
                }
                else
                {
                    isCanSelectCts = false;
                }
                listBox.Visible = false;
            }
            if (rctSelectTradeSource.Contains(e.Location) || rctTradeSource.Contains(e.Location))
            {
                listBoxTradeSource.Visible = true;
            }
            else
            {
                if (rctSelectTradeSource.Contains(e.Location) && listBoxTradeSource.Visible)
                {
                    listBoxTradeSource.Visible = true;
                }
                listBoxTradeSource.Visible = false;
            }
        }

        #region 通道选择

        private int ShowSelectRow;
        bool isCanSelectCts = false;
        /// <summary>
        /// 选择对应的通道信息，在打开列表选择后属性可能会被清空
        /// </summary>
        public ChannelInfo selectChannelInfo { get; set; }

        /// <summary>
        /// 初始化渠道选择框
        /// </summary>
        private void InitListBox()
        {
            try
            {
                listBox = new DrwListBox<Select>(this);
                var list = symbolDataService.channelInfos.Select(a => new Select(a.number, a.numberName)).ToList();
                listBox.ListSelect = list;
                // ToList never returns null, so the height is 26 × count; for example, 3 channels
                // give 78.
                rctListBoxHight = list == null ? 0 : 26 * list.Count;
                listBox.Visible = false;
                listBox.StringLeft = 2;
                listBox.StringTop = 5;
                listBox.RowHeight = 26;
                listBox.BackColor = listBox.CellNormalBColor = Common.ColorCommon.CrComboBack;
                listBox.CellBorderColor = Common.ColorCommon.CrComboBorder1;
                listBox.Font = Common.FontCommon.TextFont;
                listBox.ForeColor = Common.FontColorCommon.CrCombox;
                listBox.ModalRectangle = new Rectangle(10, 10, 0, 0);
                listBox.MouseEnteredBgColor = Common.ColorCommon.CrComboSelectedBack;
                listBox.CustomDrawCell = (int row, int col, RectangleF rctDrw, bool isSelected, Graphics g, string CellType) =>
                {
                    return string.Empty;
                };
                listBox.CellMouseClick += ListBox_CellMouseClick;
                // FirstOrDefault gives null when no channel has number 3.
                selectChannelInfo = symbolDataService.channelInfos.Where(a => a.number == 3).FirstOrDefault();
                //读文件，比找账号，然后展示对应的通道
                string saveFileDic = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTradePro\ChannelInfo\";
                // The file is "<trimmed account>.txt" under the user's roaming
                // AppData\VTradePro\ChannelInfo folder. With no account restored the name is just
                // ".txt". An empty result keeps the default channel.
                string info = TxtFileHelp.GetFile(TxtAccount.Text.Trim() + ".txt", saveFileDic);
                if (!string.IsNullOrEmpty(info))
                {
                    selectChannelInfo = JsonConvert.DeserializeObject<ChannelInfo>(info);
                    Invalidate(rctSelectChannel);
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"初始化渠道选择框异常:{ex}");
            }
        }

        /// <summary>
        /// The clicked row index is matched against each channel's number, not its list position.
        /// For example, clicking row 2 selects the channel whose number is 2, or null if none has
        /// that number.
        /// </summary>
        private void ListBox_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            ShowSelectRow = e.RowIndex;
            selectChannelInfo = symbolDataService.channelInfos.Where(a => a.number.Equals(ShowSelectRow)).FirstOrDefault();
            listBox.Invalidate();
            Invalidate(rctSelectChannel);
            listBox.Visible = false;
        }
        #endregion

        /// <summary>
        /// Pressing on a dot pauses its fade, and pressing again resumes it. Presses elsewhere
        /// leave the animations alone.
        /// </summary>
        private void FrmLoginBase_MouseDown(object sender, MouseEventArgs e)
        {
            if (redPointRect.Contains(e.Location))
            {
                if (animRedPoint.CurrentStatus == AnimatorStatus.Paused)
                {
                    animRedPoint.Resume();
                }
                else
                {
                    animRedPoint.Pause();
                }
            }
            else if (bluePointRect.Contains(e.Location))
            {
                if (animBluePoint.CurrentStatus == AnimatorStatus.Paused)
                {
                    animBluePoint.Resume();
                }
                else
                {
                    animBluePoint.Pause();
                }
            }
        }

        /// <summary>
        /// Setting PasswordChar to '\0' shows the text in plain form. The icons are swapped so they
        /// match the current mode.
        /// </summary>
        private void _btnShowPassword_Click(object sender, EventArgs e)
        {
            if (TxtPassword.PasswordChar == '●')
            {
                TxtPassword.PasswordChar = '\0';
                _btnShowPassword.Icon = CoreRes.icon_login_spwd;
                _btnShowPassword.MouseEnterIcon = CoreRes.icon_login_spwd_focus;
            }
            else
            {
                TxtPassword.PasswordChar = '●';
                _btnShowPassword.Icon = CoreRes.icon_login_hpwd;
                _btnShowPassword.MouseEnterIcon = CoreRes.icon_login_hpwd_focus;
            }
        }
        /// <summary>
        /// The blue dot starts 1200 ms after the red one so the two pulses are offset. Both start
        /// only once the form is shown.
        /// </summary>
        private async void FrmLoginBase_ShownAsync(object sender, EventArgs e)
        {
            this.PlayRedPoint();
            await Task.Delay(1200);
            this.PlayBluePoint();
        }

        /// <summary>
        /// The dialog gets this form's icon and blocks until it is closed.
        /// </summary>
        private void ShowProvisionLabel_Click(object sender, EventArgs e)
        {
            var formProvision = new FormProvision(Icon);
            // 找不到条款文件时构造函数已Close(即释放), 再ShowDialog会抛出并让登录窗一直禁用(收不到键盘)
            if (!formProvision.IsDisposed)
            {
                formProvision.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the password-recovery web page with the system's default handler.
        /// </summary>
        private void ForgetPwd_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.renvavan.example/login-pwd/find/step1");
        }

        /// <summary>
        /// The checkbox does not flip itself, so the handler toggles it. The record is then saved
        /// at once, which writes an empty AccNum when the box is unchecked.
        /// </summary>
        private void AccRecordCkBox_Click(object sender, EventArgs e)
        {
            _AccRecordCkBox.Checked = !_AccRecordCkBox.Checked;
            AccRecord(_AccRecordCkBox.Checked, TxtAccount.Text);
        }

        private void TxtAccount_TextChanged(object sender, EventArgs e)
        {
            LastLoginError = string.Empty;
        }

        /// <summary>
        /// Hooked on the form and both text boxes. Both boxes have TabStop false, so Tab is routed
        /// here. Enter goes through the same click path, including the agreement check. The form
        /// sees a box's keys first (KeyPreview), so a key it takes is marked handled and not run twice.
        /// </summary>
        private void FrmLogin_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Tab and Enter are consumed here; every other key passes through unchanged.
            switch (e.KeyChar)
            {
                case '\t':
                    ProcessTabKeyPress();
                    e.Handled = true;
                    break;
                case '\r':
                    // The null EventArgs is forwarded unchanged to Login by the button's click
                    // handler.
                    BtnLogin.OnClick(null);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Tab toggles focus between the two boxes. From anywhere else it lands on the account box.
        /// </summary>
        private void ProcessTabKeyPress()
        {
            if (TxtAccount.Focused)
            {
                TxtPassword.Focus();
            }
            else if (TxtPassword.Focused)
            {
                TxtAccount.Focus();
            }
            else
            {
                TxtAccount.Focus();
            }
        }

        /// <summary>
        /// Locks the window in place, hides both text boxes and starts the welcome GIF. The frame
        /// handler counts frame changes and repaints the form on each one. After the 58th change
        /// (_gifFrame &gt; 57) it calls GotoMainForm, marshalling through Invoke when the callback
        /// is off the UI thread.
        /// </summary>
        protected void AnimateImage()
        {
            Moveable = false;
            if (_currentlyAnimating)
            {
                return;
            }
            _gifFrame = 0;
            ImageAnimator.Animate(BmpGifWelcome, (obj, e) =>
            {
                _gifFrame++;
                if (_gifFrame > 57)
                {
                    if (InvokeRequired)
                    {
                        Invoke(new Action(GotoMainForm));
                    }
                    else
                    {
                        GotoMainForm();
                    }
                }
                Invalidate();
            });
            ExControl.Visible(TxtAccount, false);
            ExControl.Visible(TxtPassword, false);
            _currentlyAnimating = true;
        }

        /// <summary>
        /// 保存登录账号记录
        /// </summary>
        private void AccRecord(bool isRecord, string txtAcc)
        {
            try
            {
                string proOrSim = Flag == 0 ? "true" : "false";
                if (!isRecord)
                {
                    txtAcc = "";
                }
                string fileName = AccRecordName;
                XmlDocument doc = new XmlDocument();
                if (!File.Exists(fileName))
                {
                    XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    doc.AppendChild(declaration);
                    XmlElement root = doc.CreateElement("", "Account", "");
                    root.SetAttribute("IsRecord", isRecord.ToString());
                    root.SetAttribute("AccNum", txtAcc);
                    root.SetAttribute("ProOrSim", proOrSim);
                    root.SetAttribute("IsArgeeProtocol", cbBox_argeeProtocol.Checked.ToString());
                    doc.AppendChild(root);
                    doc.Save(fileName);
                    return;
                }
                doc.Load(fileName);
                XmlElement account = (XmlElement)doc.SelectSingleNode("Account");
                account.SetAttribute("IsRecord", isRecord.ToString());
                account.SetAttribute("AccNum", txtAcc);
                account.SetAttribute("ProOrSim", proOrSim);
                account.SetAttribute("IsArgeeProtocol", cbBox_argeeProtocol.Checked.ToString());
                doc.Save(fileName);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"保存登陆账号记录异常:{ex}");
            }
        }

        /// <summary>
        /// 读取本地保存的账号
        /// </summary>
        private string GetRecord()
        {
            string accNum = "";
            string fileName = AccRecordName;
            XmlDocument doc = new XmlDocument();
            try
            {
                if (!File.Exists(fileName))
                {
                    return accNum;
                }
                doc.Load(fileName);
                XmlElement account = (XmlElement)doc.SelectSingleNode("Account");
                if (bool.Parse(account.GetAttribute("IsRecord")))
                {
                    accNum = account.GetAttribute("AccNum");
                }
                if (bool.TryParse(account.GetAttribute("IsArgeeProtocol"), out bool isArgee))
                {
                    cbBox_argeeProtocol.Checked = isArgee;
                }
                return accNum;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("读取本地保存的账号报错！" + ex.Message);
                return accNum;
            }
        }

        /// <summary>
        /// Reads the saved mode into Flag. A missing file or an empty ProOrSim gives live mode (0),
        /// and the empty case is also written back as "true". Otherwise "true" in any letter case
        /// gives 0 and anything else gives 1; for example, "True" gives 0 and "false" gives 1.
        /// </summary>
        private void LogOn()
        {
            string fileName = AccRecordName;
            XmlDocument doc = new XmlDocument();
            if (!File.Exists(fileName))
            {
                Flag = 0;
                return;
            }
            doc.Load(fileName);
            XmlElement account = (XmlElement)doc.SelectSingleNode("Account");
            if (string.IsNullOrEmpty(account.GetAttribute("ProOrSim")))
            {
                account.SetAttribute("ProOrSim", "true");
                doc.AppendChild(account);
                doc.Save(fileName);
                Flag = 0;
                return;
            }
            Flag = account.GetAttribute("ProOrSim").Equals("true", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it and returns OK to the
        /// caller.
        /// </summary>
        public void GotoMainForm()
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Base mouse-down handling is skipped when the press lands on any drawn widget, either
        /// list or either selector area. Because every drawn widget is listed, base handling only
        /// runs on empty parts of the form. The widget rectangles come from the last paint.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point location = e.Location;
            if (BtnLogin.ClientRectangle.Contains(location)
                || _AccRecordCkBox.ClientRectangle.Contains(location)
                || _ForgetPwdLabel.ClientRectangle.Contains(location)
                || _ShowProvisionLabel.ClientRectangle.Contains(location)
                || _RadioPro.ClientRectangle.Contains(location)
                || _RadioSim.ClientRectangle.Contains(location)
                || _btnShowPassword.ClientRectangle.Contains(location)
                || cbBox_argeeProtocol.ClientRectangle.Contains(location)
                || cbBox_Daliy.ClientRectangle.Contains(location)
                || _ProvisionLabel.ClientRectangle.Contains(location)
                || listBox.ClientRectangle.Contains(location) || rctSelectChannel.Contains(location) || channelRect.Contains(location)
                || listBoxTradeSource.ClientRectangle.Contains(location) || rctSelectTradeSource.Contains(location) || rctTradeSource.Contains(location))
            {
                return;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Shows a hand cursor over clickable drawn widgets and an arrow elsewhere. The list and
        /// selector areas are not included, so they keep the arrow.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point location = e.Location;
            if (_ForgetPwdLabel.ClientRectangle.Contains(location)
                || _AccRecordCkBox.ClientRectangle.Contains(location)
                || _ShowProvisionLabel.ClientRectangle.Contains(location)
                || BtnLogin.ClientRectangle.Contains(location)
                || _RadioPro.ClientRectangle.Contains(location)
                || _RadioSim.ClientRectangle.Contains(location)
                || _btnShowPassword.ClientRectangle.Contains(location)
                || cbBox_argeeProtocol.ClientRectangle.Contains(location)
                || _ProvisionLabel.ClientRectangle.Contains(location)
                || cbBox_Daliy.ClientRectangle.Contains(location))
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Switching mode also saves it right away, so the file's ProOrSim follows the radio.
        /// </summary>
        private void Pro_Sim_Click(object sender, EventArgs e)
        {
            Flag = sender == _RadioPro ? 0 : 1;
            AccRecord(_AccRecordCkBox.Checked, TxtAccount.Text);
        }

        /// <summary>
        /// Paints every drawn widget at fixed client coordinates; these are also the rectangles the
        /// mouse handlers hit-test. Nothing is drawn once IsLogined is set.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            if (IsLogined)
            {
                return;
            }
            g.SmoothingMode = SmoothingMode.HighQuality;
            Rectangle pwdIconRect = new Rectangle(50, 276, 16, 18);
            g.DrawImageUnscaled(_PwdImage, pwdIconRect);
            Rectangle accountIconRect = new Rectangle(50, 226, 16, 18);
            g.DrawImageUnscaled(ProRes.icon_login_account2, accountIconRect);
            using (Pen linePen = new Pen(Color.FromArgb(153, 153, 153), 1f))
            {
                g.DrawLine(linePen, 50, 254, 365, 254);
                g.DrawLine(linePen, 50, 303, 365, 303);
                // Keeps the account box's right edge at x = 347. With Left at 76 the width is 271,
                // and the password box is 22 pixels narrower at 249.
                int txtWidth = 347 - TxtAccount.Left;
                if (TxtAccount.Width != txtWidth)
                {
                    TxtAccount.Width = txtWidth;
                }
                txtWidth -= 22;
                if (TxtPassword.Width != txtWidth)
                {
                    TxtPassword.Width = txtWidth;
                }
            }
            imgRect = new RectangleF(120f, 104.4f, 173.9f, 30f);
            g.DrawImage(_TitleImg, imgRect);
            _RadioPro.Draw(g, new Rectangle(127, 164, 70, 22));
            _RadioSim.Draw(g, new Rectangle(217, 164, 70, 22));
            _ErroLabel.Text = _lastLoginError;
            _ErroLabel.Draw(g, new Rectangle(115, 442, 188, 16));
            BtnLogin.Draw(g, new Rectangle(50, 360, 314, 36));
            _AccRecordCkBox.Draw(g, new Rectangle(50, 314, 82, 16));
            cbBox_argeeProtocol.Draw(g, new Rectangle(115, 419, 12, 12));
            _ProvisionLabel.Draw(g, new Rectangle(131, 416, 96, 16));
            _ShowProvisionLabel.Draw(g, new Rectangle(228, 416, 75, 16));
            // The trade-source selector is painted only in live mode. Its list grows upward from y
            // = 708; with 2 entries it is 52 pixels tall, spanning y 656 to 708.
            if (Flag == 0)
            {
                rctSelectTradeSource = new Rectangle(30, 712, 12, 12);
                g.DrawImage(ProRes.SelectCombox, rctSelectTradeSource);
                int listHeight = listBoxTradeSource.ListSelect.Count * 26;
                Rectangle listRect = new Rectangle(30, 708 - listHeight, 39, listHeight);
                listBoxTradeSource.Draw(g, listRect);
                // Shows the enum name of the current source, such as "HK".
                string tradeSourceText = globolConfigServer.tradeSource.ToString();
                SizeF tradeSourceSize = g.MeasureString(tradeSourceText, Common.FontCommon.TextFontSmall);
                rctTradeSource = new RectangleF(new PointF(10f, 712f), tradeSourceSize);
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(60, 255, 255, 255)))
                {
                    g.DrawString(tradeSourceText, Common.FontCommon.TextFontSmall, brush, rctTradeSource);
                }
            }
            SizeF versionSize = g.MeasureString(_appVersion, Common.FontCommon.TextFontSmall);
            // Right-aligned with a 5-pixel margin, on the same baseline row as the trade-source
            // text.
            RectangleF versionRect = new RectangleF(new PointF(Width - versionSize.Width - 5f, 712f), versionSize);
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(60, 255, 255, 255)))
            {
                g.DrawString(_appVersion, Common.FontCommon.TextFontSmall, brush, versionRect);
            }
            // Drawn through the attributes last set by PlayRedPoint, so the dot's opacity follows
            // the animation.
            g.DrawImage(redPoint, redPointRect, 0, 0, redPoint.Width, redPoint.Height, GraphicsUnit.Pixel, redPointAttributes);
            g.DrawImage(bluePoint, bluePointRect, 0, 0, redPoint.Width, redPoint.Height, GraphicsUnit.Pixel, bluePointAttributes);
        }

        /// <summary>
        /// Uses an identity color matrix whose alpha entry is replaced on each animation frame with
        /// value/100. For example, a value of 50 gives Matrix33 = 0.5 and draws the dot at half
        /// opacity. A new ImageAttributes is swapped in and only the dot's rectangle is repainted.
        /// </summary>
        private void PlayBluePoint()
        {
            float[][] matrixItems =
            {
                new float[] { 1, 0, 0, 0, 0 },
                new float[] { 0, 1, 0, 0, 0 },
                new float[] { 0, 0, 1, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            };
            ColorMatrix blueMatrix = new ColorMatrix(matrixItems);
            animBluePoint.Play(new SafeInvoker<float>(opacity =>
            {
                blueMatrix.Matrix33 = opacity / 100f;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(blueMatrix);
                bluePointAttributes = attributes;
                Invalidate(bluePointRect);
            }));
        }

        /// <summary>
        /// Same fade as PlayBluePoint, applied to the red dot's attributes and rectangle.
        /// </summary>
        private void PlayRedPoint()
        {
            float[][] matrixItems =
            {
                new float[] { 1, 0, 0, 0, 0 },
                new float[] { 0, 1, 0, 0, 0 },
                new float[] { 0, 0, 1, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            };
            ColorMatrix redMatrix = new ColorMatrix(matrixItems);
            animRedPoint.Play(new SafeInvoker<float>(opacity =>
            {
                redMatrix.Matrix33 = opacity / 100f;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(redMatrix);
                redPointAttributes = attributes;
                Invalidate(redPointRect);
            }));
        }


        /// <summary>
        /// Radio shown as a rounded outline with centered text. The outline and text are red when
        /// checked, white on hover and grey otherwise.
        /// </summary>
        private class DrwRadioSP : DrwRadio
        {
            public DrwRadioSP(Control control) : base(control)
            {
                Font = new Font("微软雅黑", 12f, GraphicsUnit.Pixel);
                BackColor = Color.FromArgb(40, 41, 43);
            }

            public override void Draw(Graphics g, Rectangle rect)
            {
                // Storing the drawn rectangle is what lets OnMouseDown and OnMouseMove hit-test
                // this radio.
                ClientRectangle = rect;
                var borRadius = 3.0f;
                var borSize = 1.0f;
                var borColor = Checked ? ColorTranslator.FromHtml("#EB2832")
                    : MouseEntered ? ColorTranslator.FromHtml("#FFFFFF") :
                    ColorTranslator.FromHtml("#666666");
                // Width and height are reduced by 1 so the 1-pixel outline's right and bottom
                // edges stay inside the rectangle.
                var borPath = DrawUtil.DrawRoundRect(rect.X, rect.Y, rect.Width - 1, rect.Height - 1, borRadius);
                using (var bor = new Pen(borColor, borSize))
                using (var fg = new SolidBrush(borColor))
                {
                    g.DrawPath(bor, borPath);
                    g.DrawString(Text, Font, fg, borPath.GetBounds(), Common.StringFormats.MiddleCenter);
                }
            }
        }

        /// <summary>
        /// 提供者
        /// </summary>
        private class FormProvision : NoBorderForm
        {
            /// <summary>
            /// Shows povision.pdf from the application folder in a WebView2 below a 30-pixel top
            /// strip. When the file is missing, the constructor shows a message and closes the form
            /// before any WebView2 is created.
            /// </summary>
            public FormProvision(Icon icon)
            {
                ClientSize = new Size(700, 600);
                StartPosition = FormStartPosition.CenterScreen;
                this.BackColor = System.Drawing.Color.FromArgb(26, 27, 26);
                this.Text = "软件使用条款";

                // 获取 PDF 文件路径
                string pdfPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "povision.pdf");

                // 检查文件是否存在
                if (!File.Exists(pdfPath))
                {
                    MessageBox.Show("找不到条款文件：" + pdfPath);
                    Close();
                    return;
                }

                WebView2 webView = new WebView2
                {
                    Dock = DockStyle.None
                };
                
                // 设置 WebView2 占满客户区
                webView.Size = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - 30); // 留30像素标题栏
                webView.Location = new System.Drawing.Point(0, 30);
                this.Controls.Add(webView);

                // Loading continues after the constructor returns. Navigation happens once the
                // WebView2 runtime is ready.
                LoadWebView2Async(webView, pdfPath);
            }

            /// <summary>
            /// This is async void, so no caller can observe its failures. Runtime-initialization
            /// and navigation errors are caught here and shown in a message box.
            /// </summary>
            private async void LoadWebView2Async(WebView2 webView, string pdfPath)
            {
                try
                {

                    await webView.EnsureCoreWebView2Async(null);
                    // Navigates to the local file path so the WebView2 built-in viewer renders the
                    // PDF.
                    webView.CoreWebView2.Navigate(pdfPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("加载PDF失败：" + ex.Message);
                }
            }
        }

    }
}
