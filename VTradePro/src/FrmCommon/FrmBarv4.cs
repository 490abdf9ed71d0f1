/*
 * Runs the client's main floating bar. The constructor stores the injected services, shows the
 * stock login dialog, builds owner-drawn buttons, and subscribes to connection, order, fill, risk
 * and API events; AddBackground then paints the bar from fields. Position, fund and statistics
 * replies land in fields such as lstPos, fund, FFunds and statisticDataC, and are written into
 * keyed cells of BaseBar, which BarFactory rebuilds whenever the bar type changes. Connection
 * flags are set through properties that stamp online and stop times, swap the footer icon and open
 * stacked FrmServerStatus popups. A 500 ms thread-pool timer enforces a 30 s grace period after
 * login, blocks orders after 5 s without market data, and closes popups 3 s after reconnection.
 * Futures fills turn stored stop orders into take-profit or stop-loss conditions, and the exit
 * button, a kick-off push and closing the form all close the clients, save state and end the
 * process with Environment.Exit.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.Control.Bar;
using GALMEZA.Service;
using GALMEZA.Service.AutoSell;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Market.Sf.SfMarketServer;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.PushMarketDelay;
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.ProLoginManage.ProLoginManageServer;
using GALMEZA.Service.ProOmsMiddle.DealerBossCompair;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.RiskMgt.HsRiskServer;
using GALMEZA.Service.RiskMgt.ServerImp;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.Service.Storage.Quant;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Interface;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.TradeModel.Hs.Risk;
using GALMEZA.Service.TradeOpenApi.ServerImp;
using GALMEZA.Service.UserInfo;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using static GALMEZA.UI.Core.DrawUtil;
using GALMEZA.UI.Core.Forms;
using static GALMEZA.UI.ViewModel.ModelEnum;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro.App_Code.Global;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.CmptQuant;
using VTradePro.FrmAbstract;
using VTradePro.FrmStock;
using VTradePro.Global;
using WinFormAnimation;
using static GALMEZA.Control.Bar.BarFactory;
using UI.Style.Common;
using VTradePro.FrmQuant;

namespace VTradePro.FrmCommon
{
    public class FrmBarv4 : NoBorderForm
    {
        /// <summary>
        /// Set from HsLogin.Instance.strategyNo in the constructor and drawn at the top right of
        /// the bar; AddBackground measures it on every paint to size idRect.
        /// </summary>
        private string StockId;
        /// <summary>
        /// Thread-pool timer whose callback RefreshStatisticDataStock asks the stock trade client
        /// for statistics; its state argument is null and is ignored by the callback.
        /// </summary>
        private System.Threading.Timer timerStock;
        private System.Threading.Timer timerClock;
        /// <summary>
        /// Last stock funds reply stored by GetFunds; it stays null until the first reply, and
        /// UpdataFunds and UpdataStockPos skip their work while it is null.
        /// </summary>
        private GALMEZA.Service.Model.Funds fund;
        /// <summary>
        /// Rebuilt on each paint from the measured width of StockId plus one pixel, so a longer id
        /// widens the drawn area.
        /// </summary>
        private Rectangle idRect;//客户号显示区域
        /// <summary>
        /// Where lbRisk is drawn; OnMouseDown uses it to keep presses on the risk label from
        /// reaching the base form's mouse handling.
        /// </summary>
        private Rectangle lbRiskRct = new Rectangle(284, 88, 200, 30);//风控状态显示区域
        /// <summary>
        /// Held while a risk popup is placed and shown, so two risk events cannot compute
        /// popLocationY and open popups at the same moment.
        /// </summary>
        private object lockRiskStatusFrm = new object();

        private FrmSetting frmPersonal;
        private BaseForm currFrmStockTrade;
        private BaseForm currFrmFuturesTrade;
        private FrmTradeMsg frmTradeMsg;
        private FrmAnnualBill frmAnnualBill;
        private FrmQuantMain frmQuant;
        private FrmTimer frmTimer;
        private BaseForm currFrmCondition;
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        /// <summary>
        /// Lock for the IsSMarketOnLine setter, which both the request and subscribe market clients
        /// call from their own StateChange handlers.
        /// </summary>
        private object IsSMarketOnLineObj = new object();

        /// <summary>
        /// Its token is passed to FutureTaskFactory in the constructor.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private HsMarket market = HsMarket.Instance;
        private MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;
        private IPushMarketDelayServer pushMarketDelayServer = PushMarketDelayServer.Instance;
        private GlobolConfigServer globolConfigServer = GlobolConfigServer.Instance;
        private DateTime showFrmRiskStartTime = DateTime.MinValue;

        /// <summary>
        /// Chosen once in the constructor from vTradeLogin.Platform, where "1" selects one icon and
        /// any other value the other; drawn at (8, 8) in a 98x16 box.
        /// </summary>
        private Bitmap platformIcon;

        private DrwButton btnFutureType = null;

        private DrwButton btnStockType = null;//港股控制台

        /// <summary>
        /// Tag holds a bool: true means the next click grows the bar, false means it shrinks back;
        /// BtnFlex_Click flips it.
        /// </summary>
        private DrwButton btnFlex;//展开

        private DrwButton btnRisk;//查看风控参数

        /// <summary>
        /// The type button that currently shows as focused; SwitchType_ClickAsync clears its focus
        /// before moving it to the clicked button.
        /// </summary>
        private DrwButton btnCurType;//控制台类型

        private DrwButton btnExit;//退出程序
        private DrwButton btnL2;//L2行情
        private DrwButton btnTos;// TOS交易
        private DrwButton btnTrade;//下单
        private DrwButton btnKLine;//K线图
        private DrwButton btnTradeInfo;//交易信息
        private DrwButton btnSelfSelcted;//自选
        private DrwButton btnCondition;//条件单
        private DrwButton btnSettings;//设置
        private DrwButton btnTicker;//ticker

        /// <summary>
        /// Every button made by InitBtnType, InitBtnFrm and InitBtnIcon is added here; OnMouseDown
        /// checks these rectangles to decide whether a press goes to the base form.
        /// </summary>
        private List<DrwButton> btnLst = new List<DrwButton>();//汇总按钮集合

        /// <summary>
        /// Moved down or up by the flex animation offset; its Y goes from 183 to 272 when fully
        /// expanded (183 + 89).
        /// </summary>
        private Rectangle flexBtnRct = new Rectangle(181, 183, 10, 6);//展开区域
        private Point flexLinePointEnd = new Point(8, 120);//线条终点
        /// <summary>
        /// Current extra height from the flex animation, from 0 to 89; AddBackground adds it to the
        /// top panel height and to the Y of the button grid.
        /// </summary>
        private int flexTop = 0;//flex区域顶部值
        /// <summary>
        /// Area where BaseBar is drawn; its height grows from 138 to 227 while the bar is expanded.
        /// </summary>
        private Rectangle BaseBarRct = new Rectangle(0, 58, 370, 138);//状态栏区域

        private Rectangle timeRct;//时间区域

        /// <summary>
        /// Recomputed on each paint from the measured clock text; TimerText invalidates just this
        /// area, and a press inside it opens FrmTimer.
        /// </summary>
        private Rectangle timerTextRct;

        /// <summary>
        /// Small circle for the unread-error dot; UnReadErrorCountChanged repaints only this area,
        /// and a press on it or on errorTextRct opens the trade message form.
        /// </summary>
        private Rectangle errorRct;

        private RectangleF errorIconRct;

        private RectangleF errorTextRct;

        private Rectangle footRct;

        private RectangleF conIconRct;

        private Rectangle conTextRct;
        /// <summary>
        /// Footer connection icon; UpdataLbIsOnLineText swaps it between unconnected, connecting
        /// and connected, and AddBackground draws it at conIconRct.
        /// </summary>
        private Image connectStateImage = ProRes.icon_connecting;
        /// <summary>
        /// Set in the constructor and again on paints where an annual bill exists; OnMouseDown
        /// checks this area to open the annual bill form.
        /// </summary>
        private Rectangle annualBillTextRct = new Rectangle();

        private Rectangle quantPlatRct = new Rectangle();

        /// <summary>
        /// 屏幕中的水平
        /// </summary>
        private int centerWidth;

        /// <summary>
        /// 屏幕中的垂直
        /// </summary>
        private int centerHight;

        /// <summary>
        /// Written by SendStopOrder from the matched contract's ContractSize; zero stops the
        /// stop-order placement.
        /// </summary>
        private int ContractMulti;//合约乘数
        /// <summary>
        /// Written by SendStopOrder from the contract's InitialMargin; used as the divisor of the
        /// take-profit and stop-loss ratio.
        /// </summary>
        private decimal cashDepositUnit;//期货保证金
        /// <summary>
        /// Percentage with two decimals that SendStopOrder passes to the condition service with
        /// each stop order.
        /// </summary>
        private decimal profitLossRadio;//止盈止损比率
        /// <summary>
        /// Sum of NoFeeProfit over the futures positions; added to FFunds.AssetBalance to give the
        /// futures total funds.
        /// </summary>
        private decimal FuturesNoFeePosProfit;//期货无费用市值

        private DrwLabel lbIsOnLine;	//连接状态提示
        private DrwLabel lbRisk;//风控状态

        /// <summary>
        /// Last risk info received from the risk server; HandelRiskUi reads it to compute the
        /// weekly and drawdown cells.
        /// </summary>
        private HsRiskInfo hsRiskInfo;//风控数据
        private bool isFMarketOnLine;
        /// <summary>
        /// Set when the futures market flag changes under futures permission; JudgeOnlineFrm clears
        /// it after refreshing the footer icon and the server popup.
        /// </summary>
        private bool isUpdataFMarketStatus;
        private DateTime updataFMarketStatusTime;
        /// <summary>
        /// With futures permission and a futures account, a change records the stop time (when
        /// going offline), restamps the online time, and leaves the footer and popup work to the
        /// timer through isUpdataFMarketStatus. Otherwise the value is only stored.
        /// </summary>
        public bool IsFMarketOnLine
        {
            get
            {
                return isFMarketOnLine;
            }
            set
            {
                if (VTradeFuturesLogin.FuturesPermission && !string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Account))
                {
                    if (isFMarketOnLine != value)
                    {
                        isFMarketOnLine = value;
                        if (isFMarketOnLine == false)
                        {
                            // UpdataStopOrder compares against this time: once the futures market
                            // has been offline for more than 5000 ms, futures orders are marked
                            // stopped.
                            futuresMarketStopTime = clock.Now;
                        }
                        // Stamps futuresOnlineTime only when both the futures market and trade
                        // flags are true, which starts the 3 s countdown to closing the futures
                        // popup.
                        UpdataFuturesOnlineTime();
                        // JudgeOnlineFrm acts on this flag once more than 1 s has passed since
                        // futuresMarketStopTime, then clears it.
                        isUpdataFMarketStatus = true;
                        
                    }
                }
                else
                {
                    if (isFMarketOnLine != value)
                    {
                        isFMarketOnLine = value;
                    }
                }
            }
        }
        /// <summary>
        /// Set while the kick-off dialog is open, so a second kick-off during that time returns
        /// without showing another dialog.
        /// </summary>
        private bool isShowFrmMsg = false;
        private bool isSMarketOnLine;
        /// <summary>
        /// Stays DateTime.MinValue until the futures market first goes offline under futures
        /// permission, so an offline flag with no recorded stop time already counts as offline for
        /// more than 5 s in UpdataStopOrder.
        /// </summary>
        private DateTime futuresMarketStopTime;
        private bool isFTradeOnLine;
        private DateTime stockMarketStopTime;
        private bool isSTradeOnLine;
        /// <summary>
        /// Stock market data counts as online only while both market clients are open (see
        /// InitOnline). With HK stock permission and an account, a change stamps times, updates the
        /// footer on the UI thread and opens or refreshes the stock popup.
        /// </summary>
        private bool IsSMarketOnLine
        {
            get
            {
                return isSMarketOnLine;
            }
            set
            {
                lock (IsSMarketOnLineObj)
                {
                    if (vTradeLogin.HKStockPermission && !string.IsNullOrEmpty(vTradeLogin.Account))
                    {
                        if (isSMarketOnLine != value)
                        {
                            isSMarketOnLine = value;
                            if (isSMarketOnLine == false)
                            {
                                stockMarketStopTime = clock.Now;
                            }

                            // Invoke runs the time stamp and the footer icon change on the UI
                            // thread and waits for them to finish before the popup logic runs.
                            Invoke(new Action(() =>
                            {
                                UpdataStockOnlineTime();
                                UpdataLbIsOnLineText();
                            }));
                            // Runs after the Invoke; ShowServerStatus takes its own lock and
                            // marshals the popup to the UI thread itself.
                            ShowServerStatus(TradeType.Stock);
                        }
                    }
                    else
                    {
                        if (isSMarketOnLine != value)
                        {
                            isSMarketOnLine = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only changes under futures permission with a futures account; otherwise an assignment
        /// leaves the flag as it was.
        /// </summary>
        public bool IsFTradeOnLine
        {
            get
            {
                return isFTradeOnLine;
            }

            set
            {
                if (VTradeFuturesLogin.FuturesPermission && !string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Account))
                {
                    if (isFTradeOnLine != value)
                    {
                        isFTradeOnLine = value;
                        // On reconnection, futures positions, cancellable orders and fills are
                        // reloaded, so the bar values catch up with anything missed while offline.
                        if (isFTradeOnLine)
                        {
                            FuturesCurrentInfo.Instance.RefreshFuturesPosition();
                            FuturesCurrentInfo.Instance.RefreshFuturesCancelList();
                            FuturesCurrentInfo.Instance.RefreshRealFuturesDeliver();
                        }
                        UpdataFuturesOnlineTime();
                        UpdataLbIsOnLineText();
                        ShowServerStatus(TradeType.Futures);
                    }
                }
            }
        }

        /// <summary>
        /// Only changes under HK stock permission with a stock account; on reconnection it reloads
        /// stock positions, cancellable orders and fills, then updates the footer on the UI thread.
        /// </summary>
        public bool IsSTradeOnLine
        {
            get
            {
                return isSTradeOnLine;
            }

            set
            {
                if (vTradeLogin.HKStockPermission && !string.IsNullOrEmpty(vTradeLogin.Account))
                {
                    if (isSTradeOnLine != value)
                    {
                        isSTradeOnLine = value;
                        if (isSTradeOnLine)
                        {
                            CurrentInfo.Instance.RefreshPosition();
                            CurrentInfo.Instance.RefreshCancelList();
                            CurrentInfo.Instance.RefreshRealDeliver();
                        }
                        Invoke(new Action(() =>
                        {
                            UpdataStockOnlineTime();
                            UpdataLbIsOnLineText();
                        }));
                        ShowServerStatus(TradeType.Stock);
                    }
                }
            }
        }
        private System.Drawing.SolidBrush brushOnLine;

        /// <summary>
        /// Time both futures flags last became true; UpdataFrmServerStatus closes the futures popup
        /// once this is more than 3 s old.
        /// </summary>
        private DateTime futuresOnlineTime;
        /// <summary>
        /// 期货上线时间
        /// </summary>
        private void UpdataFuturesOnlineTime()
        {
            if (IsFMarketOnLine && IsFTradeOnLine)
            {
                futuresOnlineTime = clock.Now;
            }
        }
        /// <summary>
        /// Time both stock flags last became true; UpdataFrmServerStatus closes the stock popup
        /// once this is more than 3 s old.
        /// </summary>
        private DateTime stockOnlineTime;
        /// <summary>
        /// 港股上线时间
        /// </summary>
        private void UpdataStockOnlineTime()
        {
            if (IsSMarketOnLine && IsSTradeOnLine)
            {
                stockOnlineTime = clock.Now;
            }
        }
        /// <summary>
        /// Picks the footer icon and brush from the connection flags of the markets the user has
        /// permission for: every flag false gives unconnected, every flag true gives connected, any
        /// mix gives connecting. For example, with both permissions, futures fully online and only
        /// stock market data down, the result is connecting. With neither permission no branch runs
        /// and the icon stays as it was.
        /// </summary>
        private void UpdataLbIsOnLineText()
        {
            string str = string.Empty;
            if (VTradeFuturesLogin.FuturesPermission && vTradeLogin.HKStockPermission)
            {
                if (!IsFMarketOnLine && !isFTradeOnLine && !IsSMarketOnLine && !isSTradeOnLine)
                {
                    connectStateImage = ProRes.icon_unconnect;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 26, 54));
                }
                else if (IsFMarketOnLine && IsSMarketOnLine && isFTradeOnLine && isSTradeOnLine)
                {
                    connectStateImage = ProRes.icon_connected;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(18, 189, 33));
                }
                else
                {
                    connectStateImage = ProRes.icon_connecting;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 181, 51));
                }
            }
            else if (VTradeFuturesLogin.FuturesPermission && !vTradeLogin.HKStockPermission)
            {
                if (!IsFMarketOnLine && !isFTradeOnLine)
                {
                    connectStateImage = ProRes.icon_unconnect;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 26, 54));
                }
                else if (IsFMarketOnLine && isFTradeOnLine)
                {
                    connectStateImage = ProRes.icon_connected;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(18, 189, 33));
                }
                else
                {
                    connectStateImage = ProRes.icon_connecting;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 181, 51));
                }
            }
            else if (!VTradeFuturesLogin.FuturesPermission && vTradeLogin.HKStockPermission)
            {
                if (!isSMarketOnLine && !isSTradeOnLine)
                {
                    connectStateImage = ProRes.icon_unconnect;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 26, 54));
                }
                else if (isSMarketOnLine && isSTradeOnLine)
                {
                    connectStateImage = ProRes.icon_connected;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(18, 189, 33));
                }
                else
                {
                    connectStateImage = ProRes.icon_connecting;
                    brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 181, 51));
                }
            }

            lbIsOnLine.Text = str;
            // Repaints the whole form so the footer icon drawn by AddBackground picks up the new
            // image.
            Invalidate();
        }

        /// <summary>
        /// RefreshTimerClock writes this field directly and then invalidates the whole form, so the
        /// targeted invalidation in TimerText is bypassed.
        /// </summary>
        public string timerText = "";

        /// <summary>
        /// Changes repaint only timerTextRct; setting the same text again does nothing.
        /// </summary>
        private string TimerText
        {
            get
            {
                return this.timerText;
            }
            set
            {
                if (this.timerText != value)
                {
                    this.timerText = value;
                    this.Invalidate(timerTextRct);
                }
            }
        }

        private readonly IServiceProvider service;
        /// <summary>
        /// Source of every elapsed-time check (grace period, stop-order blocking, popup closing),
        /// while the clock text uses DateTime.Now.
        /// </summary>
        private readonly IClock clock;

        /// <summary>
        /// 是否已登录账户
        /// </summary>
        private bool IsLoginFundAccount
        {
            get { return vTradeLogin.HKStockPermission || VTradeFuturesLogin.FuturesPermission; }
        }

        /// <summary>
        /// 港股交易信息发送接收类
        /// </summary>
        private ITradeMsg StockTradeMsg { get; set; }

        /// <summary>
        /// 期货
        /// </summary>
        private ITradeMsg FuturesTradeMsg { get; set; }

        private event EventHandler FuturesTradeInfoEvent;

        private readonly IPriceWarnMonitorService priceWarnMonitorService;

        private IConditionOperate conditionOperate;
        /// <summary>
        /// Factory keyed by market name; the constructor calls it with "Stock" and "Futures" to get
        /// the two condition services.
        /// </summary>
        private Func<string, IConditionService> conditionService;
        private IConditionService conditionFutruesService;
        private IConditionService conditionStockService;
        private IFuturesMarketService futuresMarket;
        private ITellezaRequestClient stockReqMarketClient;
        private ITellezaSubscribeClient stockSubMarketClient;

        private IHsRiskServerIo hsRiskServerIo;

        private readonly IHsRiskClient hsRiskClient;

        /// <summary>
        /// Creates the BaseBar for a given bar type; TypeChangeAsync asks it for a fresh bar on
        /// every type change.
        /// </summary>
        private BarFactory BarFactory;

        /// <summary>
        /// 当前条形展示状态
        /// </summary>
        private BarFactory.BarType BarType;//当前状态   

        /// <summary>
        /// 平台底部基础数据条
        /// </summary>
        private BaseBar BaseBar = null;//平台底部基础数据条

        private TaskFactory FutureTaskFactory;
        private CancellationToken CancleToken;

        /// <summary>
        /// Animates a value from 0 to 89 over 850 ms with cubic ease-out; BtnFlex_Click ignores
        /// clicks while it is playing.
        /// </summary>
        private Animator animateShrink;

        protected override bool IsSupportAreo => false;

        /// <summary>
        /// Fires TimerOnlineFunc 1 s after construction and then every 500 ms on a thread-pool
        /// thread, independent of the UI thread.
        /// </summary>
        private System.Threading.Timer timer;                     //定时器对象       
        /// <summary>
        /// Set by JudgeOnlineFrm from the last stock login time, or the futures one when there was
        /// no stock login; the 30 s grace period is measured from it.
        /// </summary>
        private DateTime procedureStartTime;//程序启动时间

        /// <summary>
        /// Stock profit of the day from UpdataFunds and UpdataStockPos; HandelRiskUi adds it to
        /// last week's profit and subtracts the highest profit.
        /// </summary>
        private decimal todayProfit;

        private readonly IL2AutoSellPlaceOrderServer l2AutoSellPlaceOrderServer;

        private readonly IApiServerTcp apiServerTcp;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;
        private readonly IProOmsMiddleManageServer proOmsMiddleManageServer;
        private readonly IDealerBossCompairServer dealerBossCompairServer;
        private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        private readonly IQuantFrmSetService quantFrmSetService;
        private readonly ISfMarketServerIo sfMarketServerIo;
        private QuantAHWarn quantAHWarn;
        private readonly IProLoginManageServerIo proLoginManageServerIo;

        private readonly IUserInforService userInforService;
        private readonly IIpCheckServer ipCheckServer;
        private readonly ISymbolDataService symbolDataService;

        /// <summary>
        /// Setup happens in order: store services, start the online timer, create trade clients and
        /// buttons, show the stock login dialog, build the bar for the chosen type, then subscribe
        /// to connection, push and risk events that depend on the permissions granted at login.
        /// </summary>
        public FrmBarv4(IServiceProvider service
            , IClock clock
            , IFuturesMarketService futuresMarket
            , Func<string, IConditionService> conditionService
            , IConditionOperate conditionOperate
            , IHsRiskServerIo hsRiskServerIo
            , IPriceWarnMonitorService priceWarnMonitorService
            , IL2AutoSellPlaceOrderServer l2AutoSellPlaceOrderServer
            , IApiServerTcp apiServerTcp
            , IProOmsMiddleServerIo proOmsMiddleServerIo
            , IProOmsMiddleManageServer proOmsMiddleManageServer
            , IDealerBossCompairServer dealerBossCompairServer
            , IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer
            , IQuantFrmSetService quantFrmSetService
            , IProLoginManageServerIo proLoginManageServerIo
            , IHsRiskClient hsRiskClient
            , ISfMarketServerIo sfMarketServerIo
            , IUserInforService userInforService
            , IIpCheckServer ipCheckServer
            , ISymbolDataService symbolDataService
            )
        {
            this.service = service;
            this.clock = clock;
            this.futuresMarket = futuresMarket;
            this.conditionOperate = conditionOperate;
            this.conditionService = conditionService;
            // The stock request and subscribe market clients come from the HsMarket singleton;
            // InitOnline watches both to derive the stock market flag.
            stockReqMarketClient = market.requestClient;
            stockSubMarketClient = market.subscribeClient;
            this.hsRiskServerIo = hsRiskServerIo;
            this.priceWarnMonitorService = priceWarnMonitorService;
            this.l2AutoSellPlaceOrderServer = l2AutoSellPlaceOrderServer;
            this.apiServerTcp = apiServerTcp;
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            this.proOmsMiddleManageServer = proOmsMiddleManageServer;
            this.dealerBossCompairServer = dealerBossCompairServer;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            this.quantFrmSetService = quantFrmSetService;
            this.proLoginManageServerIo = proLoginManageServerIo;
            this.hsRiskClient = hsRiskClient;
            this.sfMarketServerIo = sfMarketServerIo;
            this.userInforService = userInforService;
            this.ipCheckServer = ipCheckServer;
            this.symbolDataService = symbolDataService;
            InitializeComponent();
            // Overrides the designer client size with the bar's fixed outer size, 370 wide and 380
            // high, which the flex animation later grows by up to 89.
            Size = new Size(370, 380);
            BackColor = ColorCommon.CrFormBack;
            // Everything up to the catch runs in one try; an exception is logged with its message
            // only and skips the remaining setup, while the mouse, close and animation setup after
            // the catch still run.
            try {
                mapClientMonitInfo.version = Application.ProductVersion;
                // Starts before the login dialog; its ticks do nothing in JudgeOnlineFrm until a
                // stock or futures login time exists.
                timer = new System.Threading.Timer(TimerOnlineFunc, this, 1000, 500);
                quantAHWarn = new QuantAHWarn(this, service, proOmsMiddleManageServer, proOmsMiddleServerIo, proOmsMiddleDataCacheServer, quantFrmSetService);
                 this.conditionStockService = conditionService("Stock");
                conditionFutruesService = conditionService("Futures");
                // Lets a triggered futures take-profit or stop-loss cancel its partner order (see
                // FutruesConditionChange).
                conditionFutruesService.ConditionChange += FutruesConditionChange;
                var sql = SqliteStorage.Instance;
                StockTradeMsg = HsTradeClient.Instance;
                // The stock trade client gets its IP check and symbol services before StartServer
                // is called.
                StockTradeMsg.ipCheckServer = ipCheckServer;
                StockTradeMsg.symbolDataService = symbolDataService;
                StockTradeMsg.StartServer();
                FuturesTradeMsg = HsTradeFuturesClient.Instance;
                StartPosition = FormStartPosition.CenterScreen;
                WindowState = FormWindowState.Normal;
                Icon = Icon.FromHandle(ProRes.icon_32_app.GetHicon()); ;
                idRect = new Rectangle(10, 38, 107, 16);
                brushOnLine = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(18, 189, 33));

                btnLst = new List<DrwButton>();

                flexBtnRct = new Rectangle(181, 183, 10, 6);
                flexLinePointEnd = new Point(8, 120);
                // The status bar width follows the form width set above, so it spans the whole 370
                // px.
                BaseBarRct = new Rectangle(0, 58, this.Width, 138);

                // Both footer hit areas sit 19 px above the bottom of the client area, 16x12 in
                // size.
                annualBillTextRct = new Rectangle(85, ClientRectangle.Bottom - 19, 16, 12);

                quantPlatRct = new Rectangle(182, ClientRectangle.Bottom - 19, 16, 12);
                // Half the primary screen size, used by GetCenterPoint to center this form and its
                // dialogs.
                centerWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2;
                centerHight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2;
                Location = GetCenterPoint(this);

                //按钮
                InitBtnIcon(ref btnExit, ProRes.bar_exit, ProRes.bar_exit_s);
                btnExit.Click += BtnExit_Click;
                InitBtnIcon(ref btnFlex, ProRes.bar_spread, ProRes.bar_spread_s);
                // True means the first click on the flex button expands the bar.
                btnFlex.Tag = true;
                btnFlex.Click += BtnFlex_Click;
                InitBtnIcon(ref btnRisk, ProRes.bar_shrink_cross, ProRes.bar_shrink_cross_s);
                btnRisk.Click += btnRisk_Click;

                //风控状态
                lbRisk = new DrwLabel(this);
                // Initial risk label text, shown until the first risk status replaces it with its
                // description.
                lbRisk.Text = "安全";
                lbRisk.ForeColor = FontColorCommon.CrLableText3;
                lbRisk.EnterColor = FontColorCommon.CrLableText3;
                lbRisk.Font = Style.Font18Bold;
                lbRisk.Click += lbRisk_Click;

                #region 条形
                // Tag holds the bar type, which SwitchType_ClickAsync parses back from
                // Tag.ToString().
                InitBtnType(ref btnStockType, BarFactory.BarType.STOCK_HK, "港股");
                // No click handler is given for L2, TOS and K-line here; TypeChangeAsync attaches
                // handlers that open the stock windows.
                InitBtnFrm(ref btnL2, "L2", ProRes.icon_bar_L2, null);
                InitBtnFrm(ref btnTos, "TOS", ProRes.icon_bar_TOS, null);
                InitBtnFrm(ref btnKLine, "K线", ProRes.icon_bar_KLine, null);
                InitBtnFrm(ref btnTrade, "交易", ProRes.icon_bar_Trade, (sender, e) => { ShowOrder(); });
                InitBtnFrm(ref btnTradeInfo, "交易信息", ProRes.icon_bar_tradeInfo, (sender, e) => { ShowPosition(); });
                InitBtnFrm(ref btnSelfSelcted, "自选", ProRes.icon_bar_sefselect, (sender, e) => { ShowSelfSelect(); });
                InitBtnFrm(ref btnSettings, "设置", ProRes.icon_bar_Set, (sender, e) => { ShowSetting(); });
                InitBtnFrm(ref btnTicker, "工具箱", ProRes.icon_bar_ticker, (sender, e) => { ShowTicker(); });
                #endregion

                lbIsOnLine = new DrwLabel(this);
                lbIsOnLine.Font = FontCommon.TextFont;
                lbIsOnLine.ForeColor = System.Drawing.Color.FromArgb(209, 209, 209);

                GALMEZA.Service.VTrade.HsTradeClient.Instance.TradeKickOffLine += this.TradeKickOffLineEvent;

                platformIcon = vTradeLogin.Platform == "1" ? ProRes.VTradePROSim_icon : ProRes.VTradePRO_icon;

                //5秒后每1分钟触发1次
                this.timerStock = new System.Threading.Timer(RefreshStatisticDataStock, null, 5000, 60000);

                // Redraws the clock every 300 ms, so the shown seconds lag the real time by at
                // most about one interval.
                this.timerClock = new System.Threading.Timer(RefreshTimerClock, null, 5000, 300);

                StockId = HsLogin.Instance.strategyNo;

                CancleToken = tokenSource.Token;
                FutureTaskFactory = new TaskFactory(CancleToken);

                //条形展示
                BarFactory = new BarFactory(this);
                //BarType控制台样式
                BaseBar = BarFactory.MainBar(BarType.FUTURES_HK);
                BarType = BarType.STOCK_HK;
                //添加交易信息连接成功事件
                GALMEZA.Service.VTrade.HsTradeClient.Instance.ConnectedEvent += TradeConnectedEvent;

                //添加风控模块连接成功事件
                hsRiskServerIo.riskLogined += RiskLogined;
                // Modal login dialog; the permissions and accounts it sets decide which
                // subscriptions are made below.
                FrmStockLogin frmStockLogin = new FrmStockLogin();
                var tempContext = System.Threading.SynchronizationContext.Current;
                frmStockLogin.ShowDialog();
                // Puts back the synchronization context that was current before the modal dialog,
                // so awaits started later from this thread resume on the same context.
                System.Threading.SynchronizationContext.SetSynchronizationContext(tempContext);
                // Runs after login because it checks HK stock permission before wiring stock data
                // to the bar.
                TypeChangeAsync();
                //添加未读错误数量变更事件
                AppEvent.UnReadErrorCountChanged += UnReadErrorCountChanged;

                //添加api 弹窗L2事件订阅
                AppEvent.ApiShowL2Event += AppEvent_ApiShowL2Event;

                btnStockType.Focused = true;
                btnCurType = btnStockType;

                // The footer icon is set from the current flags before InitOnline reads the real
                // client states and hooks their changes.
                UpdataLbIsOnLineText();
                InitOnline();

                // Risk events are only subscribed when Platform is "0", the same value for which
                // AddBackground draws the risk status area.
                if (vTradeLogin.Platform.Equals("0")) {
                    //订阅风控模块风控信息改变事件
                    SubscribeRisk();
                }

                // Stock pushes, OMS middle responses, auto-sell state and subscriptions are wired
                // only when login granted HK stock permission.
                if (vTradeLogin.HKStockPermission) {
                    CurrentInfo.Instance.SubOrderChange += GetNotifyEntrustInfo;
                    CurrentInfo.Instance.SubTradeChange += GetTradeInfo;
                    CurrentInfo.Instance.SubAutoSellChange += GetAutoSellInfo;

                    //添加api 下单结果回调事件
                    proOmsMiddleServerIo.omsMiddleResponseEvent += ProOmsMiddleServerIo_OmsMiddleResponseEvent;
                    //添加api 下单结果回调事件
                    proLoginManageServerIo.proLoginManageResponseEvent += ProLoginManageServerIo_OmsMiddleResponseEvent;

                    userInforService.InitAutoSellStatus();

                    subscribeHKTrae();

                    // Loads statistics at once instead of waiting 5 s for the first timerStock
                    // tick.
                    RefreshStatisticDataStock(null);
                    //获取风控模块风控信息
                    GetRiskInfo();
                }

                // Same futures wiring that LoginFuturesAccount performs after a later futures
                // login.
                if (VTradeFuturesLogin.FuturesPermission) {
                    FuturesCurrentInfo.Instance.RefreshFutureInfo();
                    FuturesCurrentInfo.Instance.SubFuturesOrderChange += NotifyFuturesEntrustInfo;
                    FuturesCurrentInfo.Instance.SubFuturesTradeChange += GetFuturesTradeInfo;
                    FuturesCurrentInfo.Instance.SubFuturesOrder();
                    FuturesCurrentInfo.Instance.SubFuturesTrade();
                }
                // The condition store is keyed by the market account and platform from FrmLogin,
                // then loaded; the close path saves it again.
                this.conditionOperate.SetConditionInfo(new ConditionInfo() { UserID = FrmLogin.MarcketAccount, TradeEnvironment = FrmLogin.PlatForm });
                this.conditionOperate.LoadCondition();

                GALMEZA.Service.VTrade.HsTradeClient.Instance.TradeKickOffLine += TradeKickOffLineEvent;
                this.priceWarnMonitorService.priceWarnReachEvent += PriceWarnMonitorService_PriceWarnReachEvent;
                
                AppEvent.ClientMonitInfoEvent += AppEvent_ClientMonitInfoEvent;

                pushMarketDelayServer.clientVersion = Application.ProductVersion;
            }
            catch (Exception ex) {
                Logger.Singleton.Info("导航栏初始化异常：" + ex.Message);
            }
            this.MouseMove += FrmBarv4_MouseMove;
            this.FormClosed += FrmBarv4_FormClosed;

            // Runs even when setup above threw, so BtnFlex_Click always finds an animator.
            AnimationInit();
        }

        /// <summary>
        /// Passes client monitoring data straight to the OMS middle server as a SendClientMonitInfo
        /// request.
        /// </summary>
        private void AppEvent_ClientMonitInfoEvent(object clientMonitInfoObj)
        {
            proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.SendClientMonitInfo, clientMonitInfoObj);
        }

        /// <summary>
        /// The sender's text must parse as an integer response type; only KickOffLine acts, running
        /// the same exit path as a trade kick-off, and a non-numeric sender throws and is logged.
        /// </summary>
        private void ProLoginManageServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            try {
                if (int.Parse(sender.ToString()) == (int)OmsMiddleResponseType.KickOffLine) {
                    ExcuteKickOffLine();
                }
            }
            catch (Exception ex) {
                Logger.Singleton.Error($"处理沽空标识异常:{ex}");
            }
        }

        /// <summary>
        /// On a ProUploadLogWhenLogin response the log upload is started from the UI thread; other
        /// response types are ignored.
        /// </summary>
        private void ProOmsMiddleServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            try {
                if (int.Parse(sender.ToString()) == (int)OmsMiddleResponseType.ProUploadLogWhenLogin) {
                    if (!this.InvokeRequired) {
                        UploadLogByUserInforService();
                    }
                    else {
                        Invoke(new Action(() =>
                        {
                            UploadLogByUserInforService();
                        }));
                    }

                }
            }
            catch (Exception ex) {
                Logger.Singleton.Error($"处理沽空标识异常:{ex}");
            }
        }
        /// <summary>
        /// Runs UploadLog on a thread-pool task; callers do not await the returned task, so the
        /// handler returns before the upload ends.
        /// </summary>
        private async Task UploadLogByUserInforService()
        {
            await Task.Run(() =>
            {
                userInforService.UploadLog();
            });
        }
        private void HandleQuantStrategy()
        {
        }
        /// <summary>
        /// Runs on the timerClock thread: it formats the local time as "CN" followed by month-day
        /// and hours:minutes:seconds, passes the same time to FrmTimer when it is visible, and
        /// repaints the form.
        /// </summary>
        private void RefreshTimerClock(object state)
        {
            try {
                var now = DateTime.Now;

                timerText = $"CN {now:MM-dd} {now:HH:mm:ss}";

                if (frmTimer != null && frmTimer.Visible == true) {
                    frmTimer.DateTimeNow = now;
                }

                Invalidate();
            }
            catch (Exception ex) {
                Logger.Singleton.Error($"刷新时钟异常:{ex}");
            }
        }

        private void GetAutoSellInfo(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// api返回打开l2事件
        /// </summary>
        /// <param name="apiShowL2Obj"></param>
        private void AppEvent_ApiShowL2Event(object apiShowL2Obj)
        {
            ApiShowL2 apiShowL2;
            try {
                apiShowL2 = apiShowL2Obj as ApiShowL2;

                string symbol = apiShowL2.symbol;
                if (symbol.Length == 5) {
                    apiShowL2.symbol = symbol + ".HK";
                }
                foreach (var item in Application.OpenForms) {
                    if (item is FrmL2) {
                        //如果已经存相同L2了 退出
                        if (((FrmL2)item).Desc.Equals(apiShowL2.symbol)) {
                            return;
                        }
                    }
                }

                if (!this.InvokeRequired) {
                    ApiShowL2ByEvent(apiShowL2);
                }
                else {
                    Invoke(new Action(() =>
                    {
                        ApiShowL2ByEvent(apiShowL2);
                    }));
                }

            }
            catch (Exception ex) {
                Logger.Singleton.Error($"api弹窗L2异常:{ex}");
            }
        }

        /// <summary>
        /// Takes a new FrmL2 from the container and gives it the request before Show. The price,
        /// quantity and auto-sell price are filled only after the symbol search finishes.
        /// </summary>
        private async void ApiShowL2ByEvent(ApiShowL2 apiShowL2)
        {
            FrmL2 basefrm = service.GetService<FrmL2>();
            basefrm.cmptStockMain.apiShowL2 = apiShowL2;
            basefrm.Show();
            await basefrm.SearchAsync(apiShowL2.symbol, false);

            //是否显示qty和price
            if (apiShowL2.showSelectPrieAndQty) {
                basefrm.cmptStockMain.UpdataTextBox_ByTableL2_CellMouseClick(apiShowL2.price);
                basefrm.cmptStockMain.cmptL2TextBox.TxtOrderVolume.Text = apiShowL2.qty;
            }

            //是否显示自动委托单价格
            if (apiShowL2.openAutoSell) {
                basefrm.HandelAutoSellEvent();
                basefrm.cmptStockMain.cmptL2AutoSellTextBox.txtOrderPrice.Text = apiShowL2.autoSellPrice.ToString();
            }
        }

        /// <summary>
        /// Opens an L2 window for the symbol that reached its price warning, on the UI thread;
        /// unlike the API path, there is no check for an L2 window already showing that symbol.
        /// </summary>
        private void PriceWarnMonitorService_PriceWarnReachEvent(object sender, EventArgs e)
        {
            PriceReachWarn priceReachWarn = sender as PriceReachWarn;
            if (!this.InvokeRequired) {
                ShowL2ByEvent(priceReachWarn.symbol);
            }
            else {
                Invoke(new Action(() =>
                {
                    ShowL2ByEvent(priceReachWarn.symbol);
                }));
            }
        }
        /// <summary>
        /// Each call takes a new FrmL2 from the container, shows it and then loads the symbol.
        /// </summary>
        private async void ShowL2ByEvent(string symbol)
        {
            FrmL2 frmL2 = service.GetService<FrmL2>();
            frmL2.Show();
            await frmL2.SearchAsync(symbol, false);
        }
        /// <summary>
        /// 风控模块已登陆
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RiskLogined(object sender, EventArgs e)
        {
            //获取风控信息
            GetRiskInfo();
        }

        /// <summary>
        /// Called only for Platform "0"; these three handlers are the only way risk data reaches
        /// the bar.
        /// </summary>
        private void SubscribeRisk()
        {
            //风控信息改变
            hsRiskServerIo.riskInfoEvert += HsRiskServerIo_RiskInfoEvert;
            //风控状态改变
            hsRiskServerIo.riskStatusEvert += HsRiskServerIo_RiskStatusEvert;
            //强制平仓弹框
            hsRiskServerIo.riskClosePositionEvert += hsRiskServerIo_riskClosePositionEvert;
        }

        /// <summary>
        /// 触发强平
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hsRiskServerIo_riskClosePositionEvert(object sender, EventArgs e)
        {
            //强平事件触发
            //风控提示
            var hsRiskStatus = sender as RiskStatus;

            if (!this.InvokeRequired) {
                ShowUiByClosePosition(hsRiskStatus);
            }
            else {
                Invoke(new Action(() =>
               {
                   ShowUiByClosePosition(hsRiskStatus);
               }));
            }
        }
        /// <summary>
        /// Always opens a close-position popup, regardless of the last shown status, unlike
        /// ShowFrmRiskStatusMain.
        /// </summary>
        private void ShowUiByClosePosition(RiskStatus riskStatus)
        {
            //风控通知
            var frm = service.GetService<FrmRiskStatus>();
            ShowFrmRiskStatus(HsRiskFrmType.ClosePosition, riskStatus, frm);
        }
        /// <summary>
        /// 风控状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HsRiskServerIo_RiskStatusEvert(object sender, EventArgs e)
        {
            //此处仅处理 安全 警告 风险
            RiskStatus hsRiskStatus = sender as RiskStatus;

            if (!this.InvokeRequired) {
                ShowUiByRiskStatus(hsRiskStatus);
            }
            else {
                Invoke(new Action(() =>
               {
                   ShowUiByRiskStatus(hsRiskStatus);
               }));
            }
        }

        /// <summary>
        /// 风控信息改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HsRiskServerIo_RiskInfoEvert(object sender, EventArgs e)
        {
            hsRiskInfo = sender as HsRiskInfo;

            if (!this.InvokeRequired) {
                HandelRiskUi();
                ShowUiByRiskStatus(hsRiskInfo.riskStatus);
            }
            else {
                Invoke(new Action(() =>
               {
                   HandelRiskUi();
                   ShowUiByRiskStatus(hsRiskInfo.riskStatus);
               }));
            }
        }
        /// <summary>
        /// For example, last week's net profit of 1000 and today's profit of 250 give 1250 for this
        /// week; a highest profit of 400 gives a drawdown of 250 - 400 = -150.
        /// </summary>
        private void HandelRiskUi()
        {
            if (hsRiskInfo != null) { 
                /*
              * 本周盈亏=上周盈亏+今日盈亏   *
              */
                BaseBar["本周盈亏"] = hsRiskInfo.lastWeekNetProfitAmount + todayProfit;

                /*
                * 顶部回落=今日盈亏-最高盈亏   *
                */
                BaseBar["顶部回落"] = todayProfit - hsRiskInfo.maxProfitAmount;
            }
        }

        /// <summary>
        /// A status with the same index as the last one shown returns at once. Index 1 to 3 also
        /// recolors the label, 4 keeps the color, and any other index only changes the text. The
        /// first status ever seen sets the label but opens no popup, because ShowFrmRiskStatusMain
        /// needs a previous status; a later change, for example 1 to 2, opens a Warn popup.
        /// </summary>
        private void ShowUiByRiskStatus(RiskStatus riskStatus)
        {
            if (HaveShowRiskStatus != null && HaveShowRiskStatus.index == riskStatus.index) {
                return;
            }
            int index = riskStatus.index;

            switch (index) {
                case 1:
                    //安全状态
                    lbRisk.ForeColor = lbRisk.EnterColor = FontColorCommon.CrLableText3;
                    ShowFrmRiskStatusMain(riskStatus.index, HsRiskFrmType.Safe, riskStatus);
                    break;
                case 2:
                    //警告状态
                    lbRisk.ForeColor = lbRisk.EnterColor = FontColorCommon.CrLableTextYellow;
                    ShowFrmRiskStatusMain(riskStatus.index, HsRiskFrmType.Warn, riskStatus);
                    break;
                case 3:
                    lbRisk.ForeColor = lbRisk.EnterColor = FontColorCommon.CrLableTextRise;
                    //风险状态
                    ShowFrmRiskStatusMain(riskStatus.index, HsRiskFrmType.Danger, riskStatus);
                    break;
                case 4:
                    //强平状态
                    ShowFrmRiskStatusMain(riskStatus.index, HsRiskFrmType.ClosePosition,  riskStatus);
                    break;
                default:
                    break;
            }

            lbRisk.Text = riskStatus.description;
            lbRisk.Invalidate();

            HaveShowRiskStatus = riskStatus;
        }
        /// <summary>
        /// Opens a popup only when a previous status exists and its index differs; the caller
        /// stores the new status after this runs.
        /// </summary>
        private void ShowFrmRiskStatusMain(int index, HsRiskFrmType hsRiskFrmType, RiskStatus riskStatus)
        {
            if (HaveShowRiskStatus != null && HaveShowRiskStatus.index != index) {
                var frm = service.GetService<FrmRiskStatus>();
                ShowFrmRiskStatus(hsRiskFrmType, riskStatus, frm);
            }
        }
        /// <summary>
        /// 刷新风控模块信息
        /// </summary>
        private void GetRiskInfo()
        {
            //风控信息
            this.hsRiskServerIo.GetRiskInfo();

            //风控状态
            this.hsRiskServerIo.GetRiskStatus();
        }

        void lbRisk_Click(object sender, EventArgs e)
        {
            SHowFrmRiskParam();
        }

        /// <summary>
        /// Last status shown; used to skip repeats and to decide whether a change should open a
        /// popup.
        /// </summary>
        private RiskStatus HaveShowRiskStatus = null;

        /// <summary>
        /// Both flags stay false until 30 s after the last login (see JudgeOnlineFrm), which keeps
        /// server and risk popups from appearing during startup.
        /// </summary>
        private bool isCanShowServerStatus;
        private bool isCanShowRiskStatus;

        /// <summary>
        /// 显示风控状态界面
        /// </summary>
        /// <param name="hsRiskType"></param>
        private void ShowFrmRiskStatus(HsRiskFrmType hsRiskType, RiskStatus riskStatus, FrmRiskStatus frmRiskStatus)
        {
            if (LoginAccount() && isCanShowRiskStatus) {
                lock (lockRiskStatusFrm) {
                    ReSetStatusFrm();

                    if (frmRiskStatus == null) {
                        return;
                    }

                    int Right = Screen.PrimaryScreen.WorkingArea.Right - 364 - 72;
                    int Botton = Screen.PrimaryScreen.WorkingArea.Bottom - popLocationY;
                    frmRiskStatus.Location = new Point(Right, Botton);

                    frmRiskStatus.SetHsRiskType(hsRiskType, riskStatus);

                    frmRiskStatus.Show();
                }
            }
        }

        private FrmRiskParam frmRiskParam;

        /// <summary>
        /// 打开风控参数界面
        /// </summary>
        private void SHowFrmRiskParam()
        {
            if (LoginAccount()) {
                if (frmRiskParam == null) {
                    frmRiskParam = service.GetService<FrmRiskParam>();
                }
                frmRiskParam.WindowState = FormWindowState.Normal;
                frmRiskParam.Location = GetCenterPoint(this);
                frmRiskParam.Show();
                frmRiskParam.Focus();

                //刷新风控阈值信息
                this.hsRiskServerIo.GetRiskSet();
            }
        }

        /// <summary>
        /// Besides opening the parameter form, it also asks for fresh risk info.
        /// </summary>
        void btnRisk_Click(object sender, EventArgs e)
        {
            SHowFrmRiskParam();
            this.hsRiskServerIo.GetRiskInfo();
        }
        /// <summary>
        /// Called every 500 ms from the thread-pool timer. Nothing happens until a stock or futures
        /// login time exists. For the first 30 s after login it only waits; on the first tick after
        /// that it allows popups and opens one for each permitted market that is not fully online.
        /// After the grace period it runs the futures footer and popup work left by the
        /// IsFMarketOnLine setter.
        /// </summary>
        private void JudgeOnlineFrm()
        {
            if (vTradeLogin.lastLoginTime == DateTime.MinValue && VTradeFuturesLogin.Instance.lastLoginTime == DateTime.MinValue) {
                return;
            }
            // The stock login time wins when both logins happened.
            procedureStartTime = vTradeLogin.lastLoginTime == DateTime.MinValue ? VTradeFuturesLogin.Instance.lastLoginTime : vTradeLogin.lastLoginTime;
            if (!isCanShowServerStatus) {
                TimeSpan timeSpan = (clock.Now - procedureStartTime);
                if (timeSpan.TotalSeconds > 30) {
                    isCanShowServerStatus = true;
                    isCanShowRiskStatus = true;
                    if (vTradeLogin.HKStockPermission) {
                        if (isSMarketOnLine == false || isSTradeOnLine == false) {
                            if (!string.IsNullOrEmpty(vTradeLogin.Account)) {
                                ShowServerStatus(TradeType.Stock);
                            }
                        }
                    }
                    if (VTradeFuturesLogin.FuturesPermission) {
                        if(isFMarketOnLine == false || isFTradeOnLine == false) {
                            if (!string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Account)) {
                                ShowServerStatus(TradeType.Futures);
                            }
                        }                      
                    }
                    
                }
            }
            else {
                if (isUpdataFMarketStatus) {
                    // futuresMarketStopTime only moves when the market goes offline, so after a
                    // reconnection this is usually long past and the work runs on the next tick.
                    TimeSpan timeSpan = (clock.Now - futuresMarketStopTime);
                    if (timeSpan.TotalSeconds > 1) {
                        UpdataLbIsOnLineText();
                        ShowServerStatus(TradeType.Futures);
                        isUpdataFMarketStatus = false;
                    }
                }
            }
            // These two run on every tick that passes the login check, including during the grace
            // period.
            UpdataStopOrder();
            UpdataFrmServerStatus();
        }

        /// <summary>
        /// Runs on a thread-pool thread every 500 ms, so everything it calls must tolerate running
        /// off the UI thread.
        /// </summary>
        private void TimerOnlineFunc(object state)
        {
            JudgeOnlineFrm();
            l2AutoSellPlaceOrderServer.CheckNoResponseAutoSellOrder();
        }


        private void JudgeRiskFrm()
        {
            if (!this.InvokeRequired) {
                CloseFrmRiskStatus();
            }
            else {
                Invoke(new Action(() =>
               {
                   CloseFrmRiskStatus();
               }));
            }
        }
        private void CloseFrmRiskStatus()
        {
            if (showFrmRiskStartTime != DateTime.MinValue) {
                lock (lockRiskStatusFrm) {
                }
            }
        }
        /// <summary>
        /// 更新交易连接状态
        /// </summary>
        private void UpdataStopOrder()
        {
            var time = clock.Now - stockMarketStopTime;
            if (isSMarketOnLine == false && time.TotalMilliseconds > 5000) {
                if(StockTradeMsg != null) {
                    StockTradeMsg.isStopOrder = true;
                }              
            }
            else {
                if (StockTradeMsg != null) {
                    StockTradeMsg.isStopOrder = false;
                } 
                
            }

            var futuresTime = clock.Now - futuresMarketStopTime;
            if (isFMarketOnLine == false && futuresTime.TotalMilliseconds > 5000) {
                if(FuturesTradeMsg != null) {
                    FuturesTradeMsg.isStopOrder = true;
                }
            }
            else {
                if (FuturesTradeMsg != null) {
                    FuturesTradeMsg.isStopOrder = false;
                }
            }
        }

        /// <summary>
        /// Closes a market's popup once its market and trade flags have both been true for more
        /// than 3000 ms, measured from the stamped online time.
        /// </summary>
        private void UpdataFrmServerStatus()
        {
            if (isFMarketOnLine && isFTradeOnLine) {
                var seconds = clock.Now - futuresOnlineTime;
                if (seconds.TotalMilliseconds > 3000) {
                    CloseFrmServerStatus(TradeType.Futures);
                }
            }
            if (isSMarketOnLine && isSTradeOnLine) {
                var seconds = clock.Now - stockOnlineTime;
                if (seconds.TotalMilliseconds > 3000) {
                    CloseFrmServerStatus(TradeType.Stock);
                }
            }
        }

        /// <summary>
        /// Closes at most one popup, the first visible one for the given market, on the UI thread.
        /// </summary>
        private void CloseFrmServerStatus(TradeType tradeType)
        {
            foreach (var item in Application.OpenForms) {
                if (item is FrmServerStatus) {
                    FrmServerStatus frm = (FrmServerStatus)item;
                    if (frm.Visible && !frm.IsDisposed && frm.tradeType == tradeType) {
                        Invoke(new Action(() =>
                        {
                            frm.Close();
                        }));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stock market data is online only while both of these are true; each is updated by its
        /// own client's StateChange handler.
        /// </summary>
        private bool IsSReqMarketOnLine;
        private bool IsSSubMarketOnLine;

        /// <summary>
        /// 初始化在线状态
        /// </summary>
        private void InitOnline()
        {
            IsFMarketOnLine = futuresMarket.State == ConnectionState.Open;
            futuresMarket.StateChange += (s, e) => { IsFMarketOnLine = e == ConnectionState.Open; };
            IsFTradeOnLine = FuturesTradeMsg.State == ConnectionState.Open;
            FuturesTradeMsg.StateChange += (s, e) => { IsFTradeOnLine = e == ConnectionState.Open; };
            IsSReqMarketOnLine = IsSSubMarketOnLine = true;     //将南向推送默认为true
            // Since both stock flags start true, the initial stock market state depends only on
            // the request client.
            IsSMarketOnLine = stockReqMarketClient.State == ConnectionState.Open;
            stockReqMarketClient.StateChange += (s, e) =>
            {
                IsSReqMarketOnLine = e == ConnectionState.Open;
                IsSMarketOnLine = IsSReqMarketOnLine && IsSSubMarketOnLine;
            };
            stockSubMarketClient.StateChange += (s, e) =>
            {
                IsSSubMarketOnLine = e == ConnectionState.Open;
                IsSMarketOnLine = IsSReqMarketOnLine && IsSSubMarketOnLine;
            };
            IsSTradeOnLine = StockTradeMsg.State == ConnectionState.Open;
            StockTradeMsg.StateChange += (s, e) => {
                IsSTradeOnLine = e == ConnectionState.Open;
            };
        }

        /// <summary>
        /// Shows the hand cursor only over the flex button.
        /// </summary>
        private void FrmBarv4_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.Location;

            if (flexBtnRct.Contains(point)) {
                Cursor = Cursors.Hand;
            }
            else {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// 动画初始化
        /// </summary>
        void AnimationInit()
        {
            // The path runs from 0 to 89, the number of pixels the bar grows by when expanded, at
            // up to 60 frames per second.
            animateShrink = new Animator(FPSLimiterKnownValues.LimitSixty);
            animateShrink.Paths = new Path(0f, 89, 850UL, AnimationFunctions.CubicEaseOut).ToArray();
        }
        /// <summary>
        /// Shuts down in order: dispose stock data, close market data, wait for the futures market
        /// to stop, close both trade clients and the risk client, save conditions, upload the log,
        /// then exit the process. If a step throws, the later steps, including Environment.Exit,
        /// are skipped and the error is logged.
        /// </summary>
        private async void FrmBarv4_FormClosed(object sender, FormClosedEventArgs e)
        {
            var futuresMarket = service.GetService<IFuturesMarketService>();

            try {
                GALMEZA.Service.DataExport.CurrentInfo.Instance.Dispose();
                HsMarket.CloseHSMarket();
                if (futuresMarket != null) {
                    await futuresMarket.StopAsync();
                }
                GALMEZA.Service.VTrade.HsTradeClient.CloseVTrade();
                GALMEZA.Service.VTrade.HsTradeFuturesClient.CloseVTrade();
                hsRiskClient.CloseVTrade();
                conditionOperate.SaveCondition();
                userInforService.UploadLog();
                Environment.Exit(0);
            }
            catch (Exception ex) {
                Logger.Singleton.Error("退出程序异常！", ex);
            }
        }

        private void RefreshStatisticDataFutures()
        {
            FuturesTradeMsg.GetMsg(GetFStatisticDataC, MarketType.HK, MsgType.StatisticDataC, false);        
        }

        /// <summary>
        /// The argument is ignored so the method can serve as the timerStock callback; the reply
        /// goes to GetStatisticDataC.
        /// </summary>
        private void RefreshStatisticDataStock(object obj)
        {
            StockTradeMsg.GetMsg(GetStatisticDataC, MarketType.HK, MsgType.StatisticDataC, false);            
        }


        /// <summary>
        /// 刷新资金
        /// </summary>
        private void TradeConnectedEvent(object sender, EventArgs e)
        {
            StockTradeMsg.GetMsg(GetFunds, MarketType.HK, MsgType.Funds, false);
            CurrentInfo.Instance.RefreshPosition();
            subscribeHKTrae();
        }

        /// <summary>
        /// 港股订阅
        /// </summary>
        private void subscribeHKTrae()
        {
            CurrentInfo.Instance.SubOrder();
            CurrentInfo.Instance.SubTrade();
            CurrentInfo.Instance.SubAutoSellOrder();
        }

        /// <summary>
        /// The rounded 5 px window region has to be applied again after every size change,
        /// including each frame of the flex animation.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Win32.SetFormRoundRectRgn(this, 5);
        }

        private bool isShrink;

        /// <summary>
        /// isShrink is read from the button's Tag: true grows the form, bar and button position by
        /// the animated value, false shrinks them. Each frame converts the value to int with
        /// rounding to even, for example 44.5 becomes 44, so the height goes from 380 to 424. At
        /// the end the bar is 469 high and flexTop is 89; when shrinking, flexTop counts back as 89
        /// - i.
        /// </summary>
        private void BtnFlex_Click(object sender, EventArgs e)
        {
            if (animateShrink.CurrentStatus == AnimatorStatus.Playing) {
                return;
            }

            int sizeHight = Size.Height;
            int basebarHight = BaseBarRct.Size.Height;
            int btnY = flexBtnRct.Location.Y;
            isShrink = bool.Parse(btnFlex.Tag.ToString());
            if (isShrink) {
                animateShrink.Play(new SafeInvoker<float>(x =>
                {
                    int i = Convert.ToInt32(x);
                    // Each frame changes size and rectangles inside Invoke, so the layout is only
                    // changed on the UI thread.
                    Invoke(new Action(() =>
                    {
                        flexBtnRct.Location = new Point(181, btnY + i);
                        Size = new Size(370, sizeHight + i);
                        BaseBarRct.Size = new Size(370, basebarHight + i);
                        flexTop = i;
                    }));
                }), new SafeInvoker(() =>
                {
                    btnFlex.Icon = ProRes.bar_shrink;
                    btnFlex.MouseEnterIcon = ProRes.bar_shrink_s;
                    Invalidate(btnFlex.ClientRectangle);
                }));
            }
            else {
                animateShrink.Play(new SafeInvoker<float>(x =>
                {
                    int i = Convert.ToInt32(x);
                    Invoke(new Action(() =>
                    {
                        flexBtnRct.Location = new Point(181, btnY - i);
                        Size = new Size(370, sizeHight - i);
                        BaseBarRct.Size = new Size(370, basebarHight - i);
                        flexTop = 89 - i;
                    }));
                }), new SafeInvoker(() =>
                {
                    btnFlex.Icon = ProRes.bar_spread;
                    btnFlex.MouseEnterIcon = ProRes.bar_spread_s;
                    Invalidate(btnFlex.ClientRectangle);
                }));
            }
            // The Tag flips when the animation starts, not when it ends; further clicks are
            // ignored until it finishes.
            btnFlex.Tag = !isShrink;
        }

        /// <summary>
        /// Latest stock position list from the position events; UpdataStockPos does nothing while
        /// it is null.
        /// </summary>
        private List<Position> lstPos;
        private List<Position> lstFuturesPos;

        /// <summary>
        /// Price-only updates recompute values and totals from the cached funds without asking the
        /// server for new funds.
        /// </summary>
        private void StockPostionPriceDataChange(object sender, EventArgs e)
        {
            if (sender is List<Position>) {
                lstPos = sender as List<Position>;
                UpdataStockPos();
            }
        }

        /// <summary>
        /// Total funds are the asset balance plus the position market value. Today's profit is
        /// closed-position profit plus market value minus the previous market value, for example
        /// 200 + 10500 - 10000 = 700.
        /// </summary>
        private void UpdataStockPos()
        {
            if (lstPos == null) {
                return;
            }
            UpDataMarketValue();
            if (fund != null) {
                //总资金
                this.BaseBar["总资金"] = fund.AssetBalance + BaseBar["持仓市值"];
                todayProfit = fund.dayClosePositionProfit + BaseBar["持仓市值"] - fund.prevMarketValue;
                this.BaseBar["今日盈亏"] = todayProfit;
                HandelRiskUi();
            }
        }

        /// <summary>
        /// 刷新持仓市值
        /// </summary>
        private void UpDataMarketValue()
        {
            this.BaseBar["持仓市值"] = lstPos.Select(a => a.MarketValue).Sum();
            var longMarketValue = lstPos.Where(a => a.Volume > 0);
            if (longMarketValue != null) {
                this.BaseBar["多头市值"] = longMarketValue.Select(a => a.MarketValue).Sum();
            }
            else {
                this.BaseBar["多头市值"] = 0;
            }
            var shortMarketValue = lstPos.Where(a => a.Volume < 0);
            if (shortMarketValue != null) {
                this.BaseBar["空头市值"] = shortMarketValue.Select(a => a.MarketValue).Sum();
            }
            else {
                this.BaseBar["空头市值"] = 0;
            }
        }

        /// <summary>
        /// Forwards the stock trade client's current cancellable-order data to the OMS middle
        /// server.
        /// </summary>
        private void StockCancelListDataChange(object sender, EventArgs e)
        {
            proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.SendCancelListData, this.StockTradeMsg.getEntrustDataIncoming.GetData());
        }

        /// <summary>
        /// A full position change updates market values, forwards the position data to the OMS
        /// middle server and asks for funds, whose reply recomputes the totals in UpdataFunds.
        /// </summary>
        private void StockPostionDataChange(object sender, EventArgs e)
        {
            if (sender is List<Position>) {
                lstPos = sender as List<Position>;
                UpDataMarketValue();

                proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.SendPositionData, this.StockTradeMsg.getPositionDataIncomingEvent.GetData());

                StockTradeMsg.GetMsg(GetFunds, MarketType.HK, MsgType.Funds, false);
            }
        }

        private void FuturesPostionPriceDataChange(object sender, EventArgs e)
        {
            if (sender is List<Position>) {
                lstFuturesPos = sender as List<Position>;
                UpdataFuturesPos();
            }
        }

        /// <summary>
        /// Total funds are the asset balance plus the summed no-fee profit, and today's P&amp;L is
        /// total minus buying power. For example, 95000 - 100000 = -5000; with OutOfBalance 20000
        /// the risk rate is 5000 / 20000 = 0.25. A gain gives a rate of 0, and a loss with
        /// OutOfBalance 0 throws DivideByZeroException.
        /// </summary>
        private void UpdataFuturesPos()
        {
            if (lstFuturesPos == null) {
                return;
            }
            UpdateFPosValue();
            FuturesNoFeePosProfit = lstFuturesPos.Select(a => a.NoFeeProfit).Sum();
            if (FFunds != null) {
                //总资金
                this.BaseBar["总资金"] = FFunds.AssetBalance + FuturesNoFeePosProfit;
                this.BaseBar["今日盈亏"] = BaseBar["总资金"] - FFunds.BuyingPower;
                decimal risk = BaseBar["今日盈亏"] < 0 ? -BaseBar["今日盈亏"] / FFunds.OutOfBalance : 0;
                this.BaseBar["风险率"] = risk;
            }

        }

        /// <summary>
        /// Side 1 counts as long and side 2 as short, each summing MortgageFund plus AssetBalance
        /// per position rather than MarketValue; positions with any other side count only in the
        /// total market value.
        /// </summary>
        private void UpdateFPosValue()
        {
            this.BaseBar["持仓市值"] = lstFuturesPos.Select(a => a.MarketValue).Sum();
            var longMarketValue = lstFuturesPos.Where(a => a.Side == 1);
            if (longMarketValue != null && longMarketValue.Count() > 0) {
                this.BaseBar["多头市值"] = longMarketValue.Select(a => a.MortgageFund + a.AssetBalance).Sum();
            }
            else {
                this.BaseBar["多头市值"] = 0;
            }
            var shortMarketValue = lstFuturesPos.Where(a => a.Side == 2);
            if (shortMarketValue != null && shortMarketValue.Count() > 0) {
                this.BaseBar["空头市值"] = shortMarketValue.Select(a => a.MortgageFund + a.AssetBalance).Sum();
            }
            else {
                this.BaseBar["空头市值"] = 0;
            }
        }

        /// <summary>
        /// Recomputes the position cells and no-fee profit, then asks for futures funds, whose
        /// reply runs UpdataFFunds.
        /// </summary>
        private void FuturesPostionDataChange(object sender, EventArgs e)
        {
            if (sender is List<Position>) {
                lstFuturesPos = sender as List<Position>;
                UpdateFPosValue();
                FuturesNoFeePosProfit = lstFuturesPos.Select(a => a.NoFeeProfit).Sum();
                //持仓数据变化时顺带更新一下资金，因为期货的购买力不是实时字段，需要和持仓的市值等信息一起来计算。
                this.FuturesTradeMsg.GetMsg(this.GetFuturesFunds, MarketType.HK, MsgType.Funds, false);
            }
        }

        /// <summary>
        /// The button's Tag holds a bar type name; choosing the type already shown does nothing.
        /// Otherwise the bar is rebuilt and focus moves to the clicked button.
        /// </summary>
        private void SwitchType_ClickAsync(object sender, EventArgs e)
        {
            var btn = sender as DrwButton;

            BarFactory.BarType temp = BarType;
            if (Enum.TryParse(btn.Tag.ToString(), out temp)) {
                //当前与所选相同，不用再获取信息
                if (BarType == temp) {
                    return;
                }

                BarType = temp;

                TypeChangeAsync();
                btnCurType.Focused = false;
                btnCurType = sender as DrwButton;
                btnCurType.Focused = true;
            }
        }
        /// <summary>
        /// Replaces BaseBar with a fresh one for the current type, so the cells are empty until
        /// refilled. For STOCK_HK the L2, TOS and K-line buttons get handlers that open the stock
        /// windows; any other type only gets the fresh bar.
        /// </summary>
        private void TypeChangeAsync()
        {
            BaseBar = BarFactory.MainBar(BarType);
            BaseBar.expanImage = ProRes.imgIcon_Asn2;

            if (BarType == BarFactory.BarType.STOCK_HK) {
                btnL2.Click += (sender, e) =>
                {
                    service.GetRequiredService<FrmL2>().Show();
                };
                btnL2.Click -= (sender, e) =>
                {
                    service.GetRequiredService<FrmL2Futures>().Show();
                };

                btnTos.Click += (sender, e) =>
                {
                    service.GetRequiredService<FrmTos>().Show();
                };

                btnTos.Click -= (sender, e) =>
                {
                    service.GetRequiredService<FrmTosFutures>().Show();
                };

                btnKLine.Click += (sender, e) =>
                {
                    service.GetRequiredService<FrmChart>().Show();
                };

                btnKLine.Click -= (sender, e) =>
                {
                    service.GetRequiredService<FrmChartFutures>().Show();
                };
                // Refills the new bar from cached funds, statistics and positions, moves the
                // position events from futures to stock, and then requests fresh positions, funds
                // and statistics.
                if (vTradeLogin.HKStockPermission) {
                    UpdataFunds();
                    UpdataStatisticData();
                    UpdataStockPos();
                    FuturesCurrentInfo.Instance.FPostionDataChange -= FuturesPostionDataChange;
                    FuturesCurrentInfo.Instance.FPostionPriceDataChange -= FuturesPostionPriceDataChange;
                    CurrentInfo.Instance.PostionDataChange += StockPostionDataChange;
                    CurrentInfo.Instance.CancelListDataChange += StockCancelListDataChange;
                    CurrentInfo.Instance.PostionPriceDataChange += StockPostionPriceDataChange;
                    CurrentInfo.Instance.RefreshPosition();
                    StockTradeMsg.GetMsg(GetFunds, MarketType.HK, MsgType.Funds, false);
                    RefreshStatisticDataStock(null);
                }
            }
        }

        /// <summary>
        /// Only the red dot area is repainted.
        /// </summary>
        private void UnReadErrorCountChanged(int countError)
        {
            this.Invalidate(errorRct);
        }

        /// <summary>
        /// A form that was closed and disposed is replaced with a new one from the container before
        /// showing.
        /// </summary>
        internal void ShowCondition()
        {
            if (LoginAccount()) {
                if (currFrmCondition == null) {
                    currFrmCondition = service.GetService<FrmCondition>();
                }
                if (currFrmCondition.IsDisposed) {
                    currFrmCondition = service.GetService<FrmCondition>();
                }
                currFrmCondition.WindowState = FormWindowState.Normal;
                currFrmCondition.Show();
                currFrmCondition.Focus();
            }
        }

        /// <summary>
        /// Created on first use and centered by later calls; returns null when the login is refused
        /// and no form was ever created.
        /// </summary>
        private FrmSetting ShowSetting()
        {
            if (LoginAccount()) {
                if (frmPersonal == null) {
                    frmPersonal = service.GetService<FrmSetting>();
                }
                else {
                    frmPersonal.Location = GetCenterPoint(frmPersonal);
                }
                frmPersonal.WindowState = FormWindowState.Normal;
                frmPersonal.Show();
                frmPersonal.Focus();
            }
            return frmPersonal;
        }


        /// <summary>
        /// InitCurrOrderFrm first picks up visible order forms already open. The order form for the
        /// current bar type is then created if missing or disposed, brought to the top and shown,
        /// and an open order form of the other market is closed.
        /// </summary>
        private void ShowOrder()
        {
            if (LoginAccount()) {
                if (BarType == BarType.STOCK_HK) {
                    InitCurrOrderFrm();
                    if (currFrmStockTrade == null) {
                        currFrmStockTrade = service.GetService<FrmTrade>();
                    }
                    if (currFrmStockTrade.IsDisposed) {
                        currFrmStockTrade = service.GetService<FrmTrade>();
                    }
                    currFrmStockTrade.WindowState = FormWindowState.Normal;
                    ShortCutFactorySystem.SetWindowToTop(currFrmStockTrade);
                    currFrmStockTrade.Show();
                    currFrmStockTrade.Focus();
                    if (currFrmFuturesTrade == null) {
                        return;
                    }
                    if (currFrmFuturesTrade.IsDisposed) {
                        return;
                    }
                    currFrmFuturesTrade.Close();
                }
                else {
                    InitCurrOrderFrm();
                    if (currFrmFuturesTrade == null) {
                        currFrmFuturesTrade = service.GetService<FrmTradeFutures>();
                    }
                    if (currFrmFuturesTrade.IsDisposed) {
                        currFrmFuturesTrade = service.GetService<FrmTradeFutures>();
                    }
                    currFrmFuturesTrade.WindowState = FormWindowState.Normal;
                    ShortCutFactorySystem.SetWindowToTop(currFrmFuturesTrade);
                    currFrmFuturesTrade.Show();
                    currFrmFuturesTrade.Focus();
                    if (currFrmStockTrade == null) {
                        return;
                    }
                    if (currFrmStockTrade.IsDisposed) {
                        return;
                    }
                    currFrmStockTrade.Close();
                }
            }
        }

        /// <summary>
        /// Places FrmTimer against the right edge of the bar with their bottoms aligned: a bar at
        /// (100, 200) sized 370x380 and a timer 100 high give (470, 480).
        /// </summary>
        private void ShowFrmTimer()
        {
            if (frmTimer == null || frmTimer.IsDisposed) {
                frmTimer = service.GetService<FrmTimer>();
            }
            Point workarea = new Point(Screen.PrimaryScreen.WorkingArea.Width - FrmTimer.DefaultWidth - 2, Screen.PrimaryScreen.WorkingArea.Height);

            Point location = this.Location;
            Size size = this.Size;
            Point tmizeLocation = new Point(location.X + size.Width, location.Y + size.Height - frmTimer.Height);
            frmTimer.Location = tmizeLocation;
            frmTimer.Show();
        }

        private FrmToolManage frmToolManage;
        /// <summary>
        /// A missing or disposed tool form is created and shown; an existing one is restored from
        /// minimized and activated. Errors are logged.
        /// </summary>
        private void ShowTicker()
        {
            try {
                if (this.frmToolManage == null || this.frmToolManage.IsDisposed) {
                    this.frmToolManage = service.GetService<FrmToolManage>();
                    this.frmToolManage.Show();
                }
                else {
                    if (this.frmToolManage.WindowState == FormWindowState.Minimized) {
                        this.frmToolManage.WindowState = FormWindowState.Normal;
                    }
                    this.frmToolManage.Activate();
                }
            }
            catch (Exception ex) {
                Logger.Singleton.Error($"打开FrmToolManage异常:{ex}");
            }
        }
        /// <summary>
        /// The last visible, undisposed instance of each order form type in Application.OpenForms
        /// wins.
        /// </summary>
        private void InitCurrOrderFrm()
        {

            foreach (Form f in Application.OpenForms) {
                if (f is FrmTrade) {
                    if (f.Visible && !f.IsDisposed) {
                        currFrmStockTrade = f as FrmTrade;
                    }
                }
                else if (f is FrmTradeFutures) {
                    if (f.Visible && !f.IsDisposed) {
                        currFrmFuturesTrade = f as FrmTradeFutures;
                    }
                }
            }
        }

        private bool isHaveShowFutures = false;//是否已经有展示期货连接断线重连弹窗
        private bool isHaveShowStock = false;//是否已经有展示港股连接断线重连弹窗
        /// <summary>
        /// Distance above the working area bottom for the next popup: 150 plus 150 for each visible
        /// server or risk popup, set by ReSetStatusFrm.
        /// </summary>
        private int popLocationY;

        private object ShowServerStatusLock = new object();
        /// <summary>
        /// ReSetStatusFrm first refreshes the visible popups and records which markets have one. A
        /// new popup opens only for a market without one: with none shown either market gets one,
        /// with only the stock popup shown only futures gets one, and with both shown nothing
        /// opens.
        /// </summary>
        private void ShowServerStatus(TradeType tradeType)
        {
            lock (ShowServerStatusLock) {
                ReSetStatusFrm();
                if (!isHaveShowStock && !isHaveShowFutures) {
                    ShowServerStatusUi(tradeType);
                }
                else {
                    if (isHaveShowStock && !isHaveShowFutures) {
                        if (tradeType == TradeType.Futures) {
                            ShowServerStatusUi(tradeType);
                        }
                    }
                    else if (isHaveShowFutures && !isHaveShowStock) {
                        if (tradeType == TradeType.Stock) {
                            ShowServerStatusUi(tradeType);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Suppressed until the 30 s grace period after login has ended.
        /// </summary>
        private void ShowServerStatusUi(TradeType tradeType)
        {
            if (isCanShowServerStatus) {
                if (!this.InvokeRequired) {
                    ShowServerStatusFrm(tradeType);
                }
                else {
                    Invoke(new Action(() =>
                    {
                        ShowServerStatusFrm(tradeType);
                    }));
                }
            }
        }
        /// <summary>
        /// Places the new popup at the stack height from ReSetStatusFrm and gives it a snapshot of
        /// the market and trade flags for its market.
        /// </summary>
        private void ShowServerStatusFrm(TradeType tradeType)
        {
            FrmServerStatus frm = service.GetService<FrmServerStatus>();
            frm.TradeType = tradeType;
            int Right = Screen.PrimaryScreen.WorkingArea.Right - 364 - 72;
            int Botton = Screen.PrimaryScreen.WorkingArea.Bottom - popLocationY;
            frm.Location = new Point(Right, Botton);
            frm.MarketConnectStatus = tradeType.Equals(TradeType.Futures) ? isFMarketOnLine : isSMarketOnLine;
            frm.TradeConnectStatus = tradeType.Equals(TradeType.Futures) ? isFTradeOnLine : isSTradeOnLine;
            frm.Show();
        }
        /// <summary>
        /// 重置弹窗
        /// </summary>
        private void ReSetStatusFrm()
        {
            isHaveShowFutures = false;
            isHaveShowStock = false;
            popLocationY = 150;
            foreach (var frmItem in Application.OpenForms) {
                if (frmItem is FrmServerStatus) {
                    FrmServerStatus frm = (FrmServerStatus)frmItem;
                    // Runs on the UI thread because this is reached from timer and connection
                    // threads.
                    Invoke(new Action(() =>
                    {
                        if (frm.Visible && !frm.IsDisposed) {
                            popLocationY += 150;
                            if (frm.tradeType == TradeType.Futures) {
                                isHaveShowFutures = true;
                                frm.MarketConnectStatus = isFMarketOnLine;
                                frm.TradeConnectStatus = isFTradeOnLine;
                            }
                            else {
                                isHaveShowStock = true;
                                frm.MarketConnectStatus = isSMarketOnLine;
                                frm.TradeConnectStatus = isSTradeOnLine;
                            }
                        }
                        else {
                            frm.Close();
                        }
                    }));
                }
                else {
                    FrmRiskStatus frm = frmItem as FrmRiskStatus;
                    if (frm != null) {
                        if (frm.Visible && !frm.IsDisposed) {
                            popLocationY += 150;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each call takes a new position form from the container and sets it to the current bar
        /// type; returns null when login is refused.
        /// </summary>
        private FrmPosition ShowPosition()
        {
            FrmPosition frm = null;
            if (LoginAccount()) {
                FrmPosition frmPosition = service.GetService<FrmPosition>();
                frmPosition.BarType = BarType;
                frmPosition.Show();
                frm = frmPosition;
            }
            return frm;
        }

        /// <summary>
        /// Unlike the other form openers, self-select needs no login.
        /// </summary>
        private FrmSelfSelect ShowSelfSelect()
        {
            FrmSelfSelect frm = service.GetService<FrmSelfSelect>();
            frm.WindowState = FormWindowState.Normal;
            frm.Show();
            frm.Focus();
            return frm;
        }

        /// <summary>
        /// Created with new rather than from the container, then reused on later calls.
        /// </summary>
        private FrmTradeMsg ShowTradeMsg()
        {
            if (frmTradeMsg == null)
                frmTradeMsg = new FrmTradeMsg();
            frmTradeMsg.WindowState = FormWindowState.Normal;
            frmTradeMsg.Show();
            frmTradeMsg.Focus();
            return frmTradeMsg;
        }

        /// <summary>
        /// For a 1920x1080 primary screen the center is (960, 540), and a 370x380 form is placed at
        /// (775, 350).
        /// </summary>
        private Point GetCenterPoint(Form f)
        {
            Point p = new Point();
            p = new Point(centerWidth - f.Width / 2, centerHight - f.Height / 2);
            return p;
        }

        /// <summary>
        /// 控制台
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="text"></param>
        private void InitBtnType(ref DrwButton btn, BarFactory.BarType barType, string text)
        {
            btn = new DrwButton(this) { Text = text, IsFillet = true, Radis = 9, RoundPos = RoundPos.TopRight | RoundPos.BottomRight, ForeColor = FontColorCommon.CrButtonText1, BackColor = ColorTranslator.FromHtml("#161924"), MouseEnteredBgColor = ColorTranslator.FromHtml("#2D334A"), FocusedBgColor = ColorTranslator.FromHtml("#2D334A"), Font = FontCommon.BtnFontBig, FocusedFont = FontCommon.BtnFontBig, MouseEnteredFont = FontCommon.BtnFontBig, Tag = barType };
            btn.IsFillet = false;
            btnLst.Add(btn);
        }

        /// <summary>
        /// 功能项
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="title"></param>
        /// <param name="icon"></param>
        /// <param name="action"></param>
        private void InitBtnFrm(ref DrwButton btn, string title, Bitmap icon, EventHandler<EventArgs> action)
        {
            btn = new DrwButton(this) { Text = title, Icon = icon };
            btn.PicAlign = ContentAlignment.MiddleCenter;
            btn.PicRepair = new Func<Image, RectangleF, RectangleF>(PicRepair);

            btn.CustomBg = CustomBtnBarBg;
            btn.MouseEnteredBgColor = btn.FocusedBgColor = ColorTranslator.FromHtml("#4D597E");
            btn.BackColor = Style.FrmBack;
            btn.Font = FontCommon.BtnFont;
            btn.IsFillet = false;

            btn.FocusedFrColor = btn.ForeColor = FontColorCommon.CrButtonText2;
            btn.MouseEnteredFont = btn.FocusedFont = FontCommon.BtnFont;
            btn.CustomEnterBg = btn.CustomFocusedBg = CustomBtnBarBg;
            btn.Click += action;
            btnLst.Add(btn);
        }

        /// <summary>
        /// Centers the image in the rectangle: a 24x24 icon in an 81x65 rectangle at (23, 210)
        /// lands at (51.5, 230.5).
        /// </summary>
        private RectangleF PicRepair(Image img, RectangleF rct)
        {
            return new RectangleF(rct.X + (rct.Width - img.Width) / 2, rct.Y + (rct.Height - img.Height) / 2, img.Width, img.Height);
        }

        /// <summary>
        /// 仅icon按钮
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="icon"></param>
        /// <param name="icon_s"></param>
        private void InitBtnIcon(ref DrwButton btn, Bitmap icon, Bitmap icon_s)
        {
            btn = new DrwButton(this) { MouseEnteredBgColor = Color.Transparent, BackColor = Color.Transparent, Icon = icon, MouseEnterIcon = icon_s, PicAlign = ContentAlignment.MiddleCenter };
            btnLst.Add(btn);
        }

        /// <summary>
        /// 条形自定义
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        private void CustomBtnBarBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
        {
            using (SolidBrush sb = new SolidBrush(color))
                g.FillRectangle(sb, rect);
            var picRct = new RectangleF(rect.X + (rect.Width - 24) * 0.5f, rect.Y + (rect.Height - 24) * 0.25f, 24, 24);

            var txtFont = btn.Focused ? btn.FocusedFont : btn.Font;
            var txtSize = g.MeasureString(btn.Text, txtFont);
            var txtRct = new RectangleF(rect.X + (rect.Width - txtSize.Width) * 0.5f, picRct.Y + 38, txtSize.Width, txtSize.Height);
            using (SolidBrush sb = new SolidBrush(btn.ForeColor)) {
                g.DrawString(btn.Text, txtFont, sb, txtRct, StringFormats.MiddleCenter);
            }
        }

        /// <summary>
        /// Both branches paint the same top panel (220 + flexTop high), version, id, status bar,
        /// button grid and footer. Only Platform "0" adds the risk label and risk button and
        /// changes when BaseBar is drawn with the flex state. The grid is two rows of four 81x65
        /// buttons starting at (23, 210 + flexTop), with columns at x 23, 104, 185 and 266 and rows
        /// 70 px apart.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            if (vTradeLogin.Platform.Equals("0")) {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                using (SolidBrush blackBrush = new SolidBrush(ColorCommon.CrPanelBack)) {
                    g.FillRectangle(blackBrush, new Rectangle(0, 0, ClientRectangle.Width, 220 + flexTop));
                }
                RectangleF iconPort = new RectangleF(8, 8, 98, 16);
                if (platformIcon != null) {
                    g.DrawImage(platformIcon, iconPort);
                }

                g.DrawString("v" + Application.ProductVersion, FontCommon.TextFont, BrushCommon.LabelBrush1, 115, 8);
                SizeF sizeId = g.MeasureString(StockId, FontCommon.CaptionTitleFont);
                int widthId = Convert.ToInt32(sizeId.Width) + 1;
                idRect = new Rectangle(265, 8, widthId, 16);
                g.DrawString(StockId, FontCommon.CaptionTitleFont, BrushCommon.LabelBrush2, idRect);
                btnExit.Draw(g, new Rectangle(350, 10, 12, 12));
                using (SolidBrush blackBrush = new SolidBrush(Style.CmptBack)) {
                    g.FillRectangle(blackBrush, BaseBarRct);
                }

                // Collapsed state draws the bar before the lower fill, expanded state draws it
                // after the fill (see below).
                if (!isShrink) {
                    this.BaseBar.Draw(g, BaseBarRct);
                }

                g.DrawString("风控状态", Style.Font14, BrushCommon.LabelBrush1, new Rectangle(284, 66, 300, 60));

                lbRisk.Draw(g, lbRiskRct);
                btnRisk.Draw(g, new Rectangle(334, 96, 6, 10));
                //展开按钮
                btnFlex.Draw(g, flexBtnRct);

                using (SolidBrush whiteBrush = new SolidBrush(Style.FrmBack)) {
                    g.FillRectangle(whiteBrush, new Rectangle(0, BaseBarRct.Bottom - 1, ClientRectangle.Width, ClientRectangle.Height - BaseBarRct.Bottom - 21));
                }

                if (isShrink) {
                    this.BaseBar.Draw(g, BaseBarRct);
                }
                //进入按钮
                int x = 23, y = 210 + flexTop, w = 81, h = 65;
                int col = w, row = h + 5;

                btnL2.Draw(g, new Rectangle(x, y, w, h));
                btnTos.Draw(g, new Rectangle(x + col, y, w, h));
                btnKLine.Draw(g, new Rectangle(x + 2 * col, y, w, h));
                btnTrade.Draw(g, new Rectangle(x + 3 * col, y, w, h));
                btnTradeInfo.Draw(g, new Rectangle(x, y + row, w, h));
                btnSelfSelcted.Draw(g, new Rectangle(x + col, y + row, w, h));
                btnTicker.Draw(g, new Rectangle(x + 2 * col, y + row, w, h));
                btnSettings.Draw(g, new Rectangle(x + 3 * col, y + row, w, h));

                using (SolidBrush sb = new SolidBrush(ColorCommon.CrPanelBack))
                using (SolidBrush sbR = new SolidBrush(System.Drawing.Color.Red)) {
                    // Hover states come from the mouse position read during this paint; the 300 ms
                    // clock repaint keeps them current.
                    var oldPoint = PointToClient(MousePosition);
                    //底部状态
                    this.footRct = new Rectangle(1, this.ClientRectangle.Bottom - 27, this.ClientRectangle.Width - 2, 26);
                    g.FillRectangle(sb, footRct);
                    //连接状态按钮
                    conIconRct = new RectangleF(17, this.ClientRectangle.Bottom - 23, 16, 16);

                    if (connectStateImage != null) {
                        g.DrawImage(connectStateImage, conIconRct);
                    }

                    errorTextRct = new RectangleF(51, this.ClientRectangle.Bottom - 19, 16, 12);
                    errorRct = new Rectangle(64, this.ClientRectangle.Bottom - 22, 6, 6);
                    // The error icon switches to its hover image while the pointer is over it.
                    if (errorTextRct.Contains(oldPoint)) {
                        g.DrawImage(ProRes.ico_error_m, errorTextRct);
                    }
                    else {
                        g.DrawImage(ProRes.ico_error, errorTextRct);
                    }


                    // The red dot is drawn only while unread errors exist; opening the messages
                    // resets the count in OnMouseDown.
                    if (AppEvent.UnReadErrorCount > 0) {
                        //err消息提示符的红点
                        g.FillEllipse(sbR, errorRct);
                    }

                    // The annual bill icon only appears when the OMS middle server reports a bill.
                    if (proOmsMiddleServerIo.haveAnnualBill) {
                        annualBillTextRct = new Rectangle(85, this.ClientRectangle.Bottom - 19, 16, 12);
                        g.DrawImage(ProRes.annual_bill_open, annualBillTextRct);
                    }

                    timeRct = new Rectangle(275, this.ClientRectangle.Bottom - 23, 180, this.footRct.Height);

                    SizeF sizeTimer = g.MeasureString(timerText, FontCommon.TextFont);
                    int widthTimer = Convert.ToInt32(sizeTimer.Width) + 1;
                    // The clock text starts at x 256 with its measured width plus one pixel; the
                    // clock icon sits at 236, and hovering either turns both to the highlight
                    // style.
                    timerTextRct = new Rectangle(256, this.ClientRectangle.Bottom - 22, widthTimer, 16);
                    var clockRct = new Rectangle(236, this.ClientRectangle.Bottom - 23, 16, 16);
                    if (timerTextRct.Contains(oldPoint) || clockRct.Contains(oldPoint)) {
                        using (SolidBrush sbr = new SolidBrush(Style.Color_3379F3))
                            g.DrawString(timerText, FontCommon.TextFont, sbr, timerTextRct, StringFormats.MiddleLeft);
                        g.DrawImage(ProRes.icon_bar_time_m, clockRct);
                    }
                    else {
                        g.DrawString(timerText, FontCommon.TextFont, BrushCommon.LabelBrush2, timerTextRct, StringFormats.MiddleLeft);
                        g.DrawImage(ProRes.icon_bar_time, clockRct);
                    }
                }
            }
            else {
                // Same layout as above without the risk area; the bar is always drawn before the
                // lower fill here.
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                using (SolidBrush blackBrush = new SolidBrush(ColorCommon.CrPanelBack)) {
                    g.FillRectangle(blackBrush, new Rectangle(0, 0, ClientRectangle.Width, 220 + flexTop));
                }
                RectangleF iconPort = new RectangleF(8, 8, 98, 16);
                if (platformIcon != null) {
                    g.DrawImage(platformIcon, iconPort);
                }

                g.DrawString("v" + Application.ProductVersion, FontCommon.TextFont, BrushCommon.LabelBrush1, 115, 8);
                SizeF sizeId = g.MeasureString(StockId, FontCommon.CaptionTitleFont);
                int widthId = Convert.ToInt32(sizeId.Width) + 1;
                idRect = new Rectangle(265, 8, widthId, 16);
                g.DrawString(StockId, FontCommon.CaptionTitleFont, BrushCommon.LabelBrush2, idRect);
                btnExit.Draw(g, new Rectangle(350, 10, 12, 12));
                using (SolidBrush blackBrush = new SolidBrush(Style.CmptBack)) {
                    g.FillRectangle(blackBrush, BaseBarRct);
                }
                this.BaseBar.Draw(g, BaseBarRct);
                //展开按钮
                btnFlex.Draw(g, flexBtnRct);

                using (SolidBrush whiteBrush = new SolidBrush(Style.FrmBack)) {
                    g.FillRectangle(whiteBrush, new Rectangle(0, BaseBarRct.Bottom - 1, ClientRectangle.Width, ClientRectangle.Height - BaseBarRct.Bottom - 21));
                }

                //进入按钮
                int x = 23, y = 210 + flexTop, w = 81, h = 65;
                int col = w, row = h + 5;

                btnL2.Draw(g, new Rectangle(x, y, w, h));
                btnTos.Draw(g, new Rectangle(x + col, y, w, h));
                btnKLine.Draw(g, new Rectangle(x + 2 * col, y, w, h));
                btnTrade.Draw(g, new Rectangle(x + 3 * col, y, w, h));
                btnTradeInfo.Draw(g, new Rectangle(x, y + row, w, h));
                btnSelfSelcted.Draw(g, new Rectangle(x + col, y + row, w, h));
                btnTicker.Draw(g, new Rectangle(x + 2 * col, y + row, w, h));
                btnSettings.Draw(g, new Rectangle(x + 3 * col, y + row, w, h));

                using (SolidBrush sb = new SolidBrush(ColorCommon.CrPanelBack))
                using (SolidBrush sbR = new SolidBrush(System.Drawing.Color.Red)) {
                    var oldPoint = PointToClient(MousePosition);
                    //底部状态
                    this.footRct = new Rectangle(1, this.ClientRectangle.Bottom - 27, this.ClientRectangle.Width - 2, 26);
                    g.FillRectangle(sb, footRct);
                    //连接状态按钮
                    conIconRct = new RectangleF(17, this.ClientRectangle.Bottom - 23, 16, 16);
                    if (connectStateImage != null) {
                        g.DrawImage(connectStateImage, conIconRct);
                    }

                    errorTextRct = new RectangleF(51, this.ClientRectangle.Bottom - 19, 16, 12);
                    errorRct = new Rectangle(64, this.ClientRectangle.Bottom - 22, 6, 6);
                    if (errorTextRct.Contains(oldPoint)) {
                        g.DrawImage(ProRes.ico_error_m, errorTextRct);
                    }
                    else {
                        g.DrawImage(ProRes.ico_error, errorTextRct);
                    }

                    if (AppEvent.UnReadErrorCount > 0) {
                        //err消息提示符的红点
                        g.FillEllipse(sbR, errorRct);
                    }
                    if (proOmsMiddleServerIo.haveAnnualBill) {
                        annualBillTextRct = new Rectangle(85, this.ClientRectangle.Bottom - 19, 16, 12);
                        g.DrawImage(ProRes.annual_bill_open, annualBillTextRct);
                    }

                    timeRct = new Rectangle(275, this.ClientRectangle.Bottom - 23, 180, footRct.Height);
                    SizeF sizeTimer = g.MeasureString(timerText, FontCommon.TextFont);
                    int widthTimer = Convert.ToInt32(sizeTimer.Width) + 1;
                    timerTextRct = new Rectangle(256, this.ClientRectangle.Bottom - 22, widthTimer, 16);
                    var clockRct = new Rectangle(236, this.ClientRectangle.Bottom - 23, 16, 16);
                    if (timerTextRct.Contains(oldPoint) || clockRct.Contains(oldPoint)) {
                        using (SolidBrush sbr = new SolidBrush(Style.Color_3379F3))
                            g.DrawString(timerText, FontCommon.TextFont, sbr, timerTextRct, StringFormats.MiddleLeft);
                        g.DrawImage(ProRes.icon_bar_time_m, clockRct);
                    }
                    else {
                        g.DrawString(timerText, FontCommon.TextFont, BrushCommon.LabelBrush2, timerTextRct, StringFormats.MiddleLeft);
                        g.DrawImage(ProRes.icon_bar_time, clockRct);
                    }
                }
            }
        }

        /// <summary>
        /// Empty override: this form paints nothing at this step.
        /// </summary>
        public override void PaintHighlightBorder(Graphics g)
        {
        }

        private void TradeKickOffLineEvent(object sender, EventArgs e)
        {
            ExcuteKickOffLine();
        }
        /// <summary>
        /// Only one kick-off dialog at a time. Market and trade connections are closed before the
        /// dialog appears, so they stay closed even if the user cancels, which only clears the
        /// guard. Yes saves window and table layouts; any non-cancel result saves price warnings,
        /// uploads the log and exits.
        /// </summary>
        private void ExcuteKickOffLine()
        {
            if (isShowFrmMsg) {
                return;
            }
            isShowFrmMsg = true;
            CloseVtrade();
            var dialogResult = FrmMsg.ShowDialog(new Action<Graphics, Rectangle>((g, rct) =>
            {
                // The login time is shown as UTC plus 8 hours in HH:mm, whatever the local time
                // zone.
                g.DrawString("你的账号于" + DateTime.Now.ToUniversalTime().AddHours(8).ToString("HH:mm") + "在另一台电脑上登录。", FontCommon.MsgTextFontBig, BrushCommon.LabelBrush2, new Rectangle(rct.X + 30, rct.Y + (rct.Height / 2) - 30, rct.Width, 30));
                g.DrawString("如非本人操作，则密码可能已泄露。", FontCommon.MsgTextFontBig, BrushCommon.LabelBrush2, new Rectangle(rct.X + 40, rct.Y + (rct.Height / 2), rct.Width, 30));
            }), new Size(338, 190), "账号退出", "", FormMsgType.kittoff, "保存并退出", "退出");
            if (dialogResult == DialogResult.Cancel) {
                isShowFrmMsg = false;
                return;
            }
            if (dialogResult == DialogResult.Yes) {
                VTradePro.Global.Layout.SaveLayout();
                TableHeadLayout.Save();
            }
            priceWarnMonitorService.SavePriceReachWarnsByClosePro();
            AppEvent.UnReadErrorCountChanged -= UnReadErrorCountChanged;
            userInforService.UploadLog();
            Environment.Exit(0);
        }
        /// <summary>
        /// The futures market stop is started but not awaited, and is skipped when futuresMarket is
        /// null.
        /// </summary>
        private void CloseVtrade()
        {
            GALMEZA.Service.Market.StockMarket.HsMarket.CloseHSMarket();
            futuresMarket?.StopAsync();
            GALMEZA.Service.VTrade.HsTradeClient.CloseVTrade();
            GALMEZA.Service.VTrade.HsTradeFuturesClient.CloseVTrade();
        }
        /// <summary>
        /// The prompt is drawn as three measured pieces centered as one line, the middle one in
        /// red. For widths 56, 80 and 14 in a 338 wide box it starts at 169 - 75 = 94. Cancel
        /// returns, Yes saves layouts, and any other result skips saving before the connections
        /// close and the process exits.
        /// </summary>
        private void BtnExit_Click(object sender, EventArgs e)
        {
            var dialogResult = FrmMsg.ShowDialog(new Action<Graphics, Rectangle>((g, rct) =>
            {
                Rectangle _rct = new Rectangle(0, rct.Y, 0, rct.Height);
                string text1 = "确认退出";
                int width1 = (int)g.MeasureString(text1, this.Font).Width + 1;
                string text2 = "VTradePRO";
                int width2 = (int)g.MeasureString(text2, this.Font).Width + 1;
                string text3 = "？";
                int width3 = (int)g.MeasureString(text3, this.Font).Width + 1;
                _rct.X = rct.Width / 2 - (width1 + width2 + width3) / 2;

                _rct.Width = width1;
                g.DrawString(text1, this.Font, BrushCommon.LabelBrush3, _rct, StringFormats.MiddleLeft);

                _rct.X += _rct.Width;
                _rct.Width = width2;
                using (SolidBrush sb = new SolidBrush(System.Drawing.Color.FromArgb(237, 13, 13)))
                    g.DrawString(text2, this.Font, sb, _rct, StringFormats.MiddleLeft);

                _rct.X += _rct.Width;
                _rct.Width = width3;
                g.DrawString(text3, this.Font, BrushCommon.LabelBrush3, _rct, StringFormats.MiddleLeft);

            }), new Size(338, 190), "账号退出", "", FormMsgType.exit, "保存并退出", "退出");
            if (dialogResult == DialogResult.Cancel) {
                return;
            }
            if (dialogResult == DialogResult.Yes) {
                //布局
                VTradePro.Global.Layout.SaveLayout();
                TableHeadLayout.Save();
            }
            priceWarnMonitorService.SavePriceReachWarnsByClosePro();
            AppEvent.UnReadErrorCountChanged -= UnReadErrorCountChanged;
            CloseVtrade();
            userInforService.UploadLog();
            Environment.Exit(0);
        }

        private StatisticDataC statisticDataC;
        /// <summary>
        /// Reply callback for the stock statistics request; the second argument is ignored.
        /// </summary>
        private void GetStatisticDataC(object obj, object obj2)
        {
            statisticDataC = obj as StatisticDataC;
            UpdataStatisticData();
        }

        /// <summary>
        /// For any bar type other than STOCK_HK the turnover cell gets decimal.MinValue instead of
        /// a number; win rate and trade count are set for every type.
        /// </summary>
        private void UpdataStatisticData()
        {
            if (statisticDataC == null) {
                return;
            }
            BaseBar["今日胜率"] = statisticDataC.ProfitRatio;
            if (BarType == BarType.STOCK_HK) {
                BaseBar["今日交易额"] = statisticDataC.Turnover;
            }
            else {
                BaseBar["今日交易额"] = decimal.MinValue;
            }
            BaseBar["交易笔数"] = statisticDataC.DeliverCount;
        }

        private StatisticDataC fStatisticDataC;
        /// <summary>
        /// Reply callback for the futures statistics request; it follows the same rules as the
        /// stock version.
        /// </summary>
        private void GetFStatisticDataC(object obj, object obj2)
        {
            fStatisticDataC = obj as StatisticDataC;
            UpdataFStatisticData();
        }

        private void UpdataFStatisticData()
        {
            if (fStatisticDataC == null) {
                return;
            }
            BaseBar["今日胜率"] = fStatisticDataC.ProfitRatio;
            if (BarType == BarType.STOCK_HK) {
                BaseBar["今日交易额"] = fStatisticDataC.Turnover;
            }
            else {
                BaseBar["今日交易额"] = decimal.MinValue;
            }
            BaseBar["交易笔数"] = fStatisticDataC.DeliverCount;
        }

        /// <summary>
        /// Reply callback for the stock funds request; a payload that is not Funds leaves fund null
        /// and UpdataFunds returns.
        /// </summary>
        private void GetFunds(object obj, object obj2)
        {
            fund = obj as Funds;
            UpdataFunds();
        }

        /// <summary>
        /// Uses the market value cell already in the bar, so totals are only as fresh as the last
        /// UpDataMarketValue: asset balance 50000 with market value 10500 gives 60500. Buying power
        /// and liquidation amount get decimal.MinValue for stocks.
        /// </summary>
        private void UpdataFunds()
        {
            if (fund == null) {
                return;
            }
            BaseBar["总资金"] = fund.AssetBalance + BaseBar["持仓市值"];
            BaseBar["可用资金"] = fund.EnableBalance;
            BaseBar["购买力"] = decimal.MinValue;
            BaseBar["冻结资金"] = fund.FrozenBalance;
            BaseBar["爆仓额"] = decimal.MinValue;

            todayProfit = fund.dayClosePositionProfit + BaseBar["持仓市值"] - fund.prevMarketValue;
            this.BaseBar["今日盈亏"] = todayProfit;
            HandelRiskUi();
        }

        private Funds FFunds;
        /// <summary>
        /// Reply callback for the futures funds request, usually started from
        /// FuturesPostionDataChange.
        /// </summary>
        private void GetFuturesFunds(object obj, object obj2)
        {
            FFunds = obj as Funds;
            UpdataFFunds();
        }

        /// <summary>
        /// Same total, P&amp;L and risk-rate rules as UpdataFuturesPos, plus the available, buying
        /// power, frozen and liquidation cells from the reply; a loss with OutOfBalance 0 throws
        /// DivideByZeroException.
        /// </summary>
        private void UpdataFFunds()
        {
            if (FFunds == null) {
                return;
            }
            BaseBar["总资金"] = FFunds.AssetBalance + FuturesNoFeePosProfit;
            BaseBar["可用资金"] = FFunds.EnableBalance;
            BaseBar["购买力"] = FFunds.BuyingPower;
            BaseBar["冻结资金"] = FFunds.FrozenBalance;
            BaseBar["爆仓额"] = FFunds.OutOfBalance;

            this.BaseBar["今日盈亏"] = BaseBar["总资金"] - FFunds.BuyingPower;
            decimal risk = BaseBar["今日盈亏"] < 0 ? -BaseBar["今日盈亏"] / FFunds.OutOfBalance : 0;
            this.BaseBar["风险率"] = risk;
        }

        /// <summary>
        /// Passes side, status and entrust id to the auto-sell server before logging the push as
        /// JSON and reloading the cancel list and positions; a payload that is not EntrustPush
        /// throws on the first line.
        /// </summary>
        private void GetNotifyEntrustInfo(object obj, object obj2)
        {
            var info = obj as EntrustPush;
            l2AutoSellPlaceOrderServer.SendAutoSellOrder(info.Side, info.ordStatus, info.EntrustId);
            Logger.Singleton.Info("收到港股委托成功推送:" + JsonConvert.SerializeObject(obj, Formatting.None));
            GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshCancelList();
            GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshPosition();
        }

        /// <summary>
        /// Logs and reloads first, then marks the stored stop order of a cancelled entrust ("已撤销")
        /// with CancelUpdate; on Platform "2" the stored record is also updated from the whole
        /// push.
        /// </summary>
        private void NotifyFuturesEntrustInfo(object obj, object obj2)
        {
            Logger.Singleton.Info("收到期货委托成功推送:" + JsonConvert.SerializeObject(obj, Formatting.None));
            FuturesCurrentInfo.Instance.RefreshFuturesPosition();
            FuturesCurrentInfo.Instance.RefreshFuturesCancelList();
            var info = obj as EntrustPush;
            if (info.Status.Equals("已撤销")) {
                var otherStopOrder = new OpenedStopOrder();
                otherStopOrder.EntrustId = info.EntrustId;
                SqliteStorage.Instance.UpdateOpenedStopOrder(otherStopOrder, OpenedStopOrderType.CancelUpdate);
            }
            //异常结束的平台会出现这种问题
            if (VTradeFuturesLogin.Instance.Platform.Equals("2")) {
                SqliteStorage.Instance.UpdateOpenedStopOrder(info);
            }

        }

        /// <summary>
        /// A stock fill reloads positions and cancellable orders, then asks for fresh risk info,
        /// since the fill changes profit.
        /// </summary>
        private void GetTradeInfo(object obj, object obj2)
        {
            Logger.Singleton.Info("收到港股成交推送:" + JsonConvert.SerializeObject(obj, Formatting.None));
            GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshPosition();
            GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshCancelList();

            //获取风控模块风控信息
            GetRiskInfo();
        }

        /// <summary>
        /// A futures fill reloads positions and cancellable orders, then hands the fill to
        /// SendStopOrder to place any attached stop orders.
        /// </summary>
        private void GetFuturesTradeInfo(object obj, object obj2)
        {
            Logger.Singleton.Info("收到期货成交推送:" + obj.ToString());
            FuturesCurrentInfo.Instance.RefreshFuturesPosition();
            FuturesCurrentInfo.Instance.RefreshFuturesCancelList();
            var info = obj as DeliverPush;
            SendStopOrder(info);

        }

        /// <summary>
        /// Acts only when stored stop orders exist for the fill's entrust id, the contract is known
        /// with non-zero size and margin, and the fill is complete; partial fills return early.
        /// Each order with a stop price becomes a take-profit or stop-loss condition, and the
        /// returned id is saved back to storage.
        /// </summary>
        private void SendStopOrder(DeliverPush deliverPush)
        {
            try {
                var list = SqliteStorage.Instance.QueryOpenedStopOrder(deliverPush.EntrustId);
                if (list.Count > 0) {
                    var marketSymbol = list[0].Symbol.Replace(" ", "");
                    var fInfos = FuturesCurrentInfo.Instance.futureInfoList.Where(a => a.Symbol.Equals(marketSymbol)).ToList();
                    if (fInfos.Count < 1) {
                        return;
                    }
                    // ContractSize is converted through its text, so a non-integer size throws and
                    // ends in the catch below.
                    ContractMulti = int.Parse(fInfos[0].ContractSize.ToString());
                    cashDepositUnit = (decimal)fInfos[0].InitialMargin;

                    if (ContractMulti == 0 || cashDepositUnit == 0) {
                        return;
                    }

                    if (deliverPush.DeliverAmount != deliverPush.EntrustAmount) {
                        return;
                    }

                    //成交更新止盈止损相关类
                    SqliteStorage.Instance.UpdateOpenedStopOrder(deliverPush);

                    foreach (var item in list) {
                        //条件单
                        if (item.StopPrice > 0) {
                            TradeDirection orderDirection;
                            var tosTrigger = new FuturesTosTrigger();

                            decimal deliverPrice;

                            if (item.EntrustSide.Equals("Buy")) {
                                orderDirection = TradeDirection.SELL;
                                // The fill price includes the fee per point: fee 100, stop amount
                                // 2 and multiplier 50 add 100 / 2 / 50 = 1, so 20000 becomes
                                // 20001.
                                deliverPrice = deliverPush.DeliverPrice + (deliverPush.FeeTotal2C / item.StopAmount / ContractMulti);
                                // With stop 19900 and margin 120000: (19900 - 20001) * 50 / 120000
                                // = -0.0420833; times 10000 and rounded up gives -420, then
                                // divided by 100 gives -4.20.
                                profitLossRadio = (item.StopPrice - deliverPrice) * ContractMulti / cashDepositUnit;
                                profitLossRadio = Math.Ceiling(profitLossRadio * 10000) / 100;//向上取值，不带百分号

                                // Keeps the planned distance from the entry price but measures it
                                // from the actual fill: entrust 20010, stop 19900 and fill 20000
                                // give a trigger at 19890.
                                tosTrigger.TriggerPrice = item.StopPrice - item.EntrustPrice + deliverPush.DeliverPrice;//点位转换为动态变化的点位
                            }
                            else {
                                orderDirection = TradeDirection.BUY;
                                // For a sell entry the fee per point is subtracted, and the ratio
                                // below is rounded down instead of up.
                                deliverPrice = deliverPush.DeliverPrice - (deliverPush.FeeTotal2C / item.StopAmount / ContractMulti);
                                profitLossRadio = (deliverPrice - item.StopPrice) * ContractMulti / cashDepositUnit;//(卖出交割价 - 止损价) * 合约乘数 / 保证金单价
                                profitLossRadio = Math.Floor(profitLossRadio * 10000) / 100;//向下取值，不带百分号

                                // Mirror of the buy case: fill 20000, entrust 19990 and stop 20100
                                // give a trigger at 20000 - (19990 - 20100) = 20110.
                                tosTrigger.TriggerPrice = deliverPush.DeliverPrice - (item.EntrustPrice - item.StopPrice);//点位转换为动态变化的点位
                            }

                            tosTrigger.Symbol = marketSymbol;
                            tosTrigger.Type = ConditionEntrustType.LIMIT_PRICE;
                            // StopType is compared with the name of StopOrderType.Loss. Any
                            // other value is sent as a take-profit.
                            if (item.StopType.Equals(StopOrderType.Loss.ToString())) {
                                GALMEZA.Common.Logs.Logger.Singleton.Info("发送止损单,止损合约为：" + tosTrigger.Symbol.ToString());
                                StopId = conditionFutruesService.StopLoss(tosTrigger.Symbol, item.StopAmount, item.StopAmount, deliverPrice, orderDirection, (ITosTrigger)tosTrigger, profitLossRadio);

                            }
                            else {
                                GALMEZA.Common.Logs.Logger.Singleton.Info("发送止盈单,止盈合约为：" + tosTrigger.Symbol.ToString());
                                StopId = conditionFutruesService.TakeProfit(tosTrigger.Symbol, item.StopAmount, item.StopAmount, deliverPrice, orderDirection, (ITosTrigger)tosTrigger, profitLossRadio);
                            }
                            // Links the stored order to the new condition id, which
                            // FutruesConditionChange later uses to find the partner order.
                            item.StopId = StopId;
                            SqliteStorage.Instance.UpdateOpenedStopOrder(item, OpenedStopOrderType.StopIdUpdate);
                        }
                    }
                }
            }
            catch (Exception) {
                // Any exception ends the loop; conditions placed before it stay placed, and only
                // an empty message is logged.
                Logger.Singleton.Info("");
            }
        }

        /// <summary>
        /// Id of the last condition created by SendStopOrder.
        /// </summary>
        string StopId;
        /// <summary>
        /// When a condition with the given id has triggered, a take-profit ("止盈单") looks for a
        /// stored order of type "Profit", and anything else for "Loss", by that stop id. If a
        /// stored order is found, its condition is cancelled, so a triggered take-profit or
        /// stop-loss removes its partner.
        /// </summary>
        private void FutruesConditionChange(object sender, string e)
        {
            var StopId = e;

            var conditions = (sender as IConditionService).AllCondition.Where(a => a.ID.Equals(StopId)).ToList();
            if (conditions.Count > 0) {
                if (conditions[0].Status.Equals(ConditionStatus.Tirggered)) {
                    GALMEZA.Common.Logs.Logger.Singleton.Info("已触发条件单号：" + StopId.ToString());
                    var type = conditions[0].Name.Equals("止盈单") ? "Profit" : "Loss";
                    var otherCondition = SqliteStorage.Instance.QueryOpenedStopOrderByStopId(StopId, type);
                    if (otherCondition != null) {
                        GALMEZA.Common.Logs.Logger.Singleton.Info("止盈止损单触发,取消对应未取消止盈止损单，条件单号为：" + otherCondition.StopId.ToString());
                        this.conditionFutruesService.CancleOne(otherCondition.StopId);
                    }

                }
            }
        }

        /// <summary>
        /// A press goes to the base form only when it misses every drawn button and the risk label.
        /// The clock opens FrmTimer, the error icon clears the unread count and opens the messages,
        /// and the annual bill area is checked on its own.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (btnLst.FindIndex(btn => btn.ClientRectangle.Contains(e.Location)) <= -1) {
                if (!this.lbRiskRct.Contains(e.Location)) {
                    base.OnMouseDown(e);
                }
            }

            if (timerTextRct.Contains(e.Location)) {
                ShowFrmTimer();
            }
            else if (errorRct.Contains(e.Location) || errorTextRct.Contains(e.Location)) {
                AppEvent.UnReadErrorCount = 0;
                ShowTradeMsg();
            }
            if (annualBillTextRct.Contains(e.Location)) {
                ShowFrmAnnualBill();
            }
        }

        /// <summary>
        /// Opens only when the OMS middle server reports a bill; a disposed form is replaced, and
        /// any exception is ignored.
        /// </summary>
        private void ShowFrmAnnualBill()
        {
            try {
                if (proOmsMiddleServerIo.haveAnnualBill) {
                    if (frmAnnualBill == null || frmAnnualBill.IsDisposed) {
                        this.frmAnnualBill = service.GetService<FrmAnnualBill>();
                    }
                    frmAnnualBill.WindowState = FormWindowState.Normal;
                    frmAnnualBill.Show();
                    frmAnnualBill.Focus();
                }
            }
            catch (Exception) {
            }
        }

        private void ShowFrmQuantPlat()
        {
            try {
                if (frmQuant == null || frmQuant.IsDisposed) {
                    this.frmQuant = service.GetService<FrmQuantMain>();
                }
                frmQuant.WindowState = FormWindowState.Normal;
                frmQuant.Show();
                frmQuant.Focus();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Without HK stock or futures permission, the modal login dialog opens, and only an OK
        /// result counts as logged in, also reloading futures contract info when futures permission
        /// was granted. Callers skip opening their form when this returns false.
        /// </summary>
        private bool LoginAccount()
        {
            bool flag = false;
            if (!IsLoginFundAccount) {
                FrmStockLogin frmStockLogin = new FrmStockLogin();
                if (DialogResult.OK == frmStockLogin.ShowDialog()) {
                    if (VTradeFuturesLogin.FuturesPermission) {
                        FuturesCurrentInfo.Instance.RefreshFutureInfo();
                    }
                    flag = true;
                }
            }
            else {
                flag = true;
            }
            return flag;
        }

        internal bool LoginFuturesAccount()
        {
            bool flag = false;
            // An empty stored futures password opens the futures login; otherwise the account
            // counts as logged in. A good login attaches the futures pushes the constructor
            // attaches when futures permission exists at startup.
            if (string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Password)) {
                FrmFuturesLogin frmFuturesLogin = new FrmFuturesLogin();
                if (DialogResult.OK == frmFuturesLogin.ShowDialog()) {
                    FuturesCurrentInfo.Instance.RefreshFutureInfo();
                    FuturesCurrentInfo.Instance.SubFuturesOrderChange += NotifyFuturesEntrustInfo;
                    FuturesCurrentInfo.Instance.SubFuturesTradeChange += GetFuturesTradeInfo;
                    FuturesCurrentInfo.Instance.SubFuturesOrder();
                    FuturesCurrentInfo.Instance.SubFuturesTrade();
                    flag = true;
                }
            }
            else {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 加载自选数据
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GALMEZA.Service.DataExport.CurrentInfo.Instance.RefreshSelfSelect();
            await ConfigAsync();
        }

        /// <summary>
        /// Loads the saved layout, table headers, trade data and user settings, then reopens each
        /// saved window in order, waiting for one to finish before the next; entries whose type
        /// name does not parse as a FormType are skipped.
        /// </summary>
        private async Task ConfigAsync()
        {
            VTradePro.Global.Layout layout = VTradePro.Global.Layout.Load(1000);
            TableHeadLayout.Load();
            FtTradesData.Load();

            //值初始化
            CfgWholeSet.Load(UserPrm.SysLoginAccount);

            if (layout != null) {
                foreach (var frm in layout.Forms) {
                    if (Enum.TryParse(frm.Type, out FormType frmType)) {
                        await ShowSavedWindow(frmType, frm.GroupId, frm.Bounds.Location, frm.Bounds.Size, frm.Desc, frm.FrmSetParam1, frm.FrmSetParam2);
                    }
                }
            }
        }

        /// <summary>
        /// Show Saved Window
        /// </summary>
        /// <param name="frmType"></param>
        /// <param name="groupId"></param>
        /// <param name="location"></param>
        /// <param name="clinetSize"></param>
        /// <param name="symbol"></param>
        public async Task<BaseForm> ShowSavedWindow(FormType frmType, char groupId, Point location, Size clinetSize, string symbol, string FrmSetParam1, string FrmSetParam2)
        {

            BaseForm basefrm = null;
            switch (frmType) {
                case FormType.SELF_SELECT:
                    basefrm = service.GetService<FrmSelfSelect>();
                    break;
                case FormType.OrderForm:
                    basefrm = service.GetService<FrmTrade>();
                    currFrmStockTrade = basefrm as FrmTrade;
                    break;
                case FormType.OrderFutureForm:
                    basefrm = service.GetService<FrmTradeFutures>();
                    currFrmFuturesTrade = basefrm as FrmTradeFutures;
                    break;
                case FormType.PositionL2Form://持仓
                    basefrm = service.GetService<FrmPosition>();
                    (basefrm as FrmPosition).BarType = BarFactory.BarType.STOCK_HK;
                    break;
                case FormType.PositionFutureForm:
                    basefrm = service.GetService<FrmPosition>();
                    (basefrm as FrmPosition).BarType = BarFactory.BarType.FUTURES_HK;
                    break;
                case FormType.TosForm://Tos
                    basefrm = service.GetService<FrmTos>();
                    break;
                case FormType.TosFutureForm:
                    basefrm = service.GetService<FrmTosFutures>();
                    break;
                case FormType.L2Form://L2
                    basefrm = service.GetService<FrmL2>();
                    break;
                case FormType.L2SfForm:
                    basefrm = service.GetService<FrmL2Sf>();
                    break;
                case FormType.L2FutureForm:
                    basefrm = service.GetService<FrmL2Futures>();
                    break;
                case FormType.KLine:
                    basefrm = service.GetService<FrmChart>();
                    break;
                case FormType.KLineFuture:
                    basefrm = service.GetService<FrmChartFutures>();
                    break;
                case FormType.ConditionForm:
                    basefrm = service.GetService<FrmCondition>();
                    break;
                case FormType.TickerForm:
                    basefrm = service.GetService<FrmTicker>();
                    basefrm.FrmSetParam1 = FrmSetParam1;
                    basefrm.FrmSetParam2 = FrmSetParam2;
                    break;
                case FormType.ToolManageForm:
                    basefrm = frmToolManage = service.GetService<FrmToolManage>();
                    break;
                case FormType.QuantForm:
                    basefrm = frmQuant = service.GetService<FrmQuantMain>();
                    break;
                default:
                    break;
            }

            if (basefrm != null) {
                //是具有登录权限的界面并且未登录，不显示
                if (basefrm.GetType().IsDefined(typeof(AuthorizeFromAttribute), true) && !IsLoginFundAccount) {
                    return null;
                }
                basefrm.GroupId = groupId;
                basefrm.Show();
                if (clinetSize != Size.Empty && location.X > -32000) {
                    basefrm.Location = location;
                    basefrm.ClientSize = clinetSize;
                }
                basefrm.LoadTableHeadAsync();
                if (basefrm is ISearchableFrom) {
                    await (basefrm as ISearchableFrom).SearchAsync(symbol, false);
                }
                basefrm.BringToFront();
            }
            return basefrm;
        }

        private class SaveCondition
        {
            public DateTime DateTime { get; set; }
            public IEnumerable<Condition> Conditions { get; set; }
        }

        #region 组件设计器生成的代码
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmBarv4
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(412, 298);

            this.ControlBox = false;
            this.DoubleBuffered = true;
            Font = new System.Drawing.Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);

            this.Name = "FrmBarv4";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// GetRequiredService throws when FrmL2Sf is not registered in the container, instead of
        /// returning null.
        /// </summary>
        private void ShowFrmL2Sf(object sender, EventArgs e)
        {
            service.GetRequiredService<FrmL2Sf>().Show();
        }
    }
}
