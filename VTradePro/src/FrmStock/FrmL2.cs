/*
 * Hosts a borderless Level-2 stock trading window built around a CmptL2StockMain component. It
 * paints its own header badges, search bar, layout picker and footer, and routes mouse clicks to
 * them by testing rectangles recorded during the last paint. Symbol changes come from the search
 * bar or from group broadcasts, and both go through SearchAsync, which resolves the symbol, resets
 * the main component when the symbol differs, hands futures to a futures form and may broadcast to
 * the group. Middleware responses and two cached tables feed UpdateStockCanTradeCallOrPut, whose
 * result decides the long/short badge drawn in AddBackground. Subscriptions to application-wide
 * and service events made in the constructor and Init are removed again in FormClosing and
 * FormClosed.
 */
#region 引用
using GALMEZA.Common.Extends;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.UI.ViewModel;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using static GALMEZA.UI.ViewModel.ModelEnum;
using VTradePro.FrmAbstract;
using VTradePro.UI.Component;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using VTradePro.Global;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GALMEZA.Service.Trade.Abstract;
using VTradePro.App_Code.UI.Component.CmptL2.CmptStock;
using VTradePro.FrmCommon;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.Service.Model;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.MidelModel;
using VTradePro.App_Code.Resources;
using GALMEZA.Service.UserInfo;
using GALMEZA.Service.DataExport;
using UI.Style.Common;

#endregion

namespace VTradePro.FrmStock
{
    public partial class FrmL2 : SwitchableFrom, ISearchableFrom
    {
        /// <summary>
        /// Client size captured right after the constructor sets it to 264 by 416; AddBackground
        /// uses the width to keep header badges at a fixed distance from the centre when the window
        /// is resized.
        /// </summary>
        int initClientHeight;
        int initClientWidth;
        /// <summary>
        /// Drop-down that picks between the two L2 layouts, drawn inside RctListBox by
        /// AddBackground; row 0 shows the v2 layout and row 1 the classic one.
        /// </summary>
        private DrwListBox<Select> listBox;
        /// <summary>
        /// Row whose tick image is drawn as selected; UpdateShowCmptL2v2 keeps it at 0 or 1, so the
        /// tick follows the layout whether the change came from the list or from the global style
        /// setting.
        /// </summary>
        private int ShowSelectRow = 0;
        /// <summary>
        /// Gate for listBox_CellMouseClick: the form click handler sets it when the clothes icon or
        /// the open list area is clicked, and the cell handler clears it after use, so a row click
        /// switches the layout only while this is true.
        /// </summary>
        private bool isCanSelectCts = false;
        /// <summary>
        /// Hit areas recorded during painting; mouse handlers test against the layout of the last
        /// paint, so these are empty rectangles that contain no point until the first paint.
        /// </summary>
        private Rectangle RctClothes;
        private Rectangle RctListBox;
        /// <summary>
        /// Scratch reference that CustomDrawCell points at one of the two preloaded tick bitmaps
        /// for each cell.
        /// </summary>
        private Bitmap bmpSelect;
        private Bitmap bmpSelectYes = new Bitmap(ProRes.YesSelect);
        private Bitmap bmpSelectNo = new Bitmap(ProRes.NoSelect);
        /// <summary>
        /// Long/short state computed by UpdateStockCanTradeCallOrPut; AddBackground paints it only
        /// while the symbol is in the put pool and closePutLogo is 0.
        /// </summary>
        BossCanTradeDirection bossCanTradeDirection = BossCanTradeDirection.None;
        /// <summary>
        /// Shared trade settings; its position-ratio list both draws the footer buttons in
        /// AddBackground and maps clicks in HandelPositonRation, so both loops must keep the same
        /// 6-pixel start and 47-pixel step.
        /// </summary>
        TradeDataSetCache tradeDataSetCache = TradeDataSetCache.Instance;
        #region 控件
        CmptSearchBar cmptSearch;//搜索框
        CmptFooter cmptFooter;//底部区域
        #endregion
        #region 服务

        private readonly ISymbolDataService symbolDataService;//全局列表服务

        #endregion

        /// <summary>
        /// funcFactory is called with "Stock" to get the condition service that is handed to the
        /// main component.
        /// </summary>
        public FrmL2(ISymbolDataService symbolDataService,
            Func<string, IConditionService> funcFactory,//条件单服务工厂
            IServiceProvider serviceProvider,
            IClock clock//时间服务
            , IUserInforService userInforService
            , IProOmsMiddleServerIo proOmsMiddleServerIo
            , IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer) : base(serviceProvider)
        {
            this.symbolDataService = symbolDataService;
            this.userInforService = userInforService;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            // Placeholder click area for auto-sell until the first paint replaces it with the icon
            // rectangle.
            autoSellRct = new Rectangle(100, ClientRectangle.Bottom - 27, ClientRectangle.Width, 26);
            InitializeComponent();

            Model.Type = FormType.L2Form;
            MinimumSize = new System.Drawing.Size(100, 100);
            cmptSearch = new CmptSearchBar(this);
            // Search suggestions come from the same symbol list that SearchAsync resolves against.
            cmptSearch.DataSource = symbolDataService.SymbolInfos;
            cmptSearch.MarginR = 35;
            //去掉窗体标题栏
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            BackColor = ColorCommon.CrFormBack;
            Icon = System.Drawing.Icon.FromHandle(ProRes.icon_from_L2.GetHicon());
            MaximizeBox = false;
            Text = "L2";
            FormName = "L2";
            MouseClick += FrmL2v2_MouseClick;
            string guid = System.Guid.NewGuid().ToString();
            // Each window instance passes its own new GUID string to its main component.
            cmptStockMain = new CmptL2StockMain(this, guid, this.symbolDataService, clock, funcFactory("Stock"), serviceProvider);
            FormClosing += FrmL2_FormClosing;
            AppEvent.GroupStockChange += AppEvent_GroupStockChangeAsync;
            AppEvent.PutErrorMsgEvent += AppEvent_PutErrorMsgEvent;
            // Must run after cmptStockMain is assigned, because Init calls UpdateShowCmptL2v2,
            // which writes to it.
            Init();
            base.TitleSymbolIcon();//标题栏合约的图标
            StateLoaded += FrmL2_StateLoaded;
            StateSaving += FrmL2_StateSaving;
            MouseLeave += FrmL2_MouseLeave;
            ClientSize = new System.Drawing.Size(264, 416);
            MouseMove += FrmL2_MouseMove;
            proOmsMiddleServerIo.omsMiddleResponseEvent += ProOmsMiddleServerIo_OmsMiddleResponseEvent;
            cmptSearch.Search += CmptSearch_SearchAsync;
            // Captured after ClientSize is set to 264 by 416, so the badge offsets in
            // AddBackground are relative to that size.
            initClientHeight = ClientSize.Height;
            initClientWidth = ClientSize.Width;
            FormClosed += FrmL2_FormClosed;
            AppEvent.CmptSetEvent += AppEvent_CmptSetEvent;
        }

        /// <summary>
        /// 设置面板改变事件
        /// </summary>
        /// <param name="cmptSetType"></param>
        private void AppEvent_CmptSetEvent(object cmptSetType)
        {
            // Repaints the whole form on any settings panel change; the argument is not inspected.
            Invalidate();
        }

        /// <summary>
        /// L2窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Static and service events hold a reference to this form, so detaching here stops
            // them calling into a closed window and lets it be collected; GroupStockChange and
            // trade events are detached earlier, in FormClosing.
            proOmsMiddleServerIo.omsMiddleResponseEvent -= ProOmsMiddleServerIo_OmsMiddleResponseEvent;
            AppEvent.PutErrorMsgEvent -= AppEvent_PutErrorMsgEvent;
            AppEvent.CmptSetEvent -= AppEvent_CmptSetEvent;
            CfgWholeSet.L2FrmStyleChanged -= L2FrmStyle_Changed;
        }

        /// <summary>
        /// Oms中间件查询响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProOmsMiddleServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            try
            {
                // The sender carries the response type as an integer string; a non-numeric value
                // throws and is logged by the catch below instead of leaving the event.
                var respType = (OmsMiddleResponseType)(int.Parse(sender.ToString()));
                switch (respType)
                {
                    case OmsMiddleResponseType.CanTrade:
                    case OmsMiddleResponseType.BossPosition:
                        // Both of these response types lead to the direction being recomputed from
                        // the cached tables, on the UI thread through Invoke when the event is
                        // raised on another thread.
                        if (InvokeRequired)
                        {
                            Invoke(new Action(delegate ()
                            {
                                UpdateStockCanTradeCallOrPut();
                            }));
                            Invalidate();
                        }
                        else
                        {
                            UpdateStockCanTradeCallOrPut();
                            Invalidate();
                        }
                        break;
                    // A network break only triggers a repaint; the stored direction is left as it
                    // is.
                    case OmsMiddleResponseType.BrokenNetwork:
                        Invalidate();
                        break;
                    default: break;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("处理沽空标识异常:{0}", ex));
            }
        }

        /// <summary>
        /// 放单失败事件
        /// </summary>
        /// <param name="sender"></param>
        private void AppEvent_PutErrorMsgEvent(object sender)
        {
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a change of hover state over the clothes icon triggers a repaint, and only of
            // that rectangle, so ordinary mouse movement does not redraw the form; AddBackground
            // chooses the hover image from the live mouse position.
            bool isTransferOut = RctClothes.Contains(e.Location);
            if (isEnterRctClothes == isTransferOut) return;
            isEnterRctClothes = isTransferOut;
            Invalidate(RctClothes);
        }

        /// <summary>
        /// 鼠标出去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_MouseLeave(object sender, EventArgs e)
        {
            // When the screen cursor lies outside the rectangle built from the form's location,
            // the focused child control is cleared so no child keeps keyboard focus.
            Rectangle rctL2 = new Rectangle(Location.X, Location.Y, Location.X + ClientRectangle.Width, Location.Y + ClientRectangle.Height);
            if (!rctL2.Contains(Control.MousePosition))
            {
                ActiveControl = null;
            }
        }

        /// <summary>
        /// 保存窗口状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_StateSaving(object sender, SatateSaveEventsArgs e)
        {
            // The key must match the one read in FrmL2_StateLoaded; both pass false.
            State["col_hsv2_buy"] = cmptStockMain.cmptL2v2Hs.TableL2.Columns.GetVisibleColIdx(false);
        }

        /// <summary>
        /// 加载窗口状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_StateLoaded(object sender, EventArgs e)
        {
            // Restores the visible column indices of the v2 table from the window state written by
            // FrmL2_StateSaving.
            cmptStockMain.cmptL2v2Hs.TableL2.Columns.SetVisibleColIdx(State.GetValue<IEnumerable<int>>("col_hsv2_buy"), false);
        }

        /// <summary>
        /// 窗口销毁事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches the group broadcast before closing so a group symbol change cannot start
            // SearchAsync on a closing window, and lets the main component drop its trade event
            // handlers.
            AppEvent.GroupStockChange -= AppEvent_GroupStockChangeAsync;
            cmptStockMain.UnRegisterTradeEvent();
        }

        /// <summary>
        /// 合约改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
        {
            // Reacts only to broadcasts for this window's group that carry a non-empty symbol,
            // differ from the current symbol and were not raised by this window; passing false to
            // SearchAsync keeps it from broadcasting again, which would otherwise echo between
            // grouped windows.
            if (GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(currentSymbol) && sender != this)
            {
                if (InvokeRequired)
                {
                    // Invoke with an async lambda returns once the lambda reaches its first await,
                    // so the search continues on the UI thread without this handler waiting for
                    // it.
                    Invoke(new Action(async () =>
                    {
                        await SearchAsync(e.Symbol, false);
                    }));
                }
                else
                {
                    await SearchAsync(e.Symbol, false);
                }
            }
        }

        /// <summary>
        /// 初始化streaming和股票L2
        /// </summary>
        private void Init()
        {
            Model.Type = FormType.L2Form;
            #region 初始画listbox
            // Row 0 is the modern (v2) layout and row 1 the classic layout, matching ShowSelectRow
            // and the L2StyleMode value 0 checked below.
            listBox = new DrwListBox<Select>(this);
            listBox.ListSelect = new List<Select>()
            {
                new Select(0,"现代模式"),
                new Select(1,"经典模式"),
            };
            listBox.Visible = false;
            listBox.StringLeft = 32;
            listBox.StringTop = 5;
            listBox.RowHeight = 26;
            listBox.BackColor = listBox.CellNormalBColor = ColorCommon.CrComboBack;
            listBox.CellBorderColor = ColorCommon.CrComboBorder1;
            listBox.Font = FontCommon.TextFont;
            listBox.ForeColor = FontColorCommon.CrCombox;
            listBox.ModalRectangle = new Rectangle(100, 100, 0, 0);
            listBox.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
            // Only IMAGE cells get custom drawing: a 16 by 16 tick placed 8 pixels in and 5 down,
            // filled for ShowSelectRow and empty for the other row; the source rectangle takes the
            // top-left 16 by 16 of the bitmap.
            listBox.CustomDrawCell = (row, col, rctDrw, isSelected, g, CellType) =>
            {
                if (CellType == "IMAGE")
                {
                    if (row == ShowSelectRow)
                    {
                        bmpSelect = bmpSelectYes;
                    }
                    else
                    {
                        bmpSelect = bmpSelectNo;
                    }
                    Rectangle rctDstSelect = new Rectangle((int)(rctDrw.Left + 8), (int)rctDrw.Top + 5, 16, 16);
                    g.DrawImage(bmpSelect, rctDstSelect, new Rectangle(0, 0, rctDstSelect.Height, rctDstSelect.Height), GraphicsUnit.Pixel);
                }
                return string.Empty;
            };
            listBox.CellMouseClick += listBox_CellMouseClick;
            #endregion     
            // The icon starts white; the click handler turns it blue while the list is open and
            // white again when the list closes.
            BmpClothes = ProRes.icon_clothes_white;
            cmptFooter = new CmptFooter(this);
            #region 加载缓存
            // Layout mode 0 in the saved global setting selects the v2 layout; any other value
            // selects the classic one.
            isShowL2v2 = CfgWholeSet.Current.L2StyleMode == 0;
            #endregion
            UpdateShowCmptL2v2(isShowL2v2);
            // Global style changes are followed live; this handler is detached in
            // FrmL2_FormClosed.
            CfgWholeSet.L2FrmStyleChanged += L2FrmStyle_Changed;
        }

        /// <summary>
        /// L2页面切换样式
        /// </summary>
        /// <param name="obj"></param>
        private void L2FrmStyle_Changed(int obj)
        {
            // Same mapping as Init: 0 shows the v2 layout, any other value the classic layout.
            var isShowStyle1 = obj == 0;
            UpdateShowCmptL2v2(isShowStyle1);
        }

        /// <summary>
        /// 列表点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_CellMouseClick(object sender, GALMEZA.UI.Core.ExtendEventArgs.TableCellMouseClickEventArgs<Select> e)
        {
            // A cell click switches layout only when the form's click handler has armed
            // isCanSelectCts; row 0 selects v2 and any other row selects classic.
            if (isCanSelectCts)
            {
                ShowSelectRow = e.RowIndex;
                if (ShowSelectRow == 0)
                {
                    UpdateShowCmptL2v2(true);
                }
                else
                {
                    UpdateShowCmptL2v2(false);
                }
            }
            listBox.Invalidate();
            // Disarmed after every cell click so a later stray click cannot change the layout.
            isCanSelectCts = false;
        }

        /// <summary>
        /// 点击单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmL2v2_MouseClick(object sender, MouseEventArgs e)
        {
            // Called again at the end of this handler with the same point, after the list,
            // position and auto-sell handling has run.
            cmptStockMain.ReSetCmptL2TextBoxControl_Focus(e.Location);
            // Clicking the clothes icon opens the style list and arms selection; any other click
            // closes the list and arms selection only if it landed inside the list while the list
            // was open, so a row click is honoured and clicks elsewhere are not.
            if (RctClothes.Contains(e.Location))
            {
                listBox.Visible = isCanSelectCts = true;
                BmpClothes = ProRes.icon_clothes_blue;
            }
            else
            {
                if (RctListBox.Contains(e.Location) && listBox.Visible)
                {
                    isCanSelectCts = true;
                }
                else
                {
                    isCanSelectCts = false;
                }
                listBox.Visible = false;
                BmpClothes = ProRes.icon_clothes_white;
            }

            HandelPositonRation(sender, e);

            #region 撤单页签处理（需要处理冲突的事件）
            // Set on every click before the auto-sell test; HandelAutoSellEvent sets it back to
            // false when the auto-sell area is hit.
            cmptStockMain.cmptL2TbCancelList.isMounseInCancelRec = true;

            //自动卖出
            RectangleF autoSellRctf = new RectangleF(autoSellRct.X, autoSellRct.Y, 100, 16);
            // The hit area starts at autoSellRct's corner as laid out in the last paint (x 190,
            // Bottom - 20) and spans 100 by 16, so it covers both the 12-pixel icon and the label
            // drawn at x 206.
            if (autoSellRctf.Contains(e.Location))
            {
                HandelAutoSellEvent();
            }
            #endregion
            cmptStockMain.ReSetCmptL2TextBoxControl_Focus(e.Location);
            // Full repaint so the icon colour, list visibility and footer changes from this click
            // show at once.
            Invalidate();
        }

        /// <summary>
        /// 计算仓位按钮处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandelPositonRation(object sender, MouseEventArgs e)
        {
            try
            {
                // Hit areas mirror the footer drawing in AddBackground: button j starts at Left +
                // 6 + j * 47 and Bottom - 24 with a 30 by 16 target, so for j = 2 it spans x 100
                // to 130.
                RectangleF rectf = new RectangleF(ClientRectangle.Left + 6, ClientRectangle.Bottom - 24, 40, 16);
                int i = 47;
                //仓位按钮处理
                for (int j = 0; j < tradeDataSetCache.stockTradeSet.stockTradePositonRations.Count; j++)
                {
                    rectf = new RectangleF(ClientRectangle.Left + 6 + j * i, ClientRectangle.Bottom - 24, 30, 16);
                    if (rectf.Contains(e.Location))
                    {
                        // The ratio is stored as a percentage, so 50 becomes 0.5.
                        double percent = tradeDataSetCache.stockTradeSet.stockTradePositonRations[j].positionRation / 100.00;
                        Logger.Singleton.Info("点击仓位:" + tradeDataSetCache.stockTradeSet.stockTradePositonRations[j].positionRationDesc);
                        var pos = cmptStockMain.tbPos.DataSource?.FirstOrDefault();
                        int cancel = 0;
                        // Only the first row of the position table is used, by its absolute
                        // volume; with no position row the order volume text is left untouched.
                        int position = pos != null ? Math.Abs(pos.Volume) : 0;
                        if (cmptStockMain.StockCancelList != null)
                        {
                            // Volume in open orders is the absolute entrusted total minus the
                            // absolute delivered total, e.g. 300 entrusted and 100 delivered gives
                            // 200, which is taken off the position.
                            cancel = Math.Abs(cmptStockMain.StockCancelList.Sum(a => { return a.EntrustVolume; })) - Math.Abs(cmptStockMain.StockCancelList.Sum(a => { return a.DeliverVolume; }));
                        }
                        if (pos != null)
                        {
                            // Integer division rounds down to whole lots: with position 1250,
                            // cancel 0, ratio 50 and lot size 100, 0.5 * 1250 = 625, and 625 / 100
                            // * 100 = 600. A lot size of 0 throws and is logged by the catch
                            // below.
                            int cnt = (int)(percent * (position - cancel)) / cmptStockMain.cmptL2TextBox.lotSize * cmptStockMain.cmptL2TextBox.lotSize;
                            cmptStockMain.cmptL2TextBox.txtOrderVolume.Text = cnt.ToString();
                            cmptStockMain.cmptL2TextBox.Invalidate();
                            Logger.Singleton.Info($"根据{currentSymbol}仓位计算得出数量:{cnt}={percent}*({position}-{cancel})");
                        }

                        // The order-panel flags are raised on any ratio button hit, even when
                        // there is no position row.
                        if (!cmptStockMain.isFistShowOrderFrm)
                        {
                            cmptStockMain.isFistShowOrderFrm = true;
                        }
                        cmptStockMain.isShowOrderFrm = true;
                        cmptStockMain.IsOrder = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("L2处理仓位异常:{0}", ex));
            }
        }

        /// <summary>
        /// 处理自动卖出按钮事件
        /// </summary>
        public void HandelAutoSellEvent()
        {
            try
            {
                cmptStockMain.cmptL2TbCancelList.isMounseInCancelRec = false;

                //第一次打开引导页面
                if (!userInforService.isAutoSellOpened && !service.GetService<FrmProvision2>().Visible)
                {
                    // The guidance dialog appears only when auto-sell has never been opened and
                    // the dialog is not already visible; it is modal and centred on this window,
                    // and only a Yes result saves the status and refreshes the cancel list.
                    Form frmProvision2 = service.GetService<FrmProvision2>();
                    frmProvision2.StartPosition = FormStartPosition.CenterParent;
                    var result = frmProvision2.ShowDialog();
                    if (result == DialogResult.Yes)
                    {
                        userInforService.SaveAutoSellStatus();
                        CurrentInfo.Instance.RefreshCancelList();
                    }
                }
                //打开过，打开不在打开自动卖出
                if (userInforService.isAutoSellOpened)
                {
                    // This check runs after the dialog, so once the opened flag is set the click
                    // toggles auto-sell, and the component and its text box are kept in the same
                    // state.
                    cmptStockMain.IsShowAutoSell = !cmptStockMain.IsShowAutoSell;
                    cmptStockMain.cmptL2AutoSellTextBox.IsShowAutoSell = cmptStockMain.IsShowAutoSell;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("处理自动卖出异常:{0}", ex));
            }
        }

        private void UpdateShowCmptL2v2(bool isShowCmptL2v2)
        {
            // Keeps the list tick in step with the layout: true maps to row 0 and false to row 1.
            ShowSelectRow = isShowCmptL2v2 ? 0 : 1;
            cmptStockMain.IsShowCmptL2v2 = isShowCmptL2v2;
        }

        private async void CmptSearch_SearchAsync(object sender, StringEventArgs e)
        {
            // A search from the bar passes true so the new symbol is broadcast to the group; the
            // title icon is refreshed after the search finishes.
            await SearchAsync(e.String, true);
            TitleSymbolIcon();
        }

        /// <summary>
        /// 搜索合约
        /// </summary>
        /// <param name="symbol"></param>
        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            // Returns true for an empty symbol, where nothing changes, and after a completed stock
            // search; returns false when the symbol is unknown, the lookup fails, the window hands
            // over to futures, or a later step throws, which is logged.
            bool bRet = false;
            try
            {
                if (!string.IsNullOrEmpty(symbol))
                {
                    SymbolInfo symbolInfo;
                    try
                    {
                        // Exact, case-sensitive match against the symbol list; an unknown symbol
                        // returns false before any state changes.
                        symbolInfo = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
                        if (symbolInfo == null)
                            return false;
                        CodeType codeType = CodeType.stock;
                        // Only fund (ETF) and stock pass through to the order text boxes;
                        // every other type, futures included, is treated as stock there. Futures
                        // are redirected further down.
                        switch ((int)symbolInfo.SymbolType.Code)
                        {
                            case (int)CodeType.fund:
                            case (int)CodeType.stock:
                                codeType = (CodeType)symbolInfo.SymbolType.Code;
                                break;
                            default:
                                codeType = CodeType.stock;
                                break;
                        }

                        cmptStockMain.cmptL2TextBox.codeType = codeType;
                        cmptStockMain.cmptL2AutoSellTextBox.codeType = codeType;
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Error("搜索合约：" + symbol + "错误.", ex);
                        return false;
                    }

                    // Stored upper-cased and used for the cache lookups, the put-pool check and
                    // comparisons, while Desc, Model.Code and the search text keep the string as
                    // typed.
                    currentSymbol = symbol.ToUpper();
                    // Must follow the assignment above, since the direction is read from the
                    // caches by currentSymbol.
                    UpdateStockCanTradeCallOrPut();
                    // Put-pool membership decides whether AddBackground draws any header badge at
                    // all.
                    if (symbolDataService.putStockCodeDic.ContainsKey(currentSymbol)) { isHavePutPool = true; } else { isHavePutPool = false; }
                    Desc = symbol;
                    Model.Code = symbol;
                    InvokeControlValue(() => { cmptSearch.TextSearch.Text = symbol; });
                    // This is an exact match, so the type comes from the searched symbol
                    // itself.
                    var account = cmptSearch.DataSource.Where(s => s.Symbol == symbol).ToList();
                    if (account != null && account.Count > 0)
                    {
                        SymbolTypeCode = account[0].SymbolType.Code;
                        //搜索结果为期货则切换期货视图
                        if (SymbolTypeCode == 11000)
                        {
                            #region 切换至期货界面
                            // For a futures symbol, SwitchAsync is asked for the futures form with
                            // this symbol, the group is told when requested, and this window
                            // closes, returning false so callers stop.
                            await SwitchAsync(SwitchableFrom.FormSpecies.Futures, currentSymbol, false);
                            if (groupChange)
                            {
                                AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                            }
                            Close();
                            return false;
                            #endregion
                        }
                    }

                    // The main component is reset only when the symbol actually changes: auto-sell
                    // is switched off in both places and the cancel list is cleared, so repeating
                    // the same symbol keeps them.
                    if (string.IsNullOrEmpty(cmptStockMain.currentSymbol) || !cmptStockMain.currentSymbol.Equals(currentSymbol))
                    {
                        cmptStockMain.IsShowAutoSell = false;
                        cmptStockMain.cmptL2AutoSellTextBox.IsShowAutoSell = false;
                        cmptStockMain.currentSymbol = currentSymbol;
                        cmptStockMain.cmptL2TbCancelList.ClearControl();
                    }

                    // Runs for every successful stock search, including a repeat of the current
                    // symbol.
                    cmptStockMain.Search();

                    //无.侧边的栏合约切换不可发送AppEvent合约事件
                    if (groupChange)
                    {
                        AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                    }
                    //提前重绘上方合约名称
                    Invalidate(TitleRect);
                    Invalidate();
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("L2搜索异常" + ex?.ToString());
            }
            return bRet;
        }

        /// <summary>
        /// 初始化股票方向
        /// </summary>
        void UpdateStockCanTradeCallOrPut()
        {
            // With no symbol the method returns before the final assignment, so the previous
            // direction stays in place.
            if (string.IsNullOrEmpty(currentSymbol))
                return;
            else
            {
                BossPositionStock bossPosition;
                // A nonzero long quantity in the position cache decides first: positive gives call
                // and negative gives put; zero or no entry falls through to the cancelable-order
                // cache.
                if (proOmsMiddleDataCacheServer.bossPositionStockCache.GetBossPositionStocksDic().TryGetValue(currentSymbol, out bossPosition))
                {
                    if (bossPosition.longQty > 0)
                    {
                        bossCanTradeDirection = BossCanTradeDirection.call;
                        return;
                    }
                    else if (bossPosition.longQty < 0)
                    {
                        bossCanTradeDirection = BossCanTradeDirection.put;
                        return;
                    }
                }

                BossCanCancelStock bossCanCancelStock;
                if (proOmsMiddleDataCacheServer.bossCanCancelStockCache.GetBossCanCancelStocksDic().TryGetValue(currentSymbol, out bossCanCancelStock))
                {
                    // Only side 1 and side 4 set a direction; any other side, or no entry, ends at
                    // None.
                    if (bossCanCancelStock.side == 1)
                    {
                        bossCanTradeDirection = BossCanTradeDirection.call;
                        return;
                    }
                    else if (bossCanCancelStock.side == 4)
                    {
                        bossCanTradeDirection = BossCanTradeDirection.put;
                        return;
                    }
                }
            }
            bossCanTradeDirection = BossCanTradeDirection.None;
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="g"></param>
        protected override void AddBackground(Graphics g)
        {
            // Header badges are drawn only for symbols in the put pool.
            if (isHavePutPool)
            {
                // The badge keeps a fixed distance from the centre: at the initial width 264 this
                // gives 132 - (132 - 74) = 74, and at width 364 it gives 182 - 58 = 124.
                int rtX = ClientRectangle.Width / 2 - (initClientWidth / 2 - 74);
                using (SolidBrush brushY = new SolidBrush(ColorTranslator.FromHtml("#3FB776")))
                {
                    g.FillRectangle(brushY, new Rectangle(rtX, ClientRectangle.Top + 7, 16, 12));
                }

                using (SolidBrush brushY = new SolidBrush(System.Drawing.Color.White))
                {
                    g.DrawString("沽", FontCommon.TextFontSmallBold, brushY, new Point(rtX + 1, ClientRectangle.Top + 5));
                }
                // The direction badge sits 24 pixels left of the put-pool badge (offset 50 instead
                // of 74) and is drawn only when closePutLogo is 0.
                if (proOmsMiddleServerIo.omsMiddleConfig.closePutLogo == 0)
                {
                    switch (bossCanTradeDirection)
                    {
                        case BossCanTradeDirection.call:
                            rtX = ClientRectangle.Width / 2 - (initClientWidth / 2 - 50);
                            using (SolidBrush brushY = new SolidBrush(Color.Red))
                            {
                                g.FillRectangle(brushY, new Rectangle(rtX, ClientRectangle.Top + 7, 16, 12));
                            }

                            using (SolidBrush brushY = new SolidBrush(System.Drawing.Color.White))
                            {
                                g.DrawString("多", FontCommon.TextFontSmallBold, brushY, new Point(rtX + 1, ClientRectangle.Top + 5));
                            }
                            break;
                        case BossCanTradeDirection.put:
                            rtX = ClientRectangle.Width / 2 - (initClientWidth / 2 - 50);
                            using (SolidBrush brushY = new SolidBrush(ColorTranslator.FromHtml("#3FB776")))
                            {
                                g.FillRectangle(brushY, new Rectangle(rtX, ClientRectangle.Top + 7, 16, 12));
                            }

                            using (SolidBrush brushY = new SolidBrush(System.Drawing.Color.White))
                            {
                                g.DrawString("空", FontCommon.TextFontSmallBold, brushY, new Point(rtX + 1, ClientRectangle.Top + 5));
                            }
                            break;
                        default: break;
                    }
                }
            }

            //HSV2区域
            #region hsv2区域背景框
            int margin = 4;
            Rectangle rectHsv2 = new Rectangle(margin, RectCommon.ContentY, ClientRectangle.Width - 2 * margin, 34);
            #endregion
            // The search bar and the clothes icon share the 34-pixel strip that starts at
            // RectCommon.ContentY.
            cmptSearch.Draw(g, new Rectangle(rectHsv2.X + 6, rectHsv2.Top + 4, ClientRectangle.Right - 17, 18));
            #region 搜索区域的更多
            // RctClothes is refreshed on every paint so click and hover tests follow resizing; the
            // hover image is used only while the list is not armed.
            Rectangle rectClothes = RctClothes = new Rectangle(rectHsv2.Right - 28, rectHsv2.Top + 9, 16, 16);
            Bitmap bmpClothes = (!isCanSelectCts && rectClothes.Contains(PointToClient(Control.MousePosition))) ? ProRes.icon_clothes_mov : BmpClothes;
            g.DrawImage(bmpClothes, rectClothes);
            #endregion

            //新L2底部区域
            cmptStockMain.Draw(g, ClientRectangle);

            //列表按钮：modify
            RctListBox = new Rectangle(ClientRectangle.Right - 91 - 20, ClientRectangle.Top + 58, 96, 52);
            // Drawn after the main component so the open list lies over it; RctListBox, set just
            // above, is the area the click handler tests.
            listBox.Draw(g, RctListBox);

            //底部区域
            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                // The footer strip is filled with the form colour first, so the footer content
                // below starts from a blank strip.
                g.FillRectangle(brush, new Rectangle(0, ClientRectangle.Bottom - 27, ClientRectangle.Width, 26));
            }
            // Until position ratios are configured the generic footer is drawn; afterwards each
            // ratio label is placed at x 6 + 47 * index, the same grid HandelPositonRation tests.
            if (!tradeDataSetCache.stockTradeSet.haveSetPositionRation)
            {
                cmptFooter.Draw(g, new Rectangle(0, ClientRectangle.Bottom - 27, ClientRectangle.Width, 26));//初始化界面
            }
            else
            {
                int rtx = 6;
                foreach (var p in tradeDataSetCache.stockTradeSet.stockTradePositonRations)
                {
                    using (SolidBrush brushY = new SolidBrush(Color.White))
                    {
                        g.DrawString(p.positionRationDesc, FontCommon.MsgTextFont, brushY, new Point(ClientRectangle.Left + rtx, ClientRectangle.Bottom - 24));
                    }
                    rtx = rtx + 47;
                }
            }
            /*
             * 最后放置自动卖出位置
             * 17*12（图片大小）/5（下面的文字位置往下下面位置）
            */
            autoSellRct = new Rectangle(190, ClientRectangle.Bottom - 20, 12, 12);
            // autoSellRct, set just above on each paint, is the rectangle the click handler tests;
            // the icon and the label colour show whether auto-sell is on.
            if (cmptStockMain.IsShowAutoSell)
            {
                g.DrawImage(ProRes.icon_32_autosell_select, autoSellRct);
                using (SolidBrush brushY = new SolidBrush(ColorCommon.CrTableSelected))
                {
                    g.DrawString("自动卖出", FontCommon.ChartTextFont, brushY, new Point(206, ClientRectangle.Bottom - 22));
                }
            }
            else
            {
                g.DrawImage(ProRes.icon_32_autosell, autoSellRct);
                using (SolidBrush brushY = new SolidBrush(Style.Color_9FA5BB))
                {
                    g.DrawString("自动卖出", FontCommon.ChartTextFont, brushY, new Point(206, ClientRectangle.Bottom - 22));
                }
            }
        }

        /// <summary>
        /// Releases the designer component container, if one was created, before the base form
        /// disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "FrmL2";
        }

        /// <summary>
        /// Identifies this window to the switching framework as a stock Level-2 form that can be
        /// grouped.
        /// </summary>
        public override SwitchableFrom.FormSpecies Species { get { return SwitchableFrom.FormSpecies.Sotck; } }
        public override SwitchableFrom.FormDomain Domain { get { return SwitchableFrom.FormDomain.Level2; } }
        public override bool CanGroup { get { return true; } }
        /// <summary>
        /// Upper-cased symbol of this window; null until the first successful search.
        /// </summary>
        private string currentSymbol { get; set; }
        public GALMEZA.Control.Bar.BarFactory.BarType BarType { get; set; }
        /// <summary>
        /// The main L2 component, created in the constructor and used by the click, paint, search
        /// and state handlers, so it must exist before Init runs.
        /// </summary>
        public CmptL2StockMain cmptStockMain { get; set; }
        /// <summary>
        /// Current clothes icon: white while the list is closed, blue while it is open.
        /// </summary>
        private Bitmap BmpClothes { get; set; }
        private Rectangle autoSellRct;
        private readonly IUserInforService userInforService;
        private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;
        /// <summary>
        /// Set by SearchAsync from the put-stock dictionary; gates the header badges.
        /// </summary>
        private bool isHavePutPool = false;
        /// <summary>
        /// Initial layout choice, read from the global setting in Init.
        /// </summary>
        private bool isShowL2v2 = true;
        /// <summary>
        /// Last known hover state over the clothes icon; FrmL2_MouseMove compares against it so it
        /// repaints only on a change.
        /// </summary>
        private bool isEnterRctClothes = false;
    }
}
