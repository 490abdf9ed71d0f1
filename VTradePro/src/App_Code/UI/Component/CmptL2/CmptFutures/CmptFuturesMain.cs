/*
 * Builds a futures depth-of-market panel that is painted onto a host control: best bid and ask
 * buttons, a ten-level depth table, an optional price and volume entry box, and a collapsible area
 * with tabs for positions, open orders and untriggered stop conditions. Search loads quotes and
 * contract data for currentSymbol and subscribes to pushes that refill L2DataSource, while
 * FuturesCurrentInfo events keep the open order and position lists filtered to tradeSymbol. Key
 * presses go through Control_KeyDown to the shortcut handlers, which take a price from the best
 * quotes, the last trade price or the entry box and send the order through hsTradePBFutures,
 * optionally storing stop orders in SQLite first. A one-key close first cancels every open order;
 * a one-second timer or a cancel push then sends the closing order once no orders remain,
 * coordinated through isWaitClosePosition under closePositionLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Enum;
using GALMEZA.Service.VTrade;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.ViewModel;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.FrmCommon;
using VTradePro.Global;
using VTradePro.UI.Component;
using ConditionStatus = GALMEZA.Service.Trade.Abstract.ConditionStatus;
using TradeType = GALMEZA.Service.TradeType;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptFutures;

/// <summary>
/// The class is marked for the shortcut registry, and Control_KeyDown resolves each key press
/// through ShortCuts.TryGetAction against this instance, so the ShortCutObject-attributed handlers
/// below run with this panel's state.
/// </summary>
[ShortCutFactory]
public class CmptFuturesMain : AModule
{
    /// <summary>
    /// Host control shared by every drawn child; it is also used with PointToClient to hit-test the
    /// mouse while delete icons are painted.
    /// </summary>
    private Control control;

    private readonly IClock clock;

    private IServiceProvider serviceProvider;

    private DrwButton btnBid;

    private DrwButton btnAsk;

    /// <summary>
    /// Trade-side symbol produced by SymbolConvert in Search. Open orders, positions, cancels and
    /// new orders are matched on it, while quotes, contract data and stop conditions use
    /// currentSymbol.
    /// </summary>
    private string tradeSymbol;

    private CmptL2TextBox cmptL2TextBox;

    public bool isShowCmptL2v2Hs;

    /// <summary>
    /// Order client used for orders, cancels and closes; it is re-read from
    /// HsTradeFuturesClient.Instance each time futures permission is found or gained.
    /// </summary>
    private HsTradeFuturesClient hsTradePBFutures = HsTradeFuturesClient.Instance;

    private IMarketMsg market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;

    private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

    /// <summary>
    /// Last trade price, set from the first TOS record in Search and from each TOS push. Market
    /// shortcuts order at it after converting it through ToString to decimal, and the other
    /// shortcut logs print it.
    /// </summary>
    private float LastPrice;

    /// <summary>
    /// Set by the one-key close after it sends cancels, meaning a closing order is still owed. The
    /// timer thread and the push handler read it under closePositionLock, and ClosePosition clears
    /// it so the close is sent once.
    /// </summary>
    private bool isWaitClosePosition;

    private readonly object closePositionLock = new object();

    /// <summary>
    /// Cancels sent by the one-key close, one entry per entrust id with a flag that turns true when
    /// a push or data change reports the order as "已撤销". It is replaced with a new list rather than
    /// cleared.
    /// </summary>
    private List<UnOrder> UnOrderIdList;

    /// <summary>
    /// Shortcut that started the latest one-key close; ClosePosition uses its ParaPrice as the
    /// number of ticks to move past the best quote.
    /// </summary>
    private ShortCutObject shortCutClosePosition;

    /// <summary>
    /// Raw positions for tradeSymbol from the last position event. ClosePosition and
    /// SaveOpenStopInfo read only its first element.
    /// </summary>
    private List<Position> StockPositionPos;

    /// <summary>
    /// Initial margin per lot from RequestFutureInfoAsync, 0 when no contract data came back; only
    /// the AmountPercent stop price uses it.
    /// </summary>
    private decimal cashDepositUnit;

    /// <summary>
    /// Contract size from RequestFutureInfoAsync, 1 when no contract data came back; GetstopPrice
    /// divides by it and falls back when it is not positive.
    /// </summary>
    private decimal contractMulti;

    private FtTradeInfo ftTradeInfo;

    public bool isShowCmptL2v2;

    private bool isOrder;

    /// <summary>
    /// Last value passed to acdnPos.CustomShrink, starting true. While it is true Draw paints the
    /// focused tab's table and updateClientHeight enlarges the tab area.
    /// </summary>
    private bool L2IsShrink;

    public string currentSymbol { get; set; }

    /// <summary>
    /// Switches the depth component between its two layouts only when the value actually changes,
    /// then repaints.
    /// </summary>
    public bool IsShowCmptL2v2
    {
        get
        {
            return isShowCmptL2v2;
        }
        set
        {
            if (isShowCmptL2v2 != value)
            {
                isShowCmptL2v2 = value;
                if (isShowCmptL2v2)
                {
                    cmptL2v2Hs.ShowL2V2();
                }
                else
                {
                    cmptL2v2Hs.ShowL2V1();
                }
                Invalidate();
            }
        }
    }

    private bool IsOrder
    {
        get
        {
            return isOrder;
        }
        // Without futures permission, and only when turning on, the bar's futures login is shown.
        // The flag is set only if that login grants futures permission. Otherwise it stays as it
        // was. The text box always mirrors the final value.
        set
        {
            if (!VTradeFuturesLogin.FuturesPermission)
            {
                if (value)
                {
                    if (Application.OpenForms.OfType<FrmBarv4>().First().LoginFuturesAccount() && VTradeFuturesLogin.FuturesPermission)
                    {
                        FuturesCurrentInfo.Instance.RefreshFutureInfo();
                        hsTradePBFutures = HsTradeFuturesClient.Instance;
                        RefreshPosition();
                        Invalidate();
                        isOrder = value;
                    }
                }
            }
            else
            {
                isOrder = value;
                hsTradePBFutures = HsTradeFuturesClient.Instance;
            }
            cmptL2TextBox.IsOrder = isOrder;
        }
    }

    /// <summary>
    /// Open orders for tradeSymbol, replaced on every cancel-list event. It is null until the first
    /// event arrives, which the depth-cell callbacks and the close timer check before reading it.
    /// </summary>
    public List<Entrust> StockCancelList { get; set; }

    /// <summary>
    /// Display rows built from StockPositionPos by BindPostionData; the one-key close uses its
    /// count to decide whether there is anything to close.
    /// </summary>
    public List<Pos> StockPositionList { get; set; }

    public IFuturesMarketService futuresMarketService { get; set; }

    public CmptL2V2Hs cmptL2v2Hs;

    /// <summary>
    /// Depth area from the last Draw call; the mouse wheel is forwarded to the entry box only
    /// inside it, so wheel events before the first paint are ignored.
    /// </summary>
    private Rectangle cmptL2v2Rect;

    private Bitmap bmpDelIcon = new Bitmap(ProRes.icon_cnllst_del2, 15, 15);

    private Bitmap bmpDelIconHover = new Bitmap(ProRes.icon_cnllst_del_select, 15, 15);

    private Bitmap bmpDelIconForbid = new Bitmap(ProRes.icon_48_del_forbid_gray, 15, 15);

    /// <summary>
    /// Ten depth rows where the row index equals level minus one; quote binding writes into these
    /// rows in place rather than replacing them.
    /// </summary>
    private List<L2> L2DataSource;

    /// <summary>
    /// Handles returned by the subscribe calls; each is passed back into the next subscribe request
    /// for the same stream and to Unsubscribe.
    /// </summary>
    private ISubscribeCert l2SubscribeCert;

    private ISubscribeCert TosSubscribeCert;

    private DrwTabAccControl acdnPos;

    private DrwTable<Pos> tbPos;

    private DrwTable<Entrust> tbCancelList;

    private DrwTable<TakeProfitStopLoss> tbStopProfitLoss;

    private DrwButton btnTabPositon;

    private DrwButton btnTabCancelList;

    private DrwButton btnTabStopProfitLoss;

    /// <summary>
    /// Measures time since the last one-key close press and throttles repeated cancel requests
    /// while earlier cancels are still pending.
    /// </summary>
    private Stopwatch stopwatch = new Stopwatch();

    /// <summary>
    /// Shared empty list shown in the position table when no position exists, so the table never
    /// holds a null source.
    /// </summary>
    private List<Pos> defDataSourcePos;

    private bool isFristKeyClose;

    private List<TakeProfitStopLoss> conditionList;

    /// <summary>
    /// Thread-pool timer that calls ExcuteClosePosition every second; it runs off the UI thread,
    /// which is why the close state is guarded by a lock.
    /// </summary>
    private System.Threading.Timer ExcuteClosePositionTimer;

    private IConditionService conditionService;

    /// <summary>
    /// Builds the drawn children and then hooks input. cmptL2TextBox has to exist before anything
    /// sets IsOrder, because the setter writes to it. control.FindForm() must already return a form
    /// here. Key handlers go on the form and on both text boxes so shortcuts still fire while a box
    /// has focus.
    /// </summary>
    public CmptFuturesMain(Control L2control, IClock clock, IConditionService conditionService, IServiceProvider serviceProvider)
        : base(L2control)
    {
        control = L2control;
        this.clock = clock;
        this.conditionService = conditionService;
        this.serviceProvider = serviceProvider;
        btnBid = new DrwButton(control);
        InitBtnOnePrice(btnBid);
        btnAsk = new DrwButton(control);
        InitBtnOnePrice(btnAsk);
        InitL2();
        InitTradeInfo();
        cmptL2TextBox = new CmptL2TextBox(control);
        control.FindForm().KeyDown += Control_KeyDown;
        cmptL2TextBox.TxtOrderPrice.KeyDown += Control_KeyDown;
        cmptL2TextBox.TxtOrderVolume.KeyDown += Control_KeyDown;
        cmptL2TextBox.TxtOrderPrice.ShortcutsEnabled = true;
        cmptL2TextBox.TxtOrderPrice.ImeMode = ImeMode.Disable;
        cmptL2TextBox.TxtOrderVolume.ShortcutsEnabled = true;
        cmptL2TextBox.TxtOrderVolume.ImeMode = ImeMode.Disable;
        L2control.MouseWheel += cmptL2FuturesMain_MouseWheel;
    }

    /// <summary>
    /// Gives a price button the same colours and font in its normal, hover and focused states, and
    /// an empty focus painter, so the button looks static and only its text and back colour change.
    /// </summary>
    private void InitBtnOnePrice(DrwButton btn)
    {
        btn.IsFillet = false;
        btn.FocusedFont = (btn.Font = (btn.MouseEnteredFont = FontCommon.TextFontBold));
        btn.MouseEnteredBgColor = (btn.FocusedBgColor = btn.BackColor = ColorTranslator.FromHtml("#272B3D"));
        btn.MouseEnteredFrColor = (btn.FocusedFrColor = btn.ForeColor = ColorTranslator.FromHtml("#D1D8E1"));
        btn.CustomFocusedBg = delegate (DrwButton btn1, Graphics g, Rectangle rect, Color c)
        {
        };
    }

    /// <summary>
    /// Wheel events count only inside the depth rectangle saved by Draw; there they adjust the
    /// entry box through its own MouseWheel handler.
    /// </summary>
    private void cmptL2FuturesMain_MouseWheel(object sender, MouseEventArgs e)
    {
        if (cmptL2v2Rect.Contains(e.Location))
        {
            cmptL2TextBox.MouseWheel(sender, e);
        }
    }

    /// <summary>
    /// Creates the ten empty depth rows, levels 1 to 10, and binds them to the depth component.
    /// Columns 2 and 3 hold bid and ask prices; columns 0 and 5 are hidden. The component is placed
    /// 101 pixels down, 231 high, and 4 pixels narrower than the panel.
    /// </summary>
    private void InitL2()
    {
        L2DataSource = new List<L2>();
        L2DataSource.Add(new L2
        {
            Level = 1
        });
        L2DataSource.Add(new L2
        {
            Level = 2
        });
        L2DataSource.Add(new L2
        {
            Level = 3
        });
        L2DataSource.Add(new L2
        {
            Level = 4
        });
        L2DataSource.Add(new L2
        {
            Level = 5
        });
        L2DataSource.Add(new L2
        {
            Level = 6
        });
        L2DataSource.Add(new L2
        {
            Level = 7
        });
        L2DataSource.Add(new L2
        {
            Level = 8
        });
        L2DataSource.Add(new L2
        {
            Level = 9
        });
        L2DataSource.Add(new L2
        {
            Level = 10
        });
        cmptL2v2Hs = new CmptL2V2Hs(control);
        cmptL2v2Hs.bidAskGap = 2;
        cmptL2v2Hs.L2Source = L2DataSource;
        cmptL2v2Hs.TableL2.Columns[0].IsVisiable = false;
        cmptL2v2Hs.TableL2.Columns[5].IsVisiable = false;
        // Before a bid (column 2) or ask (column 3) price cell is drawn, the cell is inset by 4
        // pixels on each side and 1 pixel top and bottom and shaded when an open order sits at
        // that price. Unparsable prices and a not-yet-received order list are skipped. The
        // returned empty string adds no text.
        cmptL2v2Hs.TableL2.CustomDrawCell = delegate (int row, int col, L2 entrust, RectangleF rctDrw, bool isSelected, Graphics g)
        {
            if (StockCancelList != null)
            {
                if (entrust.BidPrice != null && col == 2 && decimal.TryParse(entrust.BidPrice, out var result))
                {
                    Rectangle rct = new Rectangle((int)rctDrw.Left + 4, (int)rctDrw.Top + 1, (int)rctDrw.Width - 8, (int)rctDrw.Height - 2);
                    L2Highlight(g, rct, result);
                }
                if (entrust.AskPrice != null && col == 3 && decimal.TryParse(entrust.AskPrice, out var result2))
                {
                    Rectangle rct2 = new Rectangle((int)rctDrw.Left + 4, (int)rctDrw.Top + 1, (int)rctDrw.Width - 8, (int)rctDrw.Height - 2);
                    L2Highlight(g, rct2, result2);
                }
            }
            return string.Empty;
        };
        // Clicking a bid or ask price opens the entry box through IsOrder, which may prompt the
        // futures login, fills the box with the clicked price (0 if it does not parse) and passes
        // the price to an open futures trade window. Nothing happens before a symbol has been
        // searched.
        cmptL2v2Hs.TableL2.CellMouseClick += delegate (object s, TableCellMouseClickEventArgs<L2> e)
        {
            if (e.Element != null && (e.ColumnIndex == 2 || e.ColumnIndex == 3))
            {
                decimal price = default(decimal);
                switch (e.ColumnIndex)
                {
                    case 2:
                        decimal.TryParse(e.Element.BidPrice, out price);
                        break;
                    case 3:
                        decimal.TryParse(e.Element.AskPrice, out price);
                        break;
                }
                if (!string.IsNullOrEmpty(currentSymbol))
                {
                    IsOrder = true;
                    cmptL2TextBox.Price = price;
                    Invalidate();
                    FlatPriceToTradeFrm(price);
                }
            }
        };
        // A price cell's text turns white when any open order that is not of type "竞价单" sits at
        // that exact price; otherwise Color.Empty leaves the default colour.
        cmptL2v2Hs.TableL2.CustomCellColor = delegate (int row, int col, L2 stock)
        {
            Color result = Color.Empty;
            switch (col)
            {
                case 2:
                    if (StockCancelList != null && stock.BidPrice != null && decimal.TryParse(stock.BidPrice, out var result2))
                    {
                        for (int num = 0; num < StockCancelList.Count; num++)
                        {
                            if (StockCancelList[num].EntrustPrice == result2 && StockCancelList[num].EntrustType != "竞价单")
                            {
                                result = Color.White;
                            }
                        }
                    }
                    break;
                case 3:
                    if (StockCancelList != null && stock.AskPrice != null && decimal.TryParse(stock.AskPrice, out var result3))
                    {
                        for (int i = 0; i < StockCancelList.Count; i++)
                        {
                            if (StockCancelList[i].EntrustPrice == result3 && StockCancelList[i].EntrustType != "竞价单")
                            {
                                result = Color.White;
                            }
                        }
                    }
                    break;
            }
            return result;
        };
        cmptL2v2Hs.ClientRectangle = new Rectangle(2, 101, base.ClientRectangle.Width - 4, 231);
    }

    /// <summary>
    /// Scans open forms in order and acts on the first visible, undisposed trade window. A futures
    /// trade window receives the selected symbol, without spaces, and price through AppEvent. A
    /// plain trade window is closed first, a futures trade window is resolved from the service
    /// provider and shown, and then the same event is raised.
    /// </summary>
    private void FlatPriceToTradeFrm(decimal price)
    {
        foreach (Form openForm in Application.OpenForms)
        {
            FrmTradeFutures frmTradeFutures = openForm as FrmTradeFutures;
            if (frmTradeFutures != null && frmTradeFutures.Visible && !frmTradeFutures.IsDisposed)
            {
                AppEvent.OnLv2FuturesSelected(cmptL2v2Hs.TableL2, new StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                break;
            }
            FrmTrade frmTrade = openForm as FrmTrade;
            if (frmTrade != null && frmTrade.Visible && !frmTrade.IsDisposed)
            {
                frmTrade.Close();
                serviceProvider.GetService<FrmTradeFutures>().Show();
                AppEvent.OnLv2FuturesSelected(cmptL2v2Hs.TableL2, new StockTradeEventArgs(currentSymbol.Replace(" ", ""), price));
                break;
            }
        }
    }

    /// <summary>
    /// Builds the collapsible tab area and its three tables, wires their clicks and colours,
    /// subscribes to the order, position and condition events, and starts the one-second close
    /// timer. The area starts at 50 pixels plus its 20-pixel title.
    /// </summary>
    private void InitTradeInfo()
    {
        UnOrderIdList = new List<UnOrder>();
        isFristKeyClose = true;
        LastPrice = 0f;
        acdnPos = new DrwTabAccControl(control);
        acdnPos.TitleHeight = 20;
        acdnPos.TabWidth = 0;
        L2IsShrink = true;
        acdnPos.IsShrink = true;
        acdnPos.IsSupportShrink = true;
        acdnPos.Height = acdnPos.TitleHeight + 50;
        acdnPos.IsShowBottomLine = true;
        // Called when the area's shrink state changes; the argument is stored in L2IsShrink. A
        // false argument collapses the area to its title. A true argument needs futures
        // permission: without it the bar's login is tried, and if that does not grant permission
        // the returned value is flipped back to true. With permission the client is refreshed and
        // the area height is updated.
        acdnPos.CustomShrink = (bool isShrink) =>
        {
            L2IsShrink = isShrink;
            bool result = !isShrink;
            if (result)
            {
                acdnPos.Height = acdnPos.TitleHeight;
            }
            else
            {
                if (!VTradeFuturesLogin.FuturesPermission)
                {
                    if (Application.OpenForms.OfType<FrmBarv4>().First().LoginFuturesAccount() && VTradeFuturesLogin.FuturesPermission)
                    {
                        RefreshPosition();
                        RefreshCancelList();
                        acdnPos.Invalidate();
                    }
                    else
                    {
                        result = !result;
                    }
                }
                else
                {
                    hsTradePBFutures = HsTradeFuturesClient.Instance;
                }
                updateClientHeight();
            }
            return result;
        };
        // Three tabs share one page area; each click refreshes that tab's data and moves header
        // column selection to the focused tab's table.
        btnTabPositon = new DrwButton(control)
        {
            Text = "持仓列表",
            Focused = true
        };
        InitBtnTab(btnTabPositon);
        acdnPos.AddTab(btnTabPositon);
        btnTabPositon.Click += delegate
        {
            RefreshPosition();
            RefreshTableIsHeaderSelectCol();
        };
        btnTabCancelList = new DrwButton(control)
        {
            Text = "当前挂单"
        };
        InitBtnTab(btnTabCancelList);
        acdnPos.AddTab(btnTabCancelList);
        btnTabCancelList.Click += delegate
        {
            RefreshCancelList();
            RefreshTableIsHeaderSelectCol();
        };
        btnTabStopProfitLoss = new DrwButton(control)
        {
            Text = "盈损"
        };
        InitBtnTab(btnTabStopProfitLoss);
        acdnPos.AddTab(btnTabStopProfitLoss);
        btnTabStopProfitLoss.Click += delegate
        {
            RefreshStopProfitLoss();
            RefreshTableIsHeaderSelectCol();
        };


        //挂单
        tbCancelList = new DrwTable<Entrust>(control);
        InitTable(tbCancelList);
        tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader("EntrustVolume", "数量", 100f, 0f));
        tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader("EntrustPrice", "挂单价格", 140f, 0f));
        tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader("BuyOrSell", "方向", 80f, 0f));
        // The operation column is inserted at index 3, after the three data columns, so the click
        // and drawing code below address the delete icon as column 3 and the time column as 4.
        tbCancelList.Columns.Insert(3, new DrwTable<Entrust>.ColumnHeader("", "操作", 80f, 0f)
        {
            IsDrawCustom = true
        });
        tbCancelList.Columns.Add(new DrwTable<Entrust>.ColumnHeader("DeliverTime", "时间", 100f, 0f)
        {
            IsDrawCustom = true
        });
        tbCancelList.DataSource = new List<Entrust>();
        // Draws the delete icon in the operation column: grey when the order type contains "竞价"
        // and IsOverMakeMatch is true, the hover image while the mouse is over the icon, and the
        // normal image otherwise. The icon is RowHeight wide, offset 6 pixels right and 4 down.
        tbCancelList.CustomDrawCell = delegate (int row, int col, Entrust entrust, RectangleF rctDrw, bool isSelected, Graphics g)
        {
            if (col == 3)
            {
                int num = tbCancelList.RowHeight;
                int x = (int)rctDrw.Left + 6;
                int y = (int)rctDrw.Top + 4;
                Rectangle rectangle = new Rectangle(x, y, num, (int)rctDrw.Height);
                Rectangle srcRect = new Rectangle(0, 0, num, (int)rctDrw.Height);
                if (entrust.EntrustType.Contains("竞价") && IsOverMakeMatch(entrust.EntrustTime))
                {
                    g.DrawImage(bmpDelIconForbid, rectangle, srcRect, GraphicsUnit.Pixel);
                }
                else if (rectangle.Contains(control.PointToClient(Control.MousePosition)))
                {
                    g.DrawImage(bmpDelIconHover, rectangle, srcRect, GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bmpDelIcon, rectangle, srcRect, GraphicsUnit.Pixel);
                }
            }
            return string.Empty;
        };
        tbCancelList.CustomCellColor = delegate (int row, int col, Entrust stock)
        {
            Color result = Color.Empty;
            switch (col)
            {
                case 3:
                    result = Color.Red;
                    break;
                case 4:
                    result = Color.Red;
                    break;
            }
            return result;
        };
        // A click cancels an order only while the open-order tab is focused, inside a square of
        // cell height at the cell's top-left, and when the order has an id. Orders whose type
        // contains "竞价" cannot be cancelled once IsOverMakeMatch is true. After sending, positions
        // and orders are requested again.
        tbCancelList.CellMouseClick += delegate (object s, TableCellMouseClickEventArgs<Entrust> e)
        {
            if (btnTabCancelList.Focused && e.ColumnIndex == 3)
            {
                if (e.Element.EntrustType.Contains("竞价") && IsOverMakeMatch(e.Element.EntrustTime))
                {
                    return;
                }
                RectangleF cellRectangle = e.CellRectangle;
                int x = (int)cellRectangle.Left;
                int y = (int)cellRectangle.Top;
                int num = (int)cellRectangle.Height;
                Rectangle rectangle = new Rectangle(x, y, num, num);
                if (rectangle.Contains(e.Location) && e.Element.EntrustId !=null)
                {
                    hsTradePBFutures.GetMsg(UnOrderResoult, MarketType.Futures, MsgType.UnOrder,
                        false, e.Element.EntrustId, e.Element.EntrustPrice, e.Element.EntrustVolume, tradeSymbol);
                    RefreshPosition();
                    RefreshCancelList();
                }
            }
        };
        //持仓
        tbPos = new DrwTable<Pos>(control);
        InitTable(tbPos);
        tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Volume", "数量", 100f, 0f));
        tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("CostPrice", "成本价", 140f, 0f));
        tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Side", "方向", 80f, 0f));
        tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("AssetBalance", "盈亏金额", 100f, 0f)
        {
            IsDrawCustom = true
        });
        tbPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("SpreadPrice", "价差", 80f, 0f)
        {
            IsDrawCustom = true
        });
        defDataSourcePos = new List<Pos>();

        // Profit and spread columns (3 and 4) are red when AssetBalance parses to zero or more and
        // green when it is negative or does not parse; an empty value keeps the default colour.
        tbPos.CustomCellColor = delegate (int row, int col, Pos pos)
        {
            Color empty = Color.Empty;
            switch (col)
            {
                case 3:
                case 4:
                    try
                    {
                        if (!string.IsNullOrEmpty(pos.AssetBalance))
                        {
                            if (float.TryParse(pos.AssetBalance, out var result) && result >= 0f)
                            {
                                return Color.Red;
                            }
                            return Color.FromArgb(0, 200, 0);
                        }
                        return empty;
                    }
                    catch
                    {
                        return empty;
                    }
                default:
                    return empty;
            }
        };
        tbPos.DataSource = defDataSourcePos;
        //盈损
        tbStopProfitLoss = new DrwTable<TakeProfitStopLoss>(control);
        InitTable(tbStopProfitLoss);
        tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("ConditionType", "类型", 120f, 0f));
        tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("Lots", "数量", 100f, 0f));
        tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("TriggerPrice", "触发价", 140f, 0f));
        tbStopProfitLoss.Columns.Add(new DrwTable<TakeProfitStopLoss>.ColumnHeader("BuyOrSell", "方向", 80f, 0f));
        tbStopProfitLoss.Columns.Insert(4, new DrwTable<TakeProfitStopLoss>.ColumnHeader("", "操作", 80f, 0f)
        {
            IsDrawCustom = true
        });
        tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();
        // Same icon drawing as the open-order table, in column 4, without the disabled state. The
        // icon size is read from tbCancelList.RowHeight, which InitTable sets to 20 for every
        // table, so the sizes match.
        tbStopProfitLoss.CustomDrawCell = delegate (int row, int col, TakeProfitStopLoss entrust, RectangleF rctDrw, bool isSelected, Graphics g)
        {
            if (col == 4)
            {
                int num = tbCancelList.RowHeight;
                int x = (int)rctDrw.Left + 6;
                int y = (int)rctDrw.Top + 4;
                Rectangle rectangle = new Rectangle(x, y, num, (int)rctDrw.Height);
                Rectangle srcRect = new Rectangle(0, 0, num, (int)rctDrw.Height);
                if (rectangle.Contains(control.PointToClient(Control.MousePosition)))
                {
                    g.DrawImage(bmpDelIconHover, rectangle, srcRect, GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bmpDelIcon, rectangle, srcRect, GraphicsUnit.Pixel);
                }
            }
            return string.Empty;
        };
        tbStopProfitLoss.CustomCellColor = delegate (int row, int col, TakeProfitStopLoss stock)
        {
            Color result = Color.Empty;
            switch (col)
            {
                case 3:
                    result = Color.Red;
                    break;
                case 4:
                    result = Color.Red;
                    break;
            }
            return result;
        };
        // A click in the operation column of the stop tab cancels that condition through
        // conditionService and redraws the list; the hit area is the cell-height square at the
        // cell's top-left.
        tbStopProfitLoss.CellMouseClick += delegate (object s, TableCellMouseClickEventArgs<TakeProfitStopLoss> e)
        {
            if (btnTabStopProfitLoss.Focused && e.ColumnIndex == 4)
            {
                RectangleF cellRectangle = e.CellRectangle;
                int x = (int)cellRectangle.Left;
                int y = (int)cellRectangle.Top;
                int num = (int)cellRectangle.Height;
                Rectangle rectangle = new Rectangle(x, y, num, num);
                if (rectangle.Contains(e.Location) && e.Element.ID != null)
                {
                    conditionService.CancleOne(e.Element.ID);
                    RefreshStopProfitLoss();
                }
            }
        };
        // Any condition change rebuilds the stop tab, and the initial call fills it before the
        // first paint.
        conditionService.ConditionChange += delegate
        {
            RefreshStopProfitLoss();
        };
        RefreshStopProfitLoss();
        FuturesCurrentInfo.Instance.SubFuturesOrderChange += GetFuturesEntrustInfo;
        // When the pushed entrust list contains orders in state "已撤销", the matching entries in
        // UnOrderIdList are marked as cancelled. This handler does not start the close itself; the
        // timer or GetFuturesEntrustInfo does that.
        FuturesCurrentInfo.Instance.FRealEntrustDataChange += delegate (object s, EventArgs e)
        {
            foreach (Entrust item in (s as List<Entrust>).Where((Entrust a) => a.EntrustState.Equals("已撤销")).ToList())
            {
                for (int num = 0; num < UnOrderIdList.Count; num++)
                {
                    if (UnOrderIdList[num].EntrustId.Equals(item.EntrustId))
                    {
                        UnOrderIdList[num].UnOrderResoult = true;
                    }
                }
            }
        };
        RegisterTradeEvent();
        // First tick after one second, then every second, on a thread-pool thread.
        ExcuteClosePositionTimer = new System.Threading.Timer(ExcuteClosePosition, this, 1000, 1000);
    }

    /// <summary>
    /// Turns header column selection off on all three tables and back on for the table whose tab is
    /// focused, so only the visible table reacts to header selection.
    /// </summary>
    private void RefreshTableIsHeaderSelectCol()
    {
        tbPos.Columns.IsHeaderSelectCol = false;
        tbCancelList.Columns.IsHeaderSelectCol = false;
        tbStopProfitLoss.Columns.IsHeaderSelectCol = false;
        if (btnTabPositon.Focused)
        {
            tbPos.Columns.IsHeaderSelectCol = true;
            return;
        }
        if (btnTabCancelList.Focused)
        {
            tbCancelList.Columns.IsHeaderSelectCol = true;
            return;
        }
        if (btnTabStopProfitLoss.Focused)
        {
            tbStopProfitLoss.Columns.IsHeaderSelectCol = true;
            return;
        }
    }

    /// <summary>
    /// Hooks the order and position pushes. Each handler keeps only entries whose Symbol equals
    /// tradeSymbol, so data arriving before Search sets tradeSymbol matches nothing.
    /// </summary>
    private void RegisterTradeEvent()
    {
        // Replaces the open-order list, updates the tab caption with the count, and colours the
        // best bid or ask button blue while an order of type "竞价单" exists on the "买" or "卖" side.
        // A failure is logged, and the panel is repainted either way.
        FuturesCurrentInfo.Instance.FCancelListDataChange += delegate (object s, EventArgs e)
        {
            try
            {
                List<Entrust> cancelData = s as List<Entrust>;
                StockCancelList = cancelData.Where((Entrust p) => p.Symbol.Equals(tradeSymbol)).ToList();
                tbCancelList.DataSource = StockCancelList;
                btnTabCancelList.Text = ((StockCancelList.Count > 0) ? $"挂单({StockCancelList.Count})" : "挂单");
                HighlightBidding(btnBid, "买", "#4C2838", "#F14343");
                HighlightBidding(btnAsk, "卖", "#264345", "#3FB776");
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("绑定挂单数据异常：" + ex.Message);
            }
            Invalidate();
        };
        // Both the position-list push and the position-price push rebuild the position table the
        // same way.
        FuturesCurrentInfo.Instance.FPostionDataChange += delegate (object s, EventArgs e)
        {
            List<Position> position = s as List<Position>;
            StockPositionPos = position.Where((Position p) => p.Symbol.Equals(tradeSymbol)).ToList();
            BindPostionData(StockPositionPos);
        };
        FuturesCurrentInfo.Instance.FPostionPriceDataChange += delegate (object s, EventArgs e)
        {
            List<Position> position = s as List<Position>;
            StockPositionPos = position.Where((Position p) => p.Symbol.Equals(tradeSymbol)).ToList();
            BindPostionData(StockPositionPos);
        };

    }

    /// <summary>
    /// Shared table look: grids, draggable headers, left-middle text, 20-pixel rows, and source
    /// changes that keep the current scroll and selection state.
    /// </summary>
    private void InitTable<T>(DrwTable<T> tb)
    {
        tb.IsResetOnDataSourceChange = false;
        tb.IsDrawHGrid = true;
        tb.IsDrawVGrid = true;
        tb.Columns.IsDragHeaderOrder = true;
        tb.Columns.IsHeaderSelectCol = true;
        tb.StringFormat = StringFormats.MiddleLeft;
        tb.HeaderBackColor = ColorTranslator.FromHtml("#272B3D");
        tb.HeaderFont = FontCommon.TabbarFont2;
        tb.Font = FontCommon.TextFont;
        tb.ForeColor = FontColorCommon.CrTableContent;
        tb.HeaderColor = ColorTranslator.FromHtml("#9FA5BB");
        tb.ItemBackColor = ColorTranslator.FromHtml("#272B3D");
        tb.RowHeight = 20;
        tb.GridColor = ColorCommon.CrTableGrid;
    }

    //转条件单副本
    private void ConvertTakeProfitStopLoss(IEnumerable<Condition> condition)
    {
        conditionList = condition.Select((Condition item) => new TakeProfitStopLoss
        {
            BuyOrSell = EnumDescription.GetDescription(item.Direction),
            ConditionType = EnumDescription.GetDescription(item.ConditionType),
            Status = EnumDescription.GetDescription(item.Status),
            ID = item.ID,
            TriggerPrice = (decimal)item.TriggerPrice,
            Lots = item.Count,
            Symbol = item.Symbol
        }).ToList();
        if (conditionList != null)
        {
            conditionList = (from m in conditionList
                             orderby m.Status, m.OrderTime descending
                             select m).ToList();
        }


    }
    /// <summary>
    /// 一键平仓等待撤单完成后平仓
    /// </summary>
    /// <param name="state"></param>
    private void ExcuteClosePosition(object state)
    {
        lock (closePositionLock)
        {
            if (isWaitClosePosition)
            {
                if (StockCancelList == null)
                {
                    return;
                }
                if (StockCancelList.Count > 0)
                {
                    return;
                }
                isWaitClosePosition = false;
                ClosePosition();
            }
        }
    }


    /// <summary>
    /// Order push handler. When a push reports one of our pending cancels as "已撤销", that entry is
    /// marked done; once no entry is pending and a position exists, the close is sent if one is
    /// still owed. The lock and the ClosePosition flag reset keep this path and the timer from both
    /// sending it.
    /// </summary>
    private void GetFuturesEntrustInfo(object sender, object obj2)
    {
        try
        {
            EntrustPush push = sender as EntrustPush;
            string entrustid = push.EntrustId;
            if (push.Status.Equals("已撤销"))
            {
                List<UnOrder> list = UnOrderIdList.Where((UnOrder a) => a.EntrustId.Equals(entrustid)).ToList();
                if (list.Count > 0)
                {
                    list[0].UnOrderResoult = true;
                    if (UnOrderIdList.Where((UnOrder a) => !a.UnOrderResoult).ToList().Count < 1)
                    {
                        if (StockPositionList == null || StockPositionList.Count == 0)
                        {
                            return;
                        }
                        lock (closePositionLock)
                        {
                            if (!isWaitClosePosition)
                            {
                                return;
                            }
                            ClosePosition();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Singleton.Info("期货L2解析成交推送异常" + ex.Message);
        }
    }

    /// <summary>
    /// Tab buttons keep the table-header background in every state and only change text colour on
    /// hover and focus; CustomTabFocusedBg paints the focused background flat.
    /// </summary>
    private void InitBtnTab(DrwButton tab)
    {
        tab.TextFormat = StringFormats.BottomCenter;
        tab.ForeColor = FontColorCommon.TabbarColor;
        tab.MouseEnteredFrColor = FontColorCommon.SelectedTabbarColor;
        tab.FocusedBgColor = (tab.MouseEnteredBgColor = (tab.BackColor = ColorCommon.CrTableHeaderBack));
        Font font = (tab.Font = (tab.MouseEnteredFont = FontCommon.TabbarFont2));
        tab.FocusedFont = FontCommon.TabbarFont2;
        tab.FocusedFrColor = FontColorCommon.SelectedTabbarColor;
        tab.CustomFocusedBg = CustomTabFocusedBg;
    }

    private void CustomTabFocusedBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
    {
        using (SolidBrush brush = new SolidBrush(ColorCommon.CrTableHeaderBack))
        {
            g.FillRectangle(brush, rect);
        }
    }

    /// <summary>
    /// async void, so callers cannot await it and exceptions that escape it are not observed. The
    /// symbol is upper-cased, the last price and depth snapshot are loaded, TOS and Level2 pushes
    /// are subscribed, then tick size, margin and contract size are read. A failure in the quote
    /// part is logged and the contract and trade parts still run.
    /// </summary>
    public async void Search()
    {
        if (!string.IsNullOrEmpty(currentSymbol) && futuresMarketService != null)
        {
            currentSymbol = currentSymbol.ToUpper();
            try
            {
                IEnumerable<GALMEZA.FutureMarket.Protubuf.Tos> tos = await futuresMarketService.RequestTosAsync(currentSymbol);
                if (tos != null && tos.Count() > 0)
                {
                    LastPrice = tos.ToList()[0].Price;
                }
                IEnumerable<Level2> responseLevel = await futuresMarketService.RequestLevel2Async(currentSymbol);
                L2DataReqBind(responseLevel);
                // The earlier TOS handle is passed in with the new request and the returned one
                // replaces it, so repeated searches hand over the previous subscription.
                TosSubscribeCert = await futuresMarketService.SubscribeTosAsync(new GALMEZA.Service.Market.FuturesMarket.TosSubscribe(delegate (string tosSymbol, GALMEZA.FutureMarket.Protubuf.Tos tosFutures)
                {
                    if (tosFutures != null)
                    {
                        LastPrice = tosFutures.Price;
                    }
                }, TosSubscribeCert, currentSymbol));
                GALMEZA.Service.Market.FuturesMarket.Level2Subscribe level2Subscribe = new GALMEZA.Service.Market.FuturesMarket.Level2Subscribe(delegate (string symbol, PushLevel2 response)
                {
                    L2DataSubUpdate(response);
                }, l2SubscribeCert, currentSymbol);
                l2SubscribeCert = await futuresMarketService.SubscribeLevel2Async(level2Subscribe);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("期货L2查询行情异常:" + ex);
            }

            // Set after the quote requests, so an order or position push arriving before this
            // point is matched against the previous symbol.
            tradeSymbol = SymbolConvert.ConvertToTradeSymbol(currentSymbol);
            try
            {
                // Without contract data the tick defaults to 1, the margin to 0 and the contract
                // size to 1. The tick size drives price rounding, the over-price offset and the
                // close price.
                cmptL2TextBox.lotSize = 1;
                FutureInfo futureInfo = await futuresMarketService.RequestFutureInfoAsync(currentSymbol);
                if (futureInfo != null)
                {
                    cmptL2TextBox.spreadLevel = (decimal)(double)futureInfo.CommodityTickSize;
                }
                else
                {
                    cmptL2TextBox.spreadLevel = 1m;
                }
                if (futureInfo != null)
                {
                    cashDepositUnit = (decimal)(double)futureInfo.InitialMargin;
                }
                else
                {
                    cashDepositUnit = 0m;
                }
                if (futureInfo != null)
                {
                    contractMulti = (decimal)(double)futureInfo.ContractSize;
                }
                else
                {
                    contractMulti = 1m;
                }
                cmptL2TextBox.currentSymbol = currentSymbol;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("期货L2获取基础数据异常:" + ex);
            }
            RefreshPosition();
            RefreshCancelList();
            RefreshStopProfitLoss();
        }
    }

    /// <summary>
    /// async void; it awaits the Level2 then the TOS unsubscribe for whatever handles exist. The
    /// handles stay set afterwards.
    /// </summary>
    public async void Unsubscribe()
    {
        if (l2SubscribeCert != null)
        {
            await futuresMarketService.UnsubscribeAsync(l2SubscribeCert);
        }
        if (TosSubscribeCert != null)
        {
            await futuresMarketService.UnsubscribeAsync(TosSubscribeCert);
        }
    }

    public void Close()
    {
        Unsubscribe();
    }

    /// <summary>
    /// A snapshot of fewer than 20 levels means at least one side is short, so bids and asks are
    /// bound separately and the rows after each side's count are zeroed. For example, 7 bids and 5
    /// asks zero bid rows 8 to 10 and ask rows 6 to 10. Twenty or more levels are bound directly.
    /// </summary>
    private void L2DataReqBind(IEnumerable<Level2> responseLevel2)
    {
        if (responseLevel2.Count() < 20)
        {
            List<Level2> list = (from a in responseLevel2
                                 where a.Side == SideType.Buy
                                 select a).ToList();
            List<Level2> list2 = (from a in responseLevel2
                                  where a.Side == SideType.Sell
                                  select a).ToList();
            L2DataSourceBind(list);
            int num = ((list == null) ? 0 : list.Count);
            for (int num2 = num; num2 < 10; num2++)
            {
                L2DataSource[num2].BidPrice = "0";
                L2DataSource[num2].BidSize = "0";
            }
            L2DataSourceBind(list2);
            num = ((list2 == null) ? 0 : list2.Count);
            for (int num2 = num; num2 < 10; num2++)
            {
                L2DataSource[num2].AskPrice = "0";
                L2DataSource[num2].AskSize = "0";
            }
        }
        else
        {
            L2DataSourceBind(responseLevel2);
        }
    }

    private void L2DataSubUpdate(PushLevel2 response)
    {
        L2DataSourceBind(response.Items);
    }

    /// <summary>
    /// Each level's Rank picks its row at Rank minus 1, so ranks are expected from 1 to 10. Rank 1
    /// also sets the bid or ask button text, which shortcut orders later parse as the best price.
    /// Prices and sizes are stored as strings.
    /// </summary>
    private void L2DataSourceBind(IEnumerable<Level2> datas)
    {
        foreach (Level2 item2 in datas)
        {
            L2 item = L2DataSource[(int)item2.Rank - 1];
            if (item2.Side == SideType.Buy)
            {
                if (item2.Rank == 1)
                {
                    btnBid.Text = item2.Price.ToString();
                }
                item.BidPrice = item2.Price.ToString();
                item.BidSize = item2.Number.ToString();
            }
            else if (item2.Side == SideType.Sell)
            {
                if (item2.Rank == 1)
                {
                    btnAsk.Text = item2.Price.ToString();
                }
                item.AskSize = item2.Number.ToString();
                item.AskPrice = item2.Price.ToString();
            }
        }
        // Rows after the batch's highest rank are zeroed for a side only when that side has an
        // entry at that rank. For example, a batch whose highest rank is 6 with a buy at rank 6
        // zeroes bid rows 7 to 10, leaving earlier values in place for rows the push did not
        // cover.
        Level2 firstOrDefault = datas.FirstOrDefault((Level2 item) => item.Rank == datas.Max((Level2 a) => a.Rank) && item.Side == SideType.Buy);
        Level2 firstOrDefault2 = datas.FirstOrDefault((Level2 item) => item.Rank == datas.Max((Level2 a) => a.Rank) && item.Side == SideType.Sell);
        if (firstOrDefault != null && firstOrDefault.Rank < 10)
        {
            for (int i = (int)firstOrDefault.Rank; i < 10; i++)
            {
                L2DataSource[i].BidPrice = "0";
                L2DataSource[i].BidSize = "0";
            }
        }
        if (firstOrDefault2 != null && firstOrDefault2.Rank < 10)
        {
            for (int i = (int)firstOrDefault2.Rank; i < 10; i++)
            {
                L2DataSource[i].AskPrice = "0";
                L2DataSource[i].AskSize = "0";
            }
        }
        cmptL2v2Hs.ResetAll();
    }

    /// <summary>
    /// Only while L2IsShrink is true, the tab area grows to its title plus 76 pixels, 96 with the
    /// 20-pixel title.
    /// </summary>
    private void updateClientHeight()
    {
        if (L2IsShrink)
        {
            acdnPos.Height = acdnPos.TitleHeight + 50 + 26;
            Invalidate();
        }
    }

    /// <summary>
    /// Colours the button blue while an order of type "竞价单" exists on the given side and restores
    /// the panel colour otherwise. StockCancelList must not be null here.
    /// </summary>
    private void HighlightBidding(DrwButton button, string dirction, string htmlcolor, string fontColor)
    {
        if (StockCancelList.FirstOrDefault((Entrust m) => m.EntrustType == "竞价单" && m.BuyOrSell == dirction) != null)
        {
            button.BackColor = ColorTranslator.FromHtml("#3379F3");
        }
        else
        {
            button.BackColor = ColorTranslator.FromHtml("#272B3D");
        }
    }

    /// <summary>
    /// Buy orders take precedence: a price with both a buy and a sell order gets the buy brush.
    /// </summary>
    private void L2Highlight(Graphics g, RectangleF rctDrw, decimal price)
    {
        if (StockCancelList.Exists((Entrust m) => m.EntrustPrice == price && m.BuyOrSell == "买"))
        {
            g.FillRectangle(cmptL2v2Hs.buyBrush, rctDrw);
        }
        else if (StockCancelList.Exists((Entrust m) => m.EntrustPrice == price && m.BuyOrSell == "卖"))
        {
            g.FillRectangle(cmptL2v2Hs.sellBrush, rctDrw);
        }
    }

    /// <summary>
    /// Orders entered before noon are checked with the clock's early test and the rest with its
    /// evening test. EntrustTime must parse as a DateTime, or Parse throws.
    /// </summary>
    private bool IsOverMakeMatch(string EntrustTime)
    {
        if (DateTime.Parse(EntrustTime).TimeOfDay < new TimeSpan(12, 0, 0))
        {
            return clock.IsEarlyMakeMatch();
        }
        return clock.IsEveningMakeMatch();
    }

    /// <summary>
    /// Both refresh methods only request data; the results arrive later through the
    /// FuturesCurrentInfo events hooked in RegisterTradeEvent. Nothing is requested without futures
    /// permission or with an empty login password.
    /// </summary>
    public void RefreshPosition()
    {
        if (!VTradeFuturesLogin.FuturesPermission)
        {
            return;
        }
        if (!string.IsNullOrEmpty(vTradeLogin.Password))
        {
            FuturesCurrentInfo.Instance.RefreshFuturesPosition();
        }
    }

    public void RefreshCancelList()
    {
        if (!VTradeFuturesLogin.FuturesPermission)
        {
            return;
        }
        if (!string.IsNullOrEmpty(vTradeLogin.Password))
        {
            FuturesCurrentInfo.Instance.RefreshFuturesCancelList();
        }
    }

    /// <summary>
    /// AssetBalance is stored as text, which the position table's colour callback parses back. An
    /// empty list shows defDataSourcePos and a plain caption; otherwise the caption shows the
    /// count.
    /// </summary>
    private void BindPostionData(List<Position> StockPositionPos)
    {
        try
        {
            StockPositionList = StockPositionPos.Select((Position p) => new Pos
            {
                Symbol = p.Symbol,
                CostPrice = p.CostPrice,
                NewestPrice = p.NewestPrice,
                Volume = p.Volume,
                Side = p.SideDesc,
                AssetBalance = p.AssetBalance.ToString(),
                AssetBalanceRatio = p.AssetBalanceRatio
            }).ToList();
            if (StockPositionList.Count > 0)
            {
                btnTabPositon.Text = $"持仓({StockPositionList.Count})";
                tbPos.DataSource = StockPositionList;
            }
            else
            {
                btnTabPositon.Text = "持仓";
                tbPos.DataSource = defDataSourcePos;
            }
        }
        catch (Exception ex)
        {
            Logger.Singleton.Info("L2绑定持仓数据异常" + ex.Message);
        }
    }

    /// <summary>
    /// Takes conditions of market type STOCK, keeps those for currentSymbol whose status text
    /// equals the UnTrigger description, and shows them with their count. The filter is lazy and is
    /// evaluated again on each Count and each table read.
    /// </summary>
    private void RefreshStopProfitLoss()
    {
        ConvertTakeProfitStopLoss(conditionService.AllCondition.Where((Condition m) => m.MarketType == ConditionMarketType.STOCK));
        IEnumerable<TakeProfitStopLoss> enumerable = conditionList.Where((TakeProfitStopLoss a) => a.Symbol.Equals(currentSymbol) && a.Status.Equals(EnumDescription.GetDescription(ConditionStatus.UnTrigger)));
        if (enumerable.Count() > 0)
        {
            btnTabStopProfitLoss.Text = $"盈损({enumerable.Count()})";
            tbStopProfitLoss.DataSource = enumerable;
        }
        else
        {
            btnTabStopProfitLoss.Text = "盈损";
            tbStopProfitLoss.DataSource = new List<TakeProfitStopLoss>();
        }
    }

    private void UnOrderResoult(object obj, object obj2)
    {
    }

    /// <summary>
    /// On a failed cancel report the pending cancel list is emptied, so the next one-key close
    /// press finds nothing pending and sends the cancels again.
    /// </summary>
    private void ClosePositionUnOrderResoult(object obj, object obj2)
    {
        JObject jObject = JObject.Parse(obj.ToString());
        if (!(bool)obj2)
        {
            Logger.Singleton.Info($"收到平仓撤单回报错误");
            UnOrderIdList = new List<UnOrder>();
        }
    }

    /// <summary>
    /// Lays out top to bottom starting 58 pixels below rect.Top. For a 402-pixel width the half
    /// width is (402 - 2) / 2 - 2 = 198, so the bid button sits at x 3 and the ask button at x 201,
    /// both 197 wide and 20 high. The depth table follows 20 pixels lower, 396 wide and 222 high,
    /// and then the tab area.
    /// </summary>
    public override void Draw(Graphics g, Rectangle rect)
    {
        int num = rect.Top;
        int num2 = 2;
        int num3 = 1 + num2;
        num += 58;
        int num4 = (rect.Width - 2) / 2 - num2;
        btnBid.Draw(g, new Rectangle(num3, num, num4 - 1, 20));
        btnAsk.Draw(g, new Rectangle(num3 + num4, num, num4 - 1, 20));
        num += 20;
        Rectangle rectangle = new Rectangle(num3, num, num4 * 2, 222);
        cmptL2v2Hs.Draw(g, rectangle);
        if (IsOrder)
        {
            // The entry box is a 66 by 60 pixel overlay in the bottom-left corner of the depth
            // component, on a semi-transparent fill, drawn only while IsOrder is true.
            Rectangle rectangle2 = new Rectangle(cmptL2v2Hs.ClientRectangle.Left + 1, cmptL2v2Hs.ClientRectangle.Bottom - 61, 66, 60);
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(200, 75, 85, 104)))
            {
                g.FillRectangle(brush, rectangle2);
            }
            cmptL2TextBox.Draw(g, rectangle2);
        }
        cmptL2v2Rect = rectangle;
        num += rectangle.Height;
        num += 2;
        rectangle.Y = num;
        acdnPos.Draw(g, rectangle);
        rectangle.Height = acdnPos.Height;
        DrawShrink(g, rectangle);
        num += 27;
        rectangle.Y = num;
        // Each TableDraw call paints only if its tab is focused, so at most one table appears in
        // the page area.
        if (L2IsShrink)
        {
            Rectangle rect2 = new Rectangle(acdnPos.PageArea.Left, acdnPos.PageArea.Top + 1, acdnPos.PageArea.Width, acdnPos.PageArea.Height);
            TableDraw(btnTabPositon, tbPos, g, rect2);
            TableDraw(btnTabCancelList, tbCancelList, g, rect2);
            TableDraw(btnTabStopProfitLoss, tbStopProfitLoss, g, rect2);
        }
    }

    /// <summary>
    /// Paints a 100 by 20 strip over the right end of the tab title and a 12 by 9 triangle 21
    /// pixels from the right edge: pointing up while L2IsShrink is true and down otherwise.
    /// Smoothing is reset afterwards because the Graphics is shared with later drawing.
    /// </summary>
    private void DrawShrink(Graphics g, Rectangle rctTmp)
    {
        Rectangle rectangle = new Rectangle(rctTmp.Right - 60, rctTmp.Top, 100, 20);
        using (SolidBrush brush = new SolidBrush(ColorCommon.CrTableHeaderBack))
        {
            g.FillRectangle(brush, rectangle);
        }
        rectangle = new Rectangle(rctTmp.Right - 21, rctTmp.Top + 5, 12, 9);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(216, 216, 216)))
        {
            if (L2IsShrink)
            {
                g.FillPolygon(brush2, new Point[3]
                {
                    new Point(rectangle.Left + rectangle.Width / 2, rectangle.Top),
                    new Point(rectangle.Left, rectangle.Bottom),
                    new Point(rectangle.Right, rectangle.Bottom)
                }, FillMode.Winding);
            }
            else
            {
                g.FillPolygon(brush2, new Point[3]
                {
                    rectangle.Location,
                    new Point(rectangle.Right, rectangle.Top),
                    new Point(rectangle.Left + rectangle.Width / 2, rectangle.Bottom)
                }, FillMode.Winding);
            }
        }
        g.SmoothingMode = SmoothingMode.Default;
    }

    /// <summary>
    /// The page height is multiplied by the row count: with a 20-pixel page and 3 rows the table
    /// gets 60 pixels. Nothing is drawn unless the tab is focused.
    /// </summary>
    private void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
    {
        if (btn.Focused && tab.DataSource != null)
        {
            rect.Height = tab.DataSource.Count() * rect.Height;
            tab.Draw(g, rect);
        }
    }

    /// <summary>
    /// A key combination bound for this instance runs its action and is marked handled, so the
    /// focused text box or form does not also process it.
    /// </summary>
    private void Control_KeyDown(object sender, KeyEventArgs e)
    {
        if (ShortCuts.TryGetAction(this, e.KeyData, out var action))
        {
            action?.Invoke(this);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Over-price sell shortcut: "2" is the sell code, and the price is the best bid minus the
    /// configured number of ticks.
    /// </summary>
    private void Cmd_Chao_Sell(ShortCutObject st)
    {
        ExcuteShortcutTrade(ShortcutType.Over, "2", st);
    }

    /// <summary>
    /// Requires futures permission and no stop-order flag on the client. A Limited shortcut with
    /// the entry box open sends the box's price and volume as typed. Otherwise volume comes from
    /// the symbol's saved trade settings, or from the shortcut's ParaVol when none exist; a
    /// non-positive volume sends nothing. A Limited shortcut while the box is hidden matches no
    /// case below and sends nothing.
    /// </summary>
    private void ExcuteShortcutTrade(ShortcutType shortcutType, string bs, ShortCutObject st = null)
    {
        string text = string.Empty;
        try
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                if (hsTradePBFutures.isStopOrder)
                {
                    TradeErrorSerice.AddStopOrderErrorMsg(TradeType.Futures, currentSymbol, bs);
                    return;
                }
                if (!string.IsNullOrEmpty(currentSymbol))
                {
                    if (shortcutType.ToString().Equals(ShortcutType.Limited.ToString()) && IsOrder)
                    {
                        if (!decimal.TryParse(cmptL2TextBox.TxtOrderPrice.Text, out var result) || !int.TryParse(cmptL2TextBox.TxtOrderVolume.Text, out var result2))
                        {
                            return;
                        }
                        if (bs.Equals("1"))
                        {
                            text = "L2期货限价买";
                        }
                        else
                        {
                            text = "L2期货限价卖";
                        }
                        Logger.Singleton.Info(text + "合约：" + tradeSymbol + " 价格：" + result);
                        SendOrder(result, result2, bs);
                        return;
                    }

                    int num = 0;
                    int num2 = 0;
                    if (FtTradesData.TryGetTradeInfo(currentSymbol, out var info) && info != null)
                    {
                        num = info.VolNum;
                        if (shortcutType.ToString().Equals(ShortcutType.Over.ToString()))
                        {
                            if (bs.Equals("1"))
                            {
                                num2 = info.OverBuy;
                            }
                            else
                            {
                                num2 = info.OverSell;
                            }
                        }
                    }
                    else if (st != null && st.ParaVol > 0)
                    {
                        num = st.ParaVol;
                        if (shortcutType.ToString().Equals(ShortcutType.Over.ToString()))
                        {
                            num2 = st.ParaPrice;
                        }
                    }
                    // Consideration buys at the best ask and sells at the best bid; Market uses
                    // LastPrice. Over moves past the quote by tick times the over count: a best
                    // ask of 3500 with tick 1 and OverBuy 2 buys at 3502. Button text that does
                    // not parse as a decimal throws and is logged by the catch.
                    decimal num3 = default(decimal);
                    switch (shortcutType)
                    {
                        case ShortcutType.Consideration:
                            if (num <= 0)
                            {
                                return;
                            }
                            if (bs.Equals("1"))
                            {
                                num3 = decimal.Parse(btnAsk.Text);
                                text = "L2期货对价买";
                            }
                            else
                            {
                                num3 = decimal.Parse(btnBid.Text);
                                text = "L2期货对价卖";
                            }
                            Logger.Singleton.Info(text + "合约：" + tradeSymbol + " 价格：" + LastPrice.ToString());
                            SendOrder(num3, num, bs);
                            break;
                        case ShortcutType.Market:
                            if (num <= 0)
                            {
                                return;
                            }
                            num3 = decimal.Parse(LastPrice.ToString());
                            if (bs.Equals("1"))
                            {
                                text = "L2期货最新价买";
                            }
                            else
                            {
                                text = "L2期货最新价卖";
                            }
                            Logger.Singleton.Info(text + "合约：" + tradeSymbol + " 价格：" + LastPrice.ToString());
                            SendOrder(num3, num, bs);
                            break;
                        case ShortcutType.Over:
                            if (num <= 0)
                            {
                                return;
                            }
                            if (bs.Equals("1"))
                            {
                                num3 = decimal.Parse(btnAsk.Text) + cmptL2TextBox.spreadLevel * (decimal)num2;
                                text = "L2期货超价买";
                            }
                            else
                            {
                                num3 = decimal.Parse(btnBid.Text) - cmptL2TextBox.spreadLevel * (decimal)num2;
                                text = "L2期货超价卖";
                            }
                            Logger.Singleton.Info(text + "合约：" + tradeSymbol + " 价格：" + LastPrice.ToString());
                            SendOrder(num3, num, bs);
                            break;
                    }
                }
            }
            else
            {
                TradeErrorSerice.ShowPermissionError(TradeType.Futures, currentSymbol, bs);
            }
        }
        catch (Exception ex)
        {
            Logger.Singleton.Info("期货快键键买异常" + ex.Message);
        }
    }

    /// <summary>
    /// A fresh GUID ties the order to any stop orders saved for it. It is sent as an extra argument
    /// only when SaveOpenStopInfo stored a stop, and OrderSoundBack later links the returned
    /// entrust id to it.
    /// </summary>
    private void SendOrder(decimal price, int vol, string bs)
    {
        string text = Guid.NewGuid().ToString();
        if (SaveOpenStopInfo(tradeSymbol, price, vol, bs, text))
        {
            hsTradePBFutures.GetMsg(OrderSoundBack, MarketType.Futures, MsgType.Order,
                false, tradeSymbol, price, vol, bs, 2, text);
        }
        else
        {
            hsTradePBFutures.GetMsg(OrderSoundBack, MarketType.Futures, MsgType.Order,
                false, tradeSymbol, price, vol, bs, 2);
        }
    }

    /// <summary>
    /// One-key close, bound by default to Ctrl+D with a default ParaPrice of 20 ticks. With no open
    /// orders the close is sent at once. Otherwise all orders are cancelled and the close is
    /// deferred to the timer or the cancel push. A repeat press while cancels are pending re-sends
    /// them only if more than 1000 ms have passed since the previous press.
    /// </summary>
    [ShortCutObject("L2一键平仓（限期货）", Keys.D | Keys.Control, "L2一键平仓（限期货）", "交易快捷键", false, typeof(FrmL2Futures), ParaDefaultPrice = 20)]
    private void Cmd_Onejian_Ping(ShortCutObject st)
    {
        Logger.Singleton.Info("触发一键平仓");
        try
        {
            if (VTradeFuturesLogin.FuturesPermission)
            {
                if (StockPositionList == null || StockPositionList.Count == 0)
                {
                    return;
                }
                shortCutClosePosition = st;
                if (StockCancelList.Count > 0)
                {
                    if (UnOrderIdList.Where((UnOrder a) => !a.UnOrderResoult).ToList().Count < 1)
                    {
                        UnOrder();
                        isWaitClosePosition = true;
                    }
                    else
                    {
                        stopwatch.Stop();
                        if (stopwatch.Elapsed.TotalMilliseconds > 1000.0)
                        {
                            UnOrder();
                            isWaitClosePosition = true;
                        }
                    }
                }
                else
                {
                    ClosePosition();
                }
                stopwatch.Restart();
            }
        }
        catch (Exception ex)
        {
            Logger.Singleton.Info("期货一键平仓异常" + ex.Message);
        }
    }

    /// <summary>
    /// Stores stop orders only when opening stops are enabled in settings. An order against an
    /// opposite position counts only the lots beyond that position: holding Side 2 with 3 lots, a
    /// buy of 5 stores stops for 2 lots, while a buy of 2 stores none and returns false. A loss and
    /// a profit stop are each saved when their setting is positive.
    /// </summary>
    private bool SaveOpenStopInfo(string tradeSymbol, decimal price, int vol, string bs, string requestId)
    {
        bool result = false;
        if (CfgWholeSet.Current.Trade.OpenProfitLoss)
        {
            string entrustSide = ((bs.Equals("1") ? "Buy" : "Sell"));
            int num = vol;
            decimal num2;
            if (StockPositionPos != null && StockPositionPos.Count > 0)
            {
                int num3 = vol - StockPositionList[0].Volume;
                num = ((bs.Equals("1") && StockPositionPos[0].Side == 2) ? ((num3 > 0) ? num3 : 0) : ((bs.Equals("2") && StockPositionPos[0].Side == 1) ? ((num3 > 0) ? num3 : 0) : num));
            }
            if (num <= 0)
            {
                return false;
            }
            num2 = default(decimal);
            if (FtTradesData.TryGetTradeInfo(currentSymbol, out ftTradeInfo) && ftTradeInfo != null)
            {
                if (ftTradeInfo.CutLoss > 0f)
                {
                    decimal num4 = (decimal)ftTradeInfo.CutLoss;
                    if (num4 > 0m)
                    {
                        num2 = GetstopPrice(StopOrderType.Loss, ftTradeInfo.LossType, bs, price, num, num4);
                        SaveOpenedStopOrder(tradeSymbol, vol, price, num, num2, entrustSide, StopOrderType.Loss, requestId);
                        result = true;
                    }
                }
                if (ftTradeInfo.TarProfit > 0f)
                {
                    decimal num5 = (decimal)ftTradeInfo.TarProfit;
                    if (num5 > 0m)
                    {
                        num2 = GetstopPrice(StopOrderType.Profit, ftTradeInfo.ProfitType, bs, price, num, num5);
                        SaveOpenedStopOrder(tradeSymbol, vol, price, num, num2, entrustSide, StopOrderType.Profit, requestId);
                        result = true;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// 保存止盈止损
    /// </summary>
    /// <param name="tradeSymbol"></param>
    /// <param name="vol"></param>
    /// <param name="price"></param>
    /// <param name="stopAmount"></param>
    /// <param name="stopPrice"></param>
    /// <param name="entrustSide"></param>
    /// <param name="stopOrderType"></param>
    private void SaveOpenedStopOrder(string tradeSymbol, int vol, decimal price, int stopAmount, decimal stopPrice, string entrustSide, StopOrderType stopOrderType, string requestId)
    {
        // Records the full order volume and the stop volume separately, keyed by the request id;
        // the entrust id is filled in later by OrderSoundBack.
        OpenedStopOrder openedStopOrder = new OpenedStopOrder();
        openedStopOrder.ConditionId = requestId;
        openedStopOrder.Symbol = tradeSymbol;
        openedStopOrder.EntrustAmount = vol;
        openedStopOrder.EntrustPrice = price;
        openedStopOrder.StopAmount = stopAmount;
        openedStopOrder.StopPrice = stopPrice;
        openedStopOrder.EntrustSide = entrustSide;
        openedStopOrder.CreateTime = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        openedStopOrder.StopType = stopOrderType.ToString();
        SqliteStorage.Instance.SaveOpenedStopOrder(openedStopOrder);
    }

    /// <summary>
    /// Computes a stop price from the entry price. Spread moves by the gap itself; Amount moves by
    /// gap / lots / contract size; AmountPercent moves by margin × gap / 100 / contract size. Loss
    /// stops sit below a buy ("1") and above a sell, profit stops the other way.
    /// </summary>
    private decimal GetstopPrice(StopOrderType stopOrderType, FtPriceType ftPriceType, string bs, decimal price, int stopAmount, decimal gapStop)
    {
        // Example for a buy at 3500 with contract size 10: an Amount loss of 1000 over 2 lots
        // gives 3500 - 1000 / 2 / 10 = 3450. An AmountPercent loss of 10 with margin 5000 gives
        // 5000 × 10 / 100 / 10 = 50, also 3450. A non-positive contract size gives the entry price
        // for Amount and 0 for AmountPercent.
        decimal result = default(decimal);
        decimal num = cmptL2TextBox.spreadLevel;
        switch (stopOrderType)
        {
            case StopOrderType.Loss:
                switch (ftPriceType)
                {
                    case FtPriceType.Spread:
                        if (bs.Equals("1"))
                        {
                            result = price - gapStop;
                        }
                        else
                        {
                            result = price + gapStop;
                        }
                        break;
                    case FtPriceType.Amount:
                        if (contractMulti > 0)
                        {
                            if (bs.Equals("1"))
                            {
                                result = price - gapStop / (decimal)stopAmount / contractMulti;
                            }
                            else
                            {
                                result = price + gapStop / (decimal)stopAmount / contractMulti;
                            }
                        }
                        else
                        {
                            result = price;
                        }
                        break;
                    case FtPriceType.AmountPercent:
                        if (contractMulti > 0)
                        {
                            decimal num3 = cashDepositUnit * gapStop / 100 / contractMulti;
                            if (bs.Equals("1"))
                            {
                                result = price - num3;
                            }
                            else
                            {
                                result = price + num3;
                            }
                        }
                        break;
                }
                // With a positive tick the result is snapped to a tick multiple, rounding up for
                // buys and down for sells: with tick 0.2, 3449.9 becomes 3450.0 for a buy and
                // 3449.8 for a sell.
                if (num > 0)
                {
                    if (bs.Equals("1"))
                    {
                        result = Math.Ceiling(result / num) * num;
                    }
                    else
                    {
                        result = Math.Floor(result / num) * num;
                    }
                }
                break;
            case StopOrderType.Profit:
                switch (ftPriceType)
                {
                    case FtPriceType.Spread:
                        if (bs.Equals("1"))
                        {
                            result = price + gapStop;
                        }
                        else
                        {
                            result = price - gapStop;
                        }
                        break;
                    case FtPriceType.Amount:
                        if (contractMulti > 0)
                        {
                            if (bs.Equals("1"))
                            {
                                result = price + gapStop / (decimal)stopAmount / contractMulti;
                            }
                            else
                            {
                                result = price - gapStop / (decimal)stopAmount / contractMulti;
                            }
                        }
                        else
                        {
                            result = price;
                        }
                        break;
                    case FtPriceType.AmountPercent:
                        if (contractMulti > 0)
                        {
                            decimal num2 = cashDepositUnit * gapStop / 100 / contractMulti;
                            if (bs.Equals("1"))
                            {
                                result = price + num2;
                            }
                            else
                            {
                                result = price - num2;
                            }
                        }
                        break;
                }
                if (num > 0)
                {
                    if (bs.Equals("1"))
                    {
                        result = Math.Ceiling(result / num) * num;
                    }
                    else
                    {
                        result = Math.Floor(result / num) * num;
                    }
                }
                break;
        }
        return result;
    }
    /// <summary>
    /// 下单回报，更新止盈止损的委托编号
    /// </summary>
    /// <param name="obj1"></param>
    /// <param name="obj2"></param>
    private void OrderSoundBack(object obj1, object obj2)
    {
        // Only successful reports are used. The request id is split on '|', and when it has more
        // than three parts the fourth is taken as the condition id whose stored stop order
        // receives the returned entrust id.
        if ((bool)obj2)
        {
            OrderResponse orderResponse = obj1 as OrderResponse;
            string[] array = orderResponse.RequestId.Split('|');
            if (array.Length > 3)
            {
                OpenedStopOrder openedStopOrder = new OpenedStopOrder();
                openedStopOrder.EntrustId = orderResponse.EntrustId;
                openedStopOrder.ConditionId = array[3];
                Logger.Singleton.Info("期货L2下单回报：委托编号" + openedStopOrder.EntrustId + "条件单编号" + openedStopOrder.ConditionId);
                SqliteStorage.Instance.UpdateOpenedStopOrder(openedStopOrder, OpenedStopOrderType.EntrustIdUpdate);
            }
        }
    }

    /// <summary>
    /// Starts a fresh pending list, records each open order's id as not yet cancelled, and sends
    /// one cancel per order with ClosePositionUnOrderResoult as the callback.
    /// </summary>
    private void UnOrder()
    {
        UnOrderIdList = new List<UnOrder>();
        foreach (Entrust stockCancel in StockCancelList)
        {
            UnOrder item = new UnOrder
            {
                EntrustId = stockCancel.EntrustId,
                UnOrderResoult = false
            };
            UnOrderIdList.Add(item);
            hsTradePBFutures.GetMsg(ClosePositionUnOrderResoult, MarketType.Futures, MsgType.UnOrder,
                false, stockCancel.EntrustId, stockCancel.EntrustPrice, stockCancel.EntrustVolume, tradeSymbol);
            Task.Delay(1);
        }
    }

    /// <summary>
    /// Closes only the first position for tradeSymbol, at its full volume. Side 1 is closed with
    /// code "2" at the best bid minus ParaPrice ticks, and Side 2 with code "1" at the best ask
    /// plus those ticks: a bid of 3500 with tick 1 and 20 ticks closes at 3480. The flag and the
    /// pending cancel list are reset before the request is sent.
    /// </summary>
    private void ClosePosition()
    {
        try
        {
            isWaitClosePosition = false;
            int side = StockPositionPos[0].Side;
            int volume = StockPositionPos[0].Volume;
            decimal num = default(decimal);
            string bs = "";
            switch (side)
            {
                case 1:
                    {
                        bs = "2";
                        num = decimal.Parse(btnBid.Text) - cmptL2TextBox.spreadLevel * (decimal)shortCutClosePosition.ParaPrice;
                        break;
                    }
                case 2:
                    {
                        bs = "1";
                        num = decimal.Parse(btnAsk.Text) + cmptL2TextBox.spreadLevel * (decimal)shortCutClosePosition.ParaPrice;
                        break;
                    }
            }
            Logger.Singleton.Info("期货一键平仓股票：" + tradeSymbol + " 价格：" + num.ToString());
            UnOrderIdList = new List<UnOrder>();

            hsTradePBFutures.GetMsg(ClosePositionResoult,MarketType.Futures, MsgType.ClosePosition,
                false, tradeSymbol, num, volume, bs, 2);
        }
        catch (Exception ex)
        {
            Logger.Singleton.Info("期货一键平仓异常" + ex.Message);
        }
    }

    private void ClosePositionResoult(object arg1, object arg2)
    {
    }
}
