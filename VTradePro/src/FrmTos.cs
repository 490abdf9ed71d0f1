/*
 * Shows a live list of trade prints for one Hong Kong stock symbol, with a search bar, a print
 * table and a footer drawn onto the form. A search, from the bar or from a group-wide symbol
 * change, looks the symbol up in the symbol data service. Symbols whose type code is 11000 or more
 * go to a Futures form and this one closes; otherwise the print queue is cleared and Search
 * requests the full list and subscribes to live and batch messages. GetTos and ReceiveTos fill one
 * ConcurrentQueue that the table component reads directly. Closing the form unhooks the shared
 * events and drops the subscriptions.
 */
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using VTradePro.FrmAbstract;
using VTradePro.UI.Component;
using static VTradePro.FrmAbstract.SwitchableFrom;
using Model = GALMEZA.Service.Model;

namespace VTradePro
{
    public class FrmTos : SwitchableFrom, ISearchableFrom
    {
        /// <summary>
        /// Owns the print table; its OverSBUnit queue and the form's TosDataSource are both filled
        /// by GetTos and ReceiveTos.
        /// </summary>
        private CmptTos cmptTos;
        /// <summary>
        /// Uppercased symbol of the last stock search; the reconnect handler and GetTos re-request
        /// with it, and it stays null until the first search.
        /// </summary>
        private string currentSymbol;
        private CmptSearchBar cmptSearch;
        private CmptFooter cmptFooter;
        private IMarketMsg market;
        /// <summary>
        /// The component is handed this same instance at construction, so every enqueue here is
        /// what the table reads.
        /// </summary>
        private ConcurrentQueue<Model.Tos> TosDataSource;
        /// <summary>
        /// The three subscription certificates are replaced on each Search and all three are
        /// released in FrmTos_FormClosed.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        private ISubscribeCert tosAfSubscribeResult;
        private ISubscribeCert tosBfSubscribeResult;
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed from StateChange when the
        /// form closes.
        /// </summary>
        private EventHandler<ConnectionState> reconnectHandler;
        private readonly ISymbolDataService symbolDataService;
        private System.ComponentModel.IContainer components;

        public override FormSpecies Species => FormSpecies.Sotck;
        public override FormDomain Domain => FormDomain.Tos;
        public override bool CanGroup => true;

        public FrmTos(ISymbolDataService symbolDataService, IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            this.symbolDataService = symbolDataService;
            InitializeComponent();
            cmptTos = new CmptTos(this);
            cmptTos.BackColor = Style.BackColorProperty.GetValue<Color>(typeof(DefForm));
            BackColor = Style.BackColorProperty.GetValue<Color>(typeof(DefForm));
            // Adds WS_POPUP to the window's existing style bits by reading the current GWL_STYLE
            // value and OR-ing the flag in.
            GALMEZA.UI.Core.Win32.SetWindowLong(base.Handle, GALMEZA.UI.Core.Win32.GWL_STYLE, GALMEZA.UI.Core.Win32.GetWindowLong(base.Handle, GALMEZA.UI.Core.Win32.GWL_STYLE) | GALMEZA.UI.Core.Win32.WS_POPUP);
            FormName = "Tos";
            // Set after InitializeComponent, so this 230x416 size replaces the 228x415 set there.
            base.ClientSize = new Size(230, 416);
            IConImage = ProRes.icon_32_tos;
            base.Icon = Icon.FromHandle(ProRes.icon_32_tos.GetHicon());
            Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.TosForm;
            TosDataSource = new ConcurrentQueue<Model.Tos>();
            // Shares the queue rather than copying it; both sides see the same prints.
            cmptTos.TosSource = TosDataSource;
            cmptSearch = new CmptSearchBar(this);
            cmptSearch.DataSource = symbolDataService.SymbolInfos;
            // Search-bar input always takes the default groupChange=true path, so a typed symbol
            // is broadcast to the rest of the group.
            cmptSearch.Search += async delegate (object s, StringEventArgs e)
            {
                await SearchAsync(e.String);
            };
            cmptFooter = new CmptFooter(this);
            market = GALMEZA.Service.Market.StockMarket.HsMarket.Instance;
            AppEvent.GroupStockChange += AppEvent_GroupStockChangeAsync;
            base.FormClosed += FrmTos_FormClosed;
            this.StateLoaded += FrmTosFutures_StateLoaded;
            this.StateSaving += FrmTosFutures_StateSaving;
            base.MouseMove += FrmTos_MouseMove;
            base.MouseLeave += FrmTos_MouseLeave;
            ((IMarketService)GALMEZA.Service.Market.StockMarket.HsMarket.Instance.requestClient).StateChange += reconnectHandler = delegate (object s, ConnectionState e)
            {
                // After a reconnect, clear the rows and re-request the full print list for the
                // current symbol. Nothing is requested before a first search.
                if (e == ConnectionState.Open && !string.IsNullOrEmpty(currentSymbol))
                {
                    while (TosDataSource.Count > 0)
                    {
                        TosDataSource.TryDequeue(out var member);
                    }
                    cmptTos.OverSBUnit.Clear();
                    market.GetMsg(GetTos, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.TOS);
                }
            };
        }

        /// <summary>
        /// The table's scroll bar is shown only while the pointer is over the table; ResetTable
        /// re-lays the rows after each toggle.
        /// </summary>
        private void FrmTos_MouseLeave(object sender, EventArgs e)
        {
            if (cmptTos.DrwTbTos.ShowScrollBar)
            {
                cmptTos.DrwTbTos.ShowScrollBar = false;
                cmptTos.DrwTbTos.ResetTable();
            }
        }

        private void FrmTos_MouseMove(object sender, MouseEventArgs e)
        {
            // The flag test keeps ResetTable from running on every mouse move, so the layout is
            // redone only when the state flips.
            if (cmptTos.ClientRectangle.Contains(e.Location) && !cmptTos.DrwTbTos.ShowScrollBar)
            {
                cmptTos.DrwTbTos.ShowScrollBar = true;
                cmptTos.DrwTbTos.ResetTable();
            }
        }

        private void FrmTosFutures_StateSaving(object sender, SatateSaveEventsArgs e)
        {
            // Saves the indexes of hidden columns under "col" so the next load can hide them
            // again.
            State["col"] = GetHideColumIndex();
        }

        private void FrmTosFutures_StateLoaded(object sender, EventArgs e)
        {
            // Passes false so the saved indexes are hidden; a non-integer-sequence value under
            // "col" reaches SetColumVisibale as null.
            SetColumVisibale(State["col"] as System.Collections.Generic.IEnumerable<int>, false);
        }

        private void FrmTos_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the handlers from the app-wide events and drops all three subscriptions, so a
            // closed window stops receiving group changes, reconnects and prints.
            AppEvent.GroupStockChange -= AppEvent_GroupStockChangeAsync;
            ((IMarketService)GALMEZA.Service.Market.StockMarket.HsMarket.Instance.requestClient).StateChange -= reconnectHandler;
            market.UnsubscribMsg(tosSubscribeResult);
            market.UnsubscribMsg(tosAfSubscribeResult);
            market.UnsubscribMsg(tosBfSubscribeResult);
        }

        protected override bool IsDock => true;

        /// <summary>
        /// Follows symbol changes from other forms in the same group, and only when the symbol is
        /// non-empty, differs from the current one and did not come from this form.
        /// </summary>
        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
        {
            if (GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(currentSymbol) && sender != this)
            {
                if (InvokeRequired)
                {
                    // Invoke moves the search onto the UI thread; groupChange=false keeps this
                    // form from raising the group event again.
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
        /// Returns true only when a stock symbol was found and loaded; unknown symbols, futures
        /// hand-offs and exceptions all return false.
        /// </summary>
        public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
        {
            try
            {
                if (!string.IsNullOrEmpty(symbol))
                {
                    InvokeControlValue(() =>
                    {
                        cmptSearch.TextSearch.Text = symbol;
                    });

                    SymbolInfo symbolInfo;

                    try
                    {
                        // Matching is exact and case-sensitive against SymbolInfos, although the
                        // stored currentSymbol is uppercased afterwards.
                        symbolInfo = symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
                        if (symbolInfo == null)
                            return false;
                    }
                    catch (Exception)
                    {
                        Logger.Singleton.Error($"搜索合约：{symbol}错误.");
                        return false;
                    }

                    if (symbolInfo == null)
                        return false;

                    currentSymbol = symbol.ToUpper();

                    // Type codes of 11000 or more switch to a Futures form; the group is told of
                    // the symbol before this form closes, and false is returned.
                    if (symbolInfo.SymbolType.Code >= 11000)
                    {
                        await SwitchAsync(FormSpecies.Futures, currentSymbol, true);
                        if (groupChange)
                        {
                            AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                        }

                        Close();
                        return false;
                    }

                    // Empties the shared queue, the component's queue and the table before new
                    // data is requested, so prints from the old symbol don't mix with the new.
                    while (TosDataSource.Count > 0)
                    {
                        TosDataSource.TryDequeue(out var member);
                    }
                    cmptTos.OverSBUnit.Clear();
                    cmptTos.ResetAll();

                    Search(symbol);

                    if (groupChange)
                    {
                        AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(GroupId, currentSymbol));
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Warn("Tos搜索错误." + ex);
            }
            return false;
        }


        /// <summary>
        /// Requests the full print list with GetTos as the callback, then subscribes ReceiveTos to
        /// the live TOS stream and the two batch streams for the same symbol.
        /// </summary>
        public void Search(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return;
            }

            market.GetMsg(GetTos, GALMEZA.Service.Model.MarketType.HK, symbol, GALMEZA.Service.Model.MsgType.TOS);

            // Each call passes the previous certificate back in and keeps the one returned, so the
            // fields always hold the latest subscriptions.
            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, symbol, GALMEZA.Service.Model.MsgType.TOS, tosSubscribeResult);

            tosAfSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, symbol, GALMEZA.Service.Model.MsgType.TOSBatchAf, tosAfSubscribeResult);

            tosBfSubscribeResult = market.SubscribeMsg(ReceiveTos, GALMEZA.Service.Model.MarketType.HK, symbol, GALMEZA.Service.Model.MsgType.TOSBatchBf, tosBfSubscribeResult);

            // The symbol is written to both Desc and the model's Code, and the title area is
            // repainted to show it.
            Desc = Model.Code = symbol;
            TitleSymbolIcon();
            Invalidate(TitleRect);
        }

        /// <summary>
        /// Callback for the full print list; a false boolean response makes it request the list
        /// again for currentSymbol and return without touching the table.
        /// </summary>
        public void GetTos(object obj, object obj2)
        {
            if (obj is bool)
            {
                bool singeStocks = (bool)obj;
                if (!singeStocks)
                {
                    market.GetMsg(GetTos, GALMEZA.Service.Model.MarketType.HK, currentSymbol, GALMEZA.Service.Model.MsgType.TOS);
                    return;
                }
            }

            (obj as Model.HqTradeData).tos.ForEach(t =>
            {
                cmptTos.OverSBUnit.Enqueue(t);
                TosDataSource.Enqueue(t);
            });

            cmptTos.ResetAll();
        }

        /// <summary>
        /// Live and batch prints arrive as a List of Tos; each is appended and the table is reset
        /// after every print.
        /// </summary>
        public void ReceiveTos(object tos, object obj2)
        {
            foreach (Model.Tos t in (System.Collections.Generic.List<Model.Tos>)tos)
            {
                // At most one item is dropped per print, so the queue settles at 501: with 501
                // queued, one is dequeued to 500 and the new print makes 501 again.
                if (TosDataSource.Count > 500)
                {
                    TosDataSource.TryDequeue(out var member);
                }
                cmptTos.OverSBUnit.Enqueue(t);
                TosDataSource.Enqueue(t);
                cmptTos.ResetAll();
            }
        }

        protected override void AddBackground(Graphics g)
        {
            cmptSearch.Draw(g, new Rectangle(
              ClientRectangle.X + ClientPadding.Left,
              32,
              ClientRectangle.Width - ClientPadding.Horizontal,
              20));

            // The table spans the form minus 2 px on each side, from y=58 down; at the 230x416
            // client size that is 226x335.
            cmptTos.Draw(g, new Rectangle(2, 58, ClientSize.Width - 4, ClientSize.Height - 81));

            // The footer is a 26 px strip anchored to the bottom edge, so it moves with resizing.
            cmptFooter.Draw(g, new Rectangle(0, ClientRectangle.Bottom - 26, ClientRectangle.Width, 26));
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        public void SetColumVisibale(System.Collections.Generic.IEnumerable<int> indexs, bool isVisibale)
        {
            cmptTos.DrwTbTos.Columns.SetVisibleColIdx(indexs, isVisibale);
        }

        public System.Collections.Generic.IEnumerable<int> GetHideColumIndex()
        {
            // Returns the indexes of columns that are not visible, the set saved into
            // State["col"].
            return cmptTos.DrwTbTos.Columns.GetVisibleColIdx(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            BackColor = SystemColors.Control;
            ClientSize = new Size(228, 415);
            MaximizeBox = false;
            MinimumSize = new Size(185, 160);
            Name = "FrmTosFutures";
            Text = "TOS";
            ResumeLayout(false);
        }
    }
}
