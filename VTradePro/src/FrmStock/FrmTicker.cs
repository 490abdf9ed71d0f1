/*
 * Shows a filtered time-and-sales tape for HK symbols and marks buy or sell runs. Search
 * subscribes through HsMarket to TOS messages for the symbols in FrmSetParam2. ReceiveTos, the
 * market callback, drops trades smaller than the minimum volume from FrmSetParam1 and appends the
 * rest to a bounded queue. A long-running ShowTicker loop drains that queue and keeps a last-trade
 * record per symbol. AnalyzeTicker and HandleNoFlagTicker give each trade a flag and pass it to
 * the component's TosSource when the matching menu option is on. Mouse handlers toggle menus and
 * pause refresh while scrolling, FrmTickerSet edits both settings, and closing stops the loop and
 * unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core;
using VTradePro.FrmAbstract;
using VTradePro.UI.Component;
using GALMEZA.Service.Market.StockMarket;
using System.Threading;
using System.Threading.Tasks;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.Service.Market;
using System.ComponentModel.Design;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.UI.Core.Resources;
using UI.Style.Common;

namespace VTradePro.FrmStock
{
    public class FrmTicker : StatefulFrom, IModule
    {
        /// <summary>
        /// Shared market instance used for both SubscribeMsg and UnsubscribMsg.
        /// </summary>
        private HsMarket market = HsMarket.Instance;
        private readonly IServiceProvider service;
        private CmptTicker cmptTicker;
        /// <summary>
        /// Hand-off between the market callback (producer) and ShowTicker (consumer); ReceiveTos
        /// trims it to roughly 501 items.
        /// </summary>
        private ConcurrentQueue<Ticker> TosDataSource;
        /// <summary>
        /// Returned by SubscribeMsg, passed back on the next subscribe and handed to UnsubscribMsg
        /// when the form closes.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        /// <summary>
        /// Raw symbol text used by ReceiveTos for substring matching of incoming messages.
        /// </summary>
        private string symbols;
        /// <summary>
        /// Last trade state per symbol. Entries are only created for a symbol's first Buy or Sell
        /// trade.
        /// </summary>
        private ConcurrentDictionary<string, TickerLastPrice> tickerLastPriceDic = new ConcurrentDictionary<string, TickerLastPrice>();
        private System.Threading.Timer timer;
        /// <summary>
        /// Trades below this size are dropped. At 0 every parseable size passes.
        /// </summary>
        private int tickerMinVolume = 0;
        /// <summary>
        /// Last subscribed symbol text; Search skips resubscribing while it is unchanged.
        /// </summary>
        private string haveSubsymbols;
        /// <summary>
        /// When false the consumer loop stops dequeuing and redrawing. The mouse wheel over the
        /// table clears it and MouseLeave sets it again.
        /// </summary>
        private bool startRefrushTicker = true;
        /// <summary>
        /// Written on the UI thread in FormClosed and read by the consumer loop, hence volatile.
        /// </summary>
        private volatile bool tickerClosed;
        private IContainer components;

        public FrmTicker(IServiceProvider service)
        {
            InitializeComponent();

            this.service = service;
            cmptTicker = new CmptTicker(this);
            cmptTicker.BackColor = Style.BackColorProperty.GetValue<Color>(typeof(DefForm));
            BackColor = Style.BackColorProperty.GetValue<Color>(typeof(DefForm));
            // ORs WS_POPUP into the existing style bits instead of replacing them.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);

            Desc = FormName = Name = "Ticker";
            ClientSize = new System.Drawing.Size(230, 416);
            IConImage = App_Code.Resources.ProRes.icon_Ticker;
            Icon = Icon.FromHandle(App_Code.Resources.ProRes.icon_Ticker.GetHicon());
            Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.TickerForm;

            TosDataSource = new ConcurrentQueue<Ticker>();
            MouseMove += FrmTos_MouseMove;
            MouseLeave += FrmTos_MouseLeave;
            MouseWheel += FrmTicker_MouseWheel;
            MouseClick += FrmTicker_MouseClick;
            FormClosed += FrmTicker_FormClosed;
            cmptTicker.listBoxSet.CellMouseClick += new EventHandler<TableCellMouseClickEventArgs<Select>>(listBoxSet_CellMouseClick);
            // The consumer loop runs until the form is closed. It gets its own long-running
            // thread and keeps polling the queue from there.
            Task.Factory.StartNew(ShowTicker, TaskCreationOptions.LongRunning);
        }

        protected override void OnShown(EventArgs e)
        {
            // The minimum volume is loaded before subscribing, so the first messages are already
            // filtered.
            UnitConvert.ConvertToInt(FrmSetParam1, out tickerMinVolume);
            Search();
            base.OnShown(e);
        }

        #region 点击事件

        void listBoxSet_CellMouseClick(object sender, TableCellMouseClickEventArgs<Select> e)
        {
            if (!cmptTicker.listBoxSet.Visible)
                return;
            // Each click builds a new settings window from the service provider and pre-fills it
            // from the saved parameters.
            FrmTickerSet frmTickerSet = service.GetService<FrmTickerSet>();
            frmTickerSet.tickerVolume.Text = FrmSetParam1;
            frmTickerSet.txtSymbols.Text = FrmSetParam2;
            // The confirm handler re-parses the volume and stores the normalised number back, so "
            // 500 " is saved as "500". It also stores the trimmed symbols, lets Search resubscribe
            // only if they changed, and closes the window.
            frmTickerSet.button.Click += (s, f) =>
              {
                  var volume = frmTickerSet.tickerVolume.Text.Trim();
                  UnitConvert.ConvertToInt(volume, out tickerMinVolume);
                  FrmSetParam1 = tickerMinVolume.ToString();
                  FrmSetParam2 = frmTickerSet.txtSymbols.Text.Trim();
                  Search();
                  frmTickerSet.Close();
              };
            frmTickerSet.Show();
        }
        private void FrmTicker_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Set before unsubscribing so the consumer loop leaves at its next check.
            tickerClosed = true;
            market.UnsubscribMsg(tosSubscribeResult);
        }

        private void FrmTicker_MouseClick(object sender, MouseEventArgs e)
        {
            // Click bands by height: above 38 is the header, where a right-click opens the
            // settings menu. From 38 up to 58 both menus close. From 58 down is the tape area.
            if (e.Location.Y < 38)
            {
                cmptTicker.listBox.Visible = false;
                if (e.Button == MouseButtons.Right)
                {
                    cmptTicker.listBoxSet.Visible = true;
                }
            }
            else if (e.Location.Y < 58)
            {
                cmptTicker.listBox.Visible = false;
                cmptTicker.listBoxSet.Visible = false;
            }
            else
            {
                cmptTicker.listBoxSet.Visible = false;
                if (e.Button == MouseButtons.Right)
                {
                    cmptTicker.listBox.Visible = true;
                }
                else
                {
                    // A left-click outside the open menu's rectangle closes it; a click inside
                    // leaves it open for its own handler.
                    if (cmptTicker.listBox.Visible && !cmptTicker.listBoxRectangle.Contains(e.Location))
                        cmptTicker.listBox.Visible = false;
                }
            }
        }

        private void FrmTicker_MouseWheel(object sender, MouseEventArgs e)
        {
            // Pausing here keeps the consumer loop from calling ResetAll while the user scrolls;
            // refresh resumes on MouseLeave.
            if (cmptTicker.ClientRectangle.Contains(e.Location))
                startRefrushTicker = false;
        }

        private void FrmTos_MouseLeave(object sender, EventArgs e)
        {
            if (cmptTicker.DrwTbTos.ShowScrollBar)
            {
                cmptTicker.DrwTbTos.ShowScrollBar = false;
                cmptTicker.DrwTbTos.ResetTable();
            }
            startRefrushTicker = true;
        }

        private void FrmTos_MouseMove(object sender, MouseEventArgs e)
        {
            if (cmptTicker.ClientRectangle.Contains(e.Location) && !cmptTicker.DrwTbTos.ShowScrollBar)
            {
                cmptTicker.DrwTbTos.ShowScrollBar = true;
                cmptTicker.DrwTbTos.ResetTable();
            }
        }
        #endregion

        /// <summary>订阅股票代码</summary>
        public void Search()
        {
            // Returns early for an empty symbol list or one already subscribed. The previous
            // certificate is passed in when subscribing again.
            symbols = FrmSetParam2;
            if (string.IsNullOrEmpty(symbols))
                return;

            if (symbols.Equals(haveSubsymbols))
                return;

            haveSubsymbols = symbols;

            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOS, tosSubscribeResult);
        }

        public void ReceiveTos(object tos, object obj2)
        {
            if (string.IsNullOrEmpty(symbols))
                return;
            List<Tos> tosParamList = tos as List<Tos>;
            // The symbol is the first five characters of the message key, so "00700.HK" gives
            // "00700". Matching uses Contains on the raw list text, so "00700.HK,09988.HK" accepts
            // it.
            var tosSymbol = obj2.ToString().Substring(0, 5);
            if (symbols.Contains(tosSymbol))
            {
                foreach (var item in tosParamList)
                {
                    int size;
                    // A trade is kept when its size does not parse or is at least the minimum.
                    // With a minimum of 500, "300" is dropped, "800" is kept, and a non-numeric
                    // size is kept.
                    if (!UnitConvert.ConvertToInt(item.Size, out size) || size >= tickerMinVolume)
                    {
                        Ticker ticker = new Ticker(tosSymbol, item.Price, item.Size, item.Mmid, item.Time, item.Side, item.TrdType);
                        // Once more than 500 items are queued, the oldest is dropped before each
                        // append, so the backlog stays near 501 and old trades give way to new
                        // ones.
                        if (TosDataSource.Count > 500)
                        {
                            Ticker ticker1;
                            TosDataSource.TryDequeue(out ticker1);
                        }
                        TosDataSource.Enqueue(ticker);
                    }
                }
            }
        }

        private async void ShowTicker()
        {
            // Sleeps 100 ms while paused and 50 ms when the queue is empty. After each handled
            // trade or empty wait, it asks the component to redraw with ResetAll.
            while (!tickerClosed)
            {
                if (startRefrushTicker)
                {
                    Ticker ticker;
                    if (TosDataSource.TryDequeue(out ticker))
                    {
                        float price;
                        // A trade whose price does not parse or is not positive is skipped, and
                        // ResetAll is not called for that pass.
                        if (!float.TryParse(ticker.Price, out price) || price <= 0) continue;
                        TickerLastPrice tickerLastPrice;
                        if (tickerLastPriceDic.TryGetValue(ticker.Symbol, out tickerLastPrice))
                        {
                            AnalyzeTicker(ticker, price, tickerLastPrice);
                        }
                        else
                        {

                            // A zero price and a back-dated time give a fresh baseline. Its
                            // Unknown side never equals Buy or Sell, so a symbol's first Buy or
                            // Sell trade always goes through HandleNoFlagTicker with flag 0.
                            tickerLastPrice = new TickerLastPrice() { lastPrice = 0, side = Side.Unknown, lastTime = DateTime.Now.AddHours(-2) };
                            AnalyzeTicker(ticker, price, tickerLastPrice);
                            // Unknown-side trades create no entry, so the symbol's next trade
                            // starts from a fresh baseline again.
                            if (ticker.Side == Side.Buy || ticker.Side == Side.Sell)
                            {
                                // The record added here has already been filled by
                                // MapTickerToTickerLast inside AnalyzeTicker.
                                tickerLastPriceDic.TryAdd(ticker.Symbol, tickerLastPrice);
                            }
                        }
                    }
                    else
                    {
                        await Task.Delay(50);
                    }
                    if (tickerClosed) break;
                    cmptTicker.ResetAll();
                }
                else
                {
                    await Task.Delay(100);
                }
            }

        }

        private void AnalyzeTicker(Ticker ticker, float price, TickerLastPrice tickerLastPrice)
        {
            // A trade continues a run only if it has the same side as the last recorded trade and
            // comes within 2 seconds of it. The window counts from the previous trade, not from
            // the start of the run.
            DateTime tickerTime = DateTime.Parse(ticker.Time);
            if (tickerLastPrice.side == ticker.Side && (tickerTime - tickerLastPrice.lastTime).TotalSeconds <= 2)
            {
                switch (ticker.Side)
                {
                    // Buys get flag 1 if the previous trade already had flag 1 or the price rose
                    // above a positive last price. Example: a Buy at 10.00 at 10:00:00 has flag 0,
                    // a Buy at 10.02 at 10:00:01 gets 1, a Buy at 10.02 at 10:00:02 keeps 1, and a
                    // Buy at 10:00:05 drops back to 0.
                    case Side.Buy:
                        {
                            {
                                if (tickerLastPrice.flag == 1)
                                {
                                    ticker.Flag = 1;
                                    MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                                    // Flagged trades update the baseline either way but are only
                                    // shown when menu option 2 is on.
                                    if (cmptTicker.listBox.ListSelect[2].isShowImage)
                                        cmptTicker.TosSource.Enqueue(ticker);
                                }
                                else if (tickerLastPrice.lastPrice > 0 && price > tickerLastPrice.lastPrice)
                                {
                                    ticker.Flag = 1;
                                    MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                                    if (cmptTicker.listBox.ListSelect[2].isShowImage)
                                        cmptTicker.TosSource.Enqueue(ticker);
                                }
                                else
                                {
                                    HandleNoFlagTicker(ticker, price, tickerTime, tickerLastPrice);
                                }
                            }
                        }
                        break;
                    case Side.Sell:
                        {
                            {
                                // Mirrors the buy case: flag 2 continues a falling run or starts
                                // one when the price is below a positive last price.
                                if (tickerLastPrice.flag == 2)
                                {
                                    ticker.Flag = 2;
                                    MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                                    if (cmptTicker.listBox.ListSelect[2].isShowImage)
                                        cmptTicker.TosSource.Enqueue(ticker);
                                }
                                else if (tickerLastPrice.lastPrice > 0 && price < tickerLastPrice.lastPrice)
                                {
                                    ticker.Flag = 2;
                                    MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                                    if (cmptTicker.listBox.ListSelect[2].isShowImage)
                                        cmptTicker.TosSource.Enqueue(ticker);
                                }
                                else
                                {
                                    HandleNoFlagTicker(ticker, price, tickerTime, tickerLastPrice);
                                }
                            }
                        }
                        break;
                    // Unknown-side trades are only shown when option 3 is on and never change the
                    // baseline.
                    case Side.Unknown:// Side.Trade
                        {
                            if (cmptTicker.listBox.ListSelect[3].isShowImage)
                                cmptTicker.TosSource.Enqueue(ticker);
                        }
                        break;
                }
            }
            else
            {
                HandleNoFlagTicker(ticker, price, tickerTime, tickerLastPrice);
            }
        }

        /// <summary>
        /// Buys and sells become a new baseline with flag 0, ending any run. Option 0 controls
        /// whether plain buys are shown and option 1 plain sells. Unknown trades only pass through
        /// option 3.
        /// </summary>
        private void HandleNoFlagTicker(Ticker ticker, float price, DateTime tickerTime, TickerLastPrice tickerLastPrice)
        {
            switch (ticker.Side)
            {
                case Side.Buy:
                    {
                        ticker.Flag = 0;
                        MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                        if (cmptTicker.listBox.ListSelect[0].isShowImage)
                            cmptTicker.TosSource.Enqueue(ticker);
                    }
                    break;
                case Side.Sell:
                    {
                        ticker.Flag = 0;
                        MapTickerToTickerLast(ticker, price, tickerTime, tickerLastPrice);
                        if (cmptTicker.listBox.ListSelect[1].isShowImage)
                            cmptTicker.TosSource.Enqueue(ticker);
                    }
                    break;
                case Side.Unknown:// Side.Trade
                    {
                        if (cmptTicker.listBox.ListSelect[3].isShowImage)
                            cmptTicker.TosSource.Enqueue(ticker);
                    }
                    break;
            }
        }

        private void MapTickerToTickerLast(Ticker ticker, float price, DateTime tickerTime, TickerLastPrice tickerLastPrice)
        {
            // Stores this trade as the baseline that AnalyzeTicker compares the symbol's next
            // trade against.
            tickerLastPrice.side = ticker.Side;
            tickerLastPrice.lastTime = tickerTime;
            tickerLastPrice.lastPrice = price;
            tickerLastPrice.flag = ticker.Flag;
        }

        protected override void AddBackground(Graphics g)
        {
            // The table is inset 2 px at each side, starts at y 38 and leaves 20 px below. At
            // 230x416 this gives Rectangle(2, 38, 226, 358).
            cmptTicker.Draw(g, new Rectangle(2, 38, ClientSize.Width - 4, ClientSize.Height - 58));
        }

        public void Draw(Graphics g, Rectangle rect)
        { }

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
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "Ticker";
        }
    }

    /// <summary>
    /// Settings popup with a minimum-volume box, a symbols box and a confirm button; FrmTicker
    /// fills the fields and attaches the button's Click handler.
    /// </summary>
    public class FrmTickerSet : NoBorderForm
    {
        public GALMEZA.UI.Core.Controls.DefTextBox tickerVolume;
        public GALMEZA.UI.Core.Controls.DrwButton button;
        public System.Windows.Forms.RichTextBox txtSymbols;
        private IContainer components;

        public FrmTickerSet()
        {

            InitializeComponent();

            Icon = Icon.FromHandle(CoreRes.icon_popFrm.GetHicon());
            MinimizeBox = false;
            ClientSize = new Size(224, 255);
            StartPosition = FormStartPosition.CenterParent;
            Text = "";
            MinimizeBox = false;
            MaximizeBox = false;

            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);

            DescBackColor = Color.Empty;
            Init();
        }

        private void Init()
        {
            tickerVolume = new GALMEZA.UI.Core.Controls.DefTextBox();
            InitTextBox(tickerVolume);
            tickerVolume.PlaceHolder = "";
            tickerVolume.Font = FontCommon.DefTextBoxFont;
            tickerVolume.TabIndex = 2;

            Controls.Add(tickerVolume);

            txtSymbols = new RichTextBox
            {
                Font = FontCommon.MsgTextFont,
                Location = new Point(9, 110),
                Size = new Size(206, 100),
                Multiline = true,
                WordWrap = true,//自动换行 
                ScrollBars = RichTextBoxScrollBars.Vertical,
                BackColor = Style.CmptBack,
                ForeColor = Color.White
            };
            txtSymbols.BorderStyle = BorderStyle.None;
            Controls.Add(txtSymbols);

            button = new GALMEZA.UI.Core.Controls.DrwButton(this) { Text = "确认" };
        }

        /// <summary>
        /// Presses on the confirm button are kept from the base NoBorderForm mouse-down handling;
        /// presses elsewhere reach it as usual.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!button.ClientRectangle.Contains(e.Location))
                base.OnMouseDown(e);
        }

        #region 绘制

        private void InitTextBox(GALMEZA.UI.Core.Controls.DefTextBox txt)
        {
            txt.BackColor = Color.White;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Left | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Top | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Right | GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.Bottom;
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.BorderColor = ColorCommon.CrComboBorder2;
        }
        /// <summary>
        /// Labels and the volume box are painted by hand. The box sits at (100,45,100,22), beside
        /// its label at y 47, while the symbols RichTextBox is a real child control at y 110.
        /// </summary>
        protected override void AddBackground(Graphics g)
        {
            using (SolidBrush brush = new SolidBrush(Style.CmptHeaderFore))
            {
                g.DrawString("最小数量设置:", Font, brush,
                     new RectangleF(10, 47, 100, 20), StringFormats.MiddleLeft);

                g.DrawString("股票编辑(示例:00700.HK,09988.HK)", Font, brush,
                     new RectangleF(10, 79, 220, 20), StringFormats.MiddleLeft);
            }

            Rectangle tickerVolumeRect = new Rectangle(100, 45, 100, 22);
            tickerVolume.Draw(tickerVolumeRect);

            // Places the confirm button using the right edge Width − 10 and a vertical position of
            // 220, just below the symbols box.
            GALMEZA.UI.Core.Style.DrawButtonsForMessage(g, ClientRectangle.Width - 10, 220, button);
        }
        #endregion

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
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "FrmTickerSet";
        }
    }
}
