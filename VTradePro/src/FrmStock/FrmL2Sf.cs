/*
 * Shows a level-2 stock quote window: a search bar, a style picker, long/short and put-pool
 * badges, position-ratio shortcuts and an auto-sell toggle, drawn around a CmptL2StockMainSf
 * component that does the quote work. A search sets currentSymbol, looks up the put pool and the
 * trade direction, and either hands the symbol to the component or, for type code 11000, switches
 * to a futures form and closes this one. Order-middle responses and app-wide events trigger
 * repaints or searches, and each paint in AddBackground recomputes the hit rectangles that the
 * click and mouse-move handlers test. Handlers are attached in the constructor and detached in
 * FormClosing and FormClosed.
 */
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Control.Bar;
using GALMEZA.Service.ClientModel;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market.Sf.SfMarketServer;
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.Model;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.UserInfo;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.CmptL2.CmptStock;
using VTradePro.FrmAbstract;
using VTradePro.FrmCommon;
using VTradePro.Global;
using VTradePro.UI.Component;

namespace VTradePro.FrmStock
{
    /// <summary>
    /// Switchable level-2 stock form. It can join a window group: GroupStockChange events that
    /// carry its GroupId move it to the same symbol.
    /// </summary>
    public class FrmL2Sf : SwitchableFrom, ISearchableFrom
    {
        /// <summary>
        /// Client size recorded at the end of the constructor (264 by 638). AddBackground uses the
        /// width to keep the badges at a fixed offset from the centre when the form is resized.
        /// </summary>
        private int initClientHeight;
        private int initClientWidth;
        private DrwListBox<Select> listBox;
        /// <summary>
        /// Row of the style list (0 or 1) whose check image is drawn as selected. It is kept in
        /// step with IsShowCmptL2v2 by UpdateShowCmptL2v2.
        /// </summary>
        private int ShowSelectRow = 0;
        /// <summary>
        /// Set by a click on the clothes icon or inside the open list. listBox_CellMouseClick
        /// applies a row choice only while this is true and clears it after every cell click.
        /// </summary>
        private bool isCanSelectCts = false;

        /// <summary>
        /// Style-picker icon area, reassigned on each paint, so the mouse handlers test against the
        /// last painted position.
        /// </summary>
        private Rectangle RctClothes;
        private Rectangle RctListBox;

        private Bitmap bmpSelectYes = new Bitmap(ProRes.YesSelect);
        private Bitmap bmpSelectNo = new Bitmap(ProRes.NoSelect);
        private Bitmap bmpSelect;

        private CmptSearchBar cmptSearch;
        private CmptFooter cmptFooter;

        private readonly ISymbolDataService symbolDataService;

        /// <summary>
        /// Hit area of the auto-sell toggle. The constructor gives a placeholder, and every paint
        /// resets it to the 12-pixel icon at x 190 near the footer.
        /// </summary>
        private Rectangle autoSellRct;

        private readonly IUserInforService userInforService;
        private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;
        private readonly ISfMarketServerIo sfMarketServerIo;
        /// <summary>
        /// True when the uppercased symbol is a key of putStockCodeDic. It gates every badge drawn
        /// in AddBackground.
        /// </summary>
        private bool isHavePutPool;

        private bool isShowL2v2 = false;

        private IContainer components;
        private string currentSymbol { get; set; }
        private Bitmap BmpClothes { get; set; }


        public CmptL2StockMainSf cmptStockMain { get; set; }

        public override SwitchableFrom.FormSpecies Species => SwitchableFrom.FormSpecies.Sotck;

        public override SwitchableFrom.FormDomain Domain => SwitchableFrom.FormDomain.Level2;

        /// <summary>
        /// Long or short marker worked out by UpdateStockCanTradeCallOrPut. It is drawn only when
        /// isHavePutPool is true and closePutLogo is 0.
        /// </summary>
        private BossCanTradeDirection bossCanTradeDirection = BossCanTradeDirection.None;

        /// <summary>
        /// Last known hover state of RctClothes. It lets FrmL2_MouseMove repaint only when the
        /// state flips.
        /// </summary>
        private bool isEnterRctClothes = false;

        public BarFactory.BarType BarType { get; set; }
        private TradeDataSetCache tradeDataSetCache = TradeDataSetCache.Instance;

        public override bool CanGroup => true;

        #region 构造函数
        /// <summary>
        /// Order matters here. InitializeComponent runs first, and the 264 by 638 size set later
        /// replaces its 800 by 450 before the initial size is recorded. cmptStockMain must exist
        /// before Init, because Init calls UpdateShowCmptL2v2, which writes to it.
        /// </summary>
        public FrmL2Sf(
            ISymbolDataService symbolDataService,
            Func<string, IConditionService> funcFactory,
            IServiceProvider serviceProvider,
            IClock clock,
            IUserInforService userInforService,
            IProOmsMiddleServerIo proOmsMiddleServerIo,
            IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer,
            ISfMarketServerIo sfMarketServerIo
            ) : base(serviceProvider)
        {
            this.symbolDataService = symbolDataService;
            this.userInforService = userInforService;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
            this.sfMarketServerIo = sfMarketServerIo;
            // Provisional auto-sell area, used until the first paint replaces it.
            this.autoSellRct = new Rectangle(100, base.ClientRectangle.Bottom - 27, base.ClientRectangle.Width, 26);
            this.InitializeComponent();
            this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.L2SfForm;
            this.MinimumSize = new Size(100, 100);
            this.cmptSearch = new VTradePro.UI.Component.CmptSearchBar((Form)this);
            this.cmptSearch.DataSource = symbolDataService.SymbolInfos;
            this.cmptSearch.MarginR = 35;
            // Adds WS_POPUP to the window's existing style bits through the native window handle.
            Win32.SetWindowLong(this.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(this.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            this.BackColor = ColorCommon.CrFormBack;
            this.Icon = Icon.FromHandle(ProRes.icon_from_L2.GetHicon());
            this.MaximizeBox = false;
            this.Text = "SFL2";
            this.FormName = "SFL2";
            this.MouseClick += new MouseEventHandler(this.FrmL2v2_MouseClick);
            // A fresh GUID per form, passed to the main component as its group key.
            string groupKey = Guid.NewGuid().ToString();
            this.cmptStockMain = new CmptL2StockMainSf((GALMEZA.UI.Core.Forms.DefForm)this, groupKey, symbolDataService, clock, funcFactory("Stock"), serviceProvider, this.sfMarketServerIo);
            this.FormClosing += new FormClosingEventHandler(this.FrmL2_FormClosing);
            AppEvent.GroupStockChange += new EventHandler<GroupStockChangeEventArgs>(this.AppEvent_GroupStockChangeAsync);
            AppEvent.PutErrorMsgEvent += new AppEvent.PutErrorMsgChangedHandler(this.AppEvent_PutErrorMsgEvent);
            this.Init();
            this.TitleSymbolIcon();
            this.StateLoaded += new EventHandler(this.FrmL2_StateLoaded);
            this.StateSaving += new EventHandler<VTradePro.FrmAbstract.SatateSaveEventsArgs>(this.FrmL2_StateSaving);
            this.MouseLeave += new EventHandler(this.FrmL2_MouseLeave);
            this.ClientSize = new System.Drawing.Size(264, 638);
            this.MouseMove += new MouseEventHandler(this.FrmL2_MouseMove);
            proOmsMiddleServerIo.omsMiddleResponseEvent += new EventHandler(this.ProOmsMiddleServerIo_OmsMiddleResponseEvent);
            cmptSearch.Search += this.CmptSearch_SearchAsync;
            // Taken only after the final ClientSize is set, so later resizes can be measured
            // against 264 by 638.
            this.initClientHeight = this.ClientSize.Height;
            this.initClientWidth = this.ClientSize.Width;
            this.FormClosed += new FormClosedEventHandler(this.FrmL2_FormClosed);
            AppEvent.CmptSetEvent += new AppEvent.CmptSetEventHandller(this.AppEvent_CmptSetEvent);
        }
        #endregion

        /// <summary>
        /// Any component-setting change just forces a full repaint.
        /// </summary>
        private void AppEvent_CmptSetEvent(object cmptSetType)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Detaches the remaining app-wide and order-middle handlers so that no callbacks reach the
        /// closed form. GroupStockChange is dropped earlier, in FrmL2_FormClosing.
        /// </summary>
        private void FrmL2_FormClosed(object sender, FormClosedEventArgs e)
        {
            proOmsMiddleServerIo.omsMiddleResponseEvent -= new EventHandler(this.ProOmsMiddleServerIo_OmsMiddleResponseEvent);
            AppEvent.PutErrorMsgEvent -= new AppEvent.PutErrorMsgChangedHandler(this.AppEvent_PutErrorMsgEvent);
            AppEvent.CmptSetEvent -= new AppEvent.CmptSetEventHandller(this.AppEvent_CmptSetEvent);
            CfgWholeSet.L2FrmStyleChanged -= this.L2FrmStyle_Changed;
        }



        #region 订单响应 only IO
        /// <summary>
        /// The sender carries the response type as a numeric string. A value that fails to parse
        /// throws, and the catch below logs it. Position changes recompute the direction badge, and
        /// cancelable-order changes only repaint.
        /// </summary>
        private void ProOmsMiddleServerIo_OmsMiddleResponseEvent(object sender, EventArgs e)
        {
            try
            {
                switch ((OmsMiddleResponseType)int.Parse(sender.ToString()))
                {
                    case OmsMiddleResponseType.UPDATE_BOSS_POSITION_STOCK://新建持仓
                    case OmsMiddleResponseType.REMOVE_BOSS_POSITION_STOCK://移除持仓
                        // The event can come from a non-UI thread. The direction is recomputed on
                        // the UI thread through Invoke, which blocks until that work ends, so the
                        // repaint that follows sees the new value.
                        if (!this.InvokeRequired)
                        {
                            this.UpdateStockCanTradeCallOrPut();
                            this.Invalidate();
                        }
                        else
                        {
                            this.Invoke(new Action(() =>
                            {
                                this.UpdateStockCanTradeCallOrPut();

                                return;
                            }));
                            this.Invalidate();
                        }
                        break;
                    case OmsMiddleResponseType.UPDATE_BOSS_CAN_CANCEL_STOCK://可撤挂单
                        this.Invalidate();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"处理沽空标识异常:{ex}");
            }
        }
        #endregion

        #region 事件处理函数 
        private void AppEvent_PutErrorMsgEvent(object sender)
        {

        }

        /// <summary>
        /// Repaints only the icon area, and only when the pointer crosses its edge. AddBackground
        /// then picks the hover bitmap from the live mouse position.
        /// </summary>
        private void FrmL2_MouseMove(object sender, MouseEventArgs e)
        {

            bool isMouseInRect = RctClothes.Contains(e.Location);
            if (isEnterRctClothes == isMouseInRect)
                return;
            isEnterRctClothes = isMouseInRect;
            Invalidate(RctClothes);
        }

        private void FrmL2_MouseLeave(Object sender, EventArgs e)
        {
            // Builds a rectangle from the form's Location and client size and compares it with the
            // screen cursor. Focus is cleared only when the cursor is outside it.
            Rectangle rectangle = new Rectangle(Location.X, Location.Y, Location.X + ClientRectangle.Width, Location.Y + ClientRectangle.Height);
            if (!rectangle.Contains(Control.MousePosition))
            {
                ActiveControl = null;
            }
        }

        /// <summary>
        /// Persists the visible column indices of the v2 table under "col_hsv2_buy".
        /// FrmL2_StateLoaded reads the same key back.
        /// </summary>
        private void FrmL2_StateSaving(object sender, VTradePro.FrmAbstract.SatateSaveEventsArgs e)
        {
            this.State["col_hsv2_buy"] = (object)cmptStockMain.cmptL2v2Hs.TableL2.Columns.GetVisibleColIdx(false);
        }

        private void FrmL2_StateLoaded(object sender, EventArgs e)
        {
            this.cmptStockMain.cmptL2v2Hs.TableL2.Columns.SetVisibleColIdx(this.State.GetValue<IEnumerable<int>>("col_hsv2_buy"), false);
        }

        private void FrmL2_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppEvent.GroupStockChange -= new EventHandler<GroupStockChangeEventArgs>(this.AppEvent_GroupStockChangeAsync);
            this.cmptStockMain.UnRegisterTradeEvent();
        }

        /// <summary>
        /// Acts only on events for this form's group, from another sender, with a non-empty symbol
        /// that differs from the current one. SearchAsync runs with groupChange false, so the form
        /// follows the group without raising GroupStockChange again.
        /// </summary>
        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
        {
            if (GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(this.currentSymbol) && !object.Equals(sender, this))
            {
                if (base.InvokeRequired)
                {
                    Invoke(new Action(async () =>
                    {
                        await this.SearchAsync(e.Symbol, false);
                        return;
                    }));
                }
                else
                {
                    await this.SearchAsync(e.Symbol, false);
                }
            }
        }

        /// <summary>
        /// Builds the two-row style list, hidden until the clothes icon is clicked. It then applies
        /// the stored style: L2StyleMode 0 shows the v2 component and any other value the classic
        /// one.
        /// </summary>
        private void Init()
        {
            this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.L2SfForm;
            this.listBox = new DrwListBox<Select>(this);
            this.listBox.ListSelect = new List<Select>()
            {
                new Select(0, "现代模式"),
                new Select(1, "经典模式")
            };
            this.listBox.Visible = false;
            this.listBox.StringLeft = 32;
            this.listBox.StringTop = 5;
            this.listBox.RowHeight = 26;
            this.listBox.BackColor = this.listBox.CellNormalBColor = ColorCommon.CrComboBack;
            this.listBox.CellBorderColor = ColorCommon.CrComboBorder1;
            this.listBox.Font = FontCommon.TextFont;
            this.listBox.ForeColor = FontColorCommon.CrCombox;
            this.listBox.ModalRectangle = new Rectangle(100, 100, 0, 0);
            this.listBox.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;

            // The custom drawer paints only IMAGE cells, drawing the selected bitmap on
            // ShowSelectRow and the unselected one on other rows. The empty string it returns adds
            // no text.
            this.listBox.CustomDrawCell = ((row, col, rctDrw, isSelected, g, CellType) =>
            {
                if (CellType == "IMAGE")
                {
                    if (row == this.ShowSelectRow)
                        this.bmpSelect = this.bmpSelectYes;
                    else
                        this.bmpSelect = this.bmpSelectNo;
                    // A 16-pixel square, 8 pixels from the cell's left and 5 from its top. The
                    // source rectangle takes the bitmap's top-left 16 by 16 pixels.
                    Rectangle rectangle = new Rectangle((int)((double)rctDrw.Left + 8.0), (int)rctDrw.Top + 5, 16, 16);
                    g.DrawImage(this.bmpSelect, rectangle, new Rectangle(0, 0, rectangle.Height, rectangle.Height), GraphicsUnit.Pixel);
                }
                return string.Empty;
            });
            this.listBox.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Select>>(this.listBox_CellMouseClick);
            this.BmpClothes = ProRes.icon_clothes_white;
            this.cmptFooter = new CmptFooter(this);
            this.isShowL2v2 = CfgWholeSet.Current.L2StyleMode == 0;
            this.UpdateShowCmptL2v2(isShowL2v2);
            // Keeps the form in step with later style changes. FrmL2_FormClosed removes this
            // handler.
            CfgWholeSet.L2FrmStyleChanged += this.L2FrmStyle_Changed;
        }

        private void L2FrmStyle_Changed(int obj)
        {
            bool isL2V2 = obj == 0;
            this.UpdateShowCmptL2v2(isL2V2);
        }

        /// <summary>
        /// Row 0 selects the v2 (modern) view and any other row the classic view. The list is
        /// repainted and the flag cleared even when no choice is applied.
        /// </summary>
        private void listBox_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            if (this.isCanSelectCts)
            {
                this.ShowSelectRow = e.RowIndex;
                if (this.ShowSelectRow == 0)
                {
                    UpdateShowCmptL2v2(true);
                }
                else
                {
                    UpdateShowCmptL2v2(false);
                }
            }
            this.listBox.Invalidate();
            this.isCanSelectCts = false;
        }

        /// <summary>
        /// A click on the clothes icon opens the list and arms isCanSelectCts. Any other click
        /// closes the list, keeping the flag armed only if the click fell inside the visible list,
        /// so that the cell click can still apply. The click is then passed to the position-ratio
        /// and auto-sell hit tests.
        /// </summary>
        private void FrmL2v2_MouseClick(object sender, MouseEventArgs e)
        {
            cmptStockMain.ReSetCmptL2TextBoxControl_Focus(e.Location);
            if (this.RctClothes.Contains(e.Location))
            {
                this.listBox.Visible = isCanSelectCts = true;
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
            cmptStockMain.cmptL2TbCancelList.isMounseInCancelRec = true;
            // The test area is 100 by 16 pixels from the icon's corner, so it covers both the
            // 12-pixel icon at x 190 and the label drawn at x 206.
            RectangleF roundRectF = new RectangleF(autoSellRct.X, autoSellRct.Y, 100, 16);
            if (roundRectF.Contains(e.Location))
            {
                HandelAutoSellEvent();
            }
            //重新设置输入框焦点
            cmptStockMain.ReSetCmptL2TextBoxControl_Focus(e.Location);
            this.Invalidate();
        }

        /// <summary>
        /// 仓位按钮处理
        /// </summary>
        private void HandelPositonRation(object sender, MouseEventArgs e)
        {
            try
            {
                RectangleF CloseRectF = new RectangleF(ClientRectangle.Left + 6, ClientRectangle.Bottom - 24, 40, 16);
                int step = 47;
                for (int i = 0; i < tradeDataSetCache.stockTradeSet.stockTradePositonRations.Count; i++)
                {
                    CloseRectF = new RectangleF(ClientRectangle.Left + (6 + i * step), ClientRectangle.Bottom - 24, 30, 16);
                    if (CloseRectF.Contains(e.Location))//点击到某个比例
                    {
                        // The stored ratio is a percentage, so 50 becomes 0.5.
                        double positionRation = tradeDataSetCache.stockTradeSet.stockTradePositonRations[i].positionRation / 100.0;
                        Logger.Singleton.Info($@"点击仓位:{tradeDataSetCache.stockTradeSet.stockTradePositonRations[i].positionRationDesc}");
                        Pos pos = cmptStockMain.tbPos.DataSource?.FirstOrDefault();
                        int cancelVolume = 0;
                        int posVolume = pos != null ? Math.Abs(pos.Volume) : 0;
                        if (cmptStockMain.StockCancelList != null)
                        {
                            // Pending volume is total entrusted minus total delivered over the
                            // cancelable list. For example, 300 entrusted and 100 delivered gives
                            // 200.
                            cancelVolume = Math.Abs(cmptStockMain.StockCancelList.Sum(a => a.EntrustVolume)) - Math.Abs(cmptStockMain.StockCancelList.Sum(a => a.DeliverVolume));
                        }
                        if (pos != null)
                        {
                            // Rounds down to whole lots: the (int) cast applies to the product,
                            // and then integer division and multiplication by lotSize drop any
                            // remainder. With 0.3, a 1000 position, 200 pending and lot 100:
                            // 0.3*800 = 240, then 240/100*100 = 200.
                            int volume = (int)(positionRation * (posVolume - cancelVolume)) /
                                         cmptStockMain.cmptL2TextBox.lotSize * cmptStockMain.cmptL2TextBox.lotSize;
                            cmptStockMain.cmptL2TextBox.txtOrderVolume.Text = volume.ToString();
                            cmptStockMain.cmptL2TextBox.Invalidate();
                            Logger.Singleton.Info($"根据{currentSymbol}仓位计算得出数量:{volume}={positionRation}*({posVolume}-{cancelVolume})");
                        }

                        // Flags the order panel as shown, whether or not a position existed to
                        // fill the volume.
                        if (!cmptStockMain.isFistShowOrderFrm)
                        {
                            cmptStockMain.isFistShowOrderFrm = true;
                        }
                        cmptStockMain.isShowOrderFrm = true;
                        cmptStockMain.IsOrder = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Singleton.Error($"L2处理仓位异常:{exception}");
            }
        }

        /// <summary>
        /// 处理自动卖出的点击事件
        /// </summary>
        public void HandelAutoSellEvent()
        {
            try
            {
                this.cmptStockMain.cmptL2TbCancelList.isMounseInCancelRec = false;
                if (!this.userInforService.isAutoSellOpened && !service.GetService<FrmProvision2>().Visible)
                {
                    Form frmAutosell = service.GetService<FrmProvision2>();
                    frmAutosell.StartPosition = FormStartPosition.CenterParent;
                    if (frmAutosell.ShowDialog() == DialogResult.Yes)
                    {
                        this.userInforService.SaveAutoSellStatus();
                        CurrentInfo.Instance.RefreshCancelList();
                    }
                }
                //显示自动全部卖出框
                if (this.userInforService.isAutoSellOpened)
                {
                    this.cmptStockMain.IsShowAutoSell = !this.cmptStockMain.IsShowAutoSell;
                    this.cmptStockMain.cmptL2AutoSellTextBox.IsShowAutoSell = this.cmptStockMain.IsShowAutoSell;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"处理自动卖出异常:{ex}");
            }
        }


        /// <summary>
        /// Keeps the list's check mark and the component's display mode in step. True maps to row 0
        /// and false to row 1.
        /// </summary>
        private void UpdateShowCmptL2v2(bool isShowCmptL2v2)
        {
            if (isShowCmptL2v2)
            {
                this.ShowSelectRow = 0;
            }
            else
            {
                this.ShowSelectRow = 1;
            }
            this.cmptStockMain.IsShowCmptL2v2 = isShowCmptL2v2;
        }

        /// <summary>
        /// Runs a search with group broadcast on, then refreshes the title icon.
        /// </summary>
        private async void CmptSearch_SearchAsync(object sender, StringEventArgs e)
        {
            await this.SearchAsync(e.String, true);
            this.TitleSymbolIcon();
        }

        /// <summary>
        /// Returns false when the symbol is unknown, when the lookup throws, or after handing a
        /// type-11000 symbol to a futures form and closing this one. An empty symbol does nothing
        /// and returns true. A later exception is logged and gives false.
        /// </summary>
        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            SymbolInfo symbolInfo;
            List<SymbolInfo> source;
            bool bRet = false;
            try
            {
                if (!string.IsNullOrEmpty(symbol))
                {
                    try
                    {
                        symbolInfo = this.symbolDataService.SymbolInfos.FirstOrDefault((Func<SymbolInfo, bool>)(x => x.Symbol == symbol));
                        if (symbolInfo == null)
                        {
                            return false;
                        }
                        CodeType newCodeType = (CodeType)11000;
                       
                        // Only these three type codes pass through to CodeType by their value.
                        // Every other code sets the order boxes to the futures type code 11000.
                        switch (symbolInfo.SymbolType.Code)
                        {
                            case 10000:
                            case 10002:
                            case 10004:
                                newCodeType = (CodeType)symbolInfo.SymbolType.Code;
                                break;
                            default:
                                newCodeType = (CodeType)11000;
                                break;
                        }
                        this.cmptStockMain.cmptL2TextBox.codeType = newCodeType;
                        this.cmptStockMain.cmptL2AutoSellTextBox.codeType = newCodeType;
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Error("搜索合约：" + symbol + "错误.", ex);
                        return false;
                    }
                    // Stored uppercase, so putStockCodeDic, the order-middle caches and the change
                    // check below all use that case, while the search box and Desc keep the text
                    // as typed.
                    this.currentSymbol = symbol.ToUpper();

                    this.UpdateStockCanTradeCallOrPut();
                    if (this.symbolDataService.putStockCodeDic.ContainsKey(this.currentSymbol))
                    {
                        this.isHavePutPool = true;
                    }
                    else
                    {
                        this.isHavePutPool = false;
                    }
                    this.Desc = symbol;
                    this.Model.Code = symbol;
                    this.InvokeControlValue(() =>
                    {
                        this.cmptSearch.TextSearch.Text = symbol;
                    });
                    // Substring match against the search data. It only gates the futures check
                    // below; the type code itself comes from the exact match.
                    source = this.cmptSearch.DataSource.Where(s => s.Symbol.Contains(symbol)).ToList();
                    if (source != null && source.Count() > 0)
                    {
                        // Taken from the symbol that exactly matches the search text.
                        this.SymbolTypeCode = symbolInfo.SymbolType.Code;                        
                        if (this.SymbolTypeCode == 11000)
                        {
                            // Futures symbols are not shown here: a futures form is opened for the
                            // symbol, the group is told if asked, and this form closes.
                            await this.SwitchAsync(SwitchableFrom.FormSpecies.Futures, this.currentSymbol, false);
                            if (groupChange)
                                AppEvent.OnGroupStockChange((object)this, new GroupStockChangeEventArgs(this.GroupId, this.currentSymbol));
                            this.Close();
                            return false;
                        }
                    }
                    // On a real symbol change it hides the auto-sell box and clears the cancel
                    // list, so that nothing from the previous symbol carries over before the
                    // component searches.
                    if (string.IsNullOrEmpty(this.cmptStockMain.currentSymbol) || !this.cmptStockMain.currentSymbol.Equals(this.currentSymbol))
                    {
                        this.cmptStockMain.IsShowAutoSell = false;
                        this.cmptStockMain.cmptL2AutoSellTextBox.IsShowAutoSell = false;
                        this.cmptStockMain.currentSymbol = this.currentSymbol;
                        this.cmptStockMain.cmptL2TbCancelList.ClearControl();
                    }
                    this.cmptStockMain.Search();
                    if (groupChange)
                        AppEvent.OnGroupStockChange((object)this, new GroupStockChangeEventArgs(this.GroupId, this.currentSymbol));
                    this.Invalidate(TitleRect);
                    this.Invalidate();
                }
                bRet = true;
            }
            catch (Exception e)
            {                
                Logger.Singleton.Info("L2搜索异常" + e?.ToString());
            }
            return bRet;



        }

        /// <summary>
        /// Position cache first: a positive longQty means long and a negative one short. A zero
        /// quantity or no position falls through to the cancelable-order cache, where side 1 means
        /// long and side 4 means short. Anything else gives None. With no symbol the old value is
        /// kept.
        /// </summary>
        private void UpdateStockCanTradeCallOrPut()
        {
            if (string.IsNullOrEmpty(this.currentSymbol))
            {
                return;
            }
            BossPositionStock bossPositionStock;
            if (this.proOmsMiddleDataCacheServer.bossPositionStockCache.GetBossPositionStocksDic().TryGetValue(this.currentSymbol, out bossPositionStock))
            {
                if (bossPositionStock.longQty > 0)
                {
                    this.bossCanTradeDirection = BossCanTradeDirection.call;
                    return;
                }
                if (bossPositionStock.longQty < 0)
                {
                    this.bossCanTradeDirection = BossCanTradeDirection.put;
                    return;
                }
            }
            BossCanCancelStock bossCanCancelStock;
            if (this.proOmsMiddleDataCacheServer.bossCanCancelStockCache.GetBossCanCancelStocksDic().TryGetValue(this.currentSymbol, out bossCanCancelStock))
            {
                if (bossCanCancelStock.side == 1)
                {
                    this.bossCanTradeDirection = BossCanTradeDirection.call;
                    return;
                }
                if (bossCanCancelStock.side == 4)
                {
                    this.bossCanTradeDirection = BossCanTradeDirection.put;
                    return;
                }
            }
            this.bossCanTradeDirection = BossCanTradeDirection.None;
        }

        /// <summary>
        /// Paints in order: the put-pool and direction badges, the search bar, the style icon, the
        /// main component, the style list above it, the footer, and then the auto-sell toggle. Each
        /// paint also records RctClothes, RctListBox and autoSellRct for the click handlers.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            if (this.isHavePutPool)
            {
                // Holds the badge 74 pixels from the left at the starting width of 264 (132 - 58)
                // and moves it with the centre. At a width of 364 it sits at 124.
                int letfPostion90 = this.ClientRectangle.Width / 2 - (this.initClientWidth / 2 - 74);

                using (SolidBrush brush92 = new SolidBrush(ColorTranslator.FromHtml("#3FB776")))
                {
                    g.FillRectangle(brush92, new Rectangle(letfPostion90, ClientRectangle.Top + 7, 16, 12));
                }
                using (SolidBrush brush93 = new SolidBrush(Color.White))
                {
                    g.DrawString("沽", FontCommon.TextFontSmallBold, brush93, new Point(letfPostion90 + 1, ClientRectangle.Top + 5));
                }

                // The direction badge sits 24 pixels left of the put badge and appears only when
                // closePutLogo is 0.
                if (this.proOmsMiddleServerIo.omsMiddleConfig.closePutLogo == 0)
                {
                    switch (this.bossCanTradeDirection)
                    {
                        case BossCanTradeDirection.call:
                            letfPostion90 = this.ClientRectangle.Width / 2 - (this.initClientWidth / 2 - 50);
                            using (SolidBrush brush94 = new SolidBrush(Color.Red))
                            {
                                g.FillRectangle(brush94, new Rectangle(letfPostion90, ClientRectangle.Top + 7, 16, 12));
                            }
                            using (SolidBrush brush95 = new SolidBrush(Color.White))
                            {
                                g.DrawString("多", FontCommon.TextFontSmallBold, brush95, new Point(letfPostion90 + 1, ClientRectangle.Top + 5));
                            }
                            break;
                        case BossCanTradeDirection.put:
                            letfPostion90 = this.ClientRectangle.Width / 2 - (this.initClientWidth / 2 - 50);
                            using (SolidBrush brush96 = new SolidBrush(ColorTranslator.FromHtml("#3FB776")))
                            {
                                g.FillRectangle(brush96, new Rectangle(letfPostion90, ClientRectangle.Top + 7, 16, 12));
                            }
                            using (SolidBrush brush97 = new SolidBrush(Color.White))
                            {
                                g.DrawString("空", FontCommon.TextFontSmallBold, brush97, new Point(letfPostion90 + 1, ClientRectangle.Top + 5));
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            Rectangle rctTitle = new Rectangle
            {
                X = 4,
                Y = RectCommon.ContentY,
                Width = this.ClientRectangle.Width - 2 * 4,
                Height = 34
            };
            this.cmptSearch.Draw(g, new Rectangle(rctTitle.X + 6, rctTitle.Top + 4, this.ClientRectangle.Right - 17, 18));
            this.RctClothes = new Rectangle(rctTitle.Right - 28, rctTitle.Top + 9, 16, 16);
            // The hover bitmap is used only while the list is not armed. Otherwise BmpClothes
            // shows the blue or white state set by the last click.
            Bitmap clothesBitmap = isCanSelectCts == false && this.RctClothes.Contains(PointToClient(Control.MousePosition)) ? ProRes.icon_clothes_mov : BmpClothes;
            g.DrawImage(clothesBitmap, this.RctClothes);
            this.cmptStockMain.Draw(g, ClientRectangle);
            // Fixed 96 by 52 box near the right edge, which fits the two 26-pixel rows.
            this.RctListBox = new Rectangle(ClientRectangle.Right - 91 - 20, ClientRectangle.Top + 58, 96, 52);
            this.listBox.Draw(g, this.RctListBox);

            // Fills the 26-pixel footer band with the form colour before the footer or the ratio
            // labels are drawn over it.
            using (SolidBrush footBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(footBrush, new Rectangle(0, base.ClientRectangle.Bottom - 27, base.ClientRectangle.Width, 26));
            }

            // Without configured ratios the standard footer is drawn. Otherwise each ratio label
            // is placed 47 pixels after the previous one, the same step HandelPositonRation uses
            // for hit-testing.
            if (!tradeDataSetCache.stockTradeSet.haveSetPositionRation)
            {
                this.cmptFooter.Draw(g, new Rectangle(0, base.ClientRectangle.Bottom - 27, base.ClientRectangle.Width, 26));
            }
            else
            {
                int left = 6;
                foreach (StockTradePositonRation curTradePositonRation in tradeDataSetCache.stockTradeSet.stockTradePositonRations)
                {
                    using (SolidBrush brush99 = new SolidBrush(Color.White))
                    {
                        g.DrawString(curTradePositonRation.positionRationDesc, FontCommon.MsgTextFont, brush99, new Point(ClientRectangle.Left + left, ClientRectangle.Bottom - 24));
                    }
                    left += 47;
                }
            }


            // Recomputed every paint, so the click test in FrmL2v2_MouseClick follows the current
            // footer position.
            this.autoSellRct = new Rectangle(190, base.ClientRectangle.Bottom - 20, 12, 12);
            if (this.cmptStockMain.IsShowAutoSell)
            {
                g.DrawImage(ProRes.icon_32_autosell_select, autoSellRct);
                using (SolidBrush brush100 = new SolidBrush(ColorCommon.CrTableSelected))
                {
                    g.DrawString("自动卖出", FontCommon.ChartTextFont, brush100, new Point(206, base.ClientRectangle.Bottom - 22));
                }
            }
            else
            {
                g.DrawImage(ProRes.icon_32_autosell, autoSellRct);
                using (SolidBrush brush101 = new SolidBrush(Style.Color_9FA5BB))
                {
                    g.DrawString("自动卖出", FontCommon.ChartTextFont, brush101, new Point(206, base.ClientRectangle.Bottom - 22));
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer container when disposing managed resources, then defers to the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = (IContainer)new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = nameof(FrmL2Sf);
        }

        #endregion
    }
}
