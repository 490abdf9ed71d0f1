/*
 * Measures ICMP round-trip time to a quote server and a trade server, each on its own background
 * thread, and shows live statistics in a borderless rounded window. Both ping loops write into
 * PingStatistics objects under _statsLock. A thread-pool timer fires every 500 ms and marshals
 * RefreshStatsUI onto the UI thread, which reads the same objects under the same lock.
 * InitDataAndUi stops pinging, disposes the timer and every control, resolves both IPs again,
 * rebuilds the UI and restarts pinging if it had been running. It runs once in the constructor and
 * again each time MarketConfigServer raises RefrashConnectNodeEvent.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.Service.VTrade;
using System;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro.App_Code.UI.Component.CmptTools;

namespace VTradePro.FrmTool
{
    public class PingDelayForm : Form
    {
        /// <summary>
        /// Per-ping timeout, also used to size how long StopPing waits on each thread.
        /// </summary>
        private const int PingTimeoutMs = 5000;
        /// <summary>
        /// Pause between pings to one host, taken in 50 ms slices so a stop request is seen within
        /// about 50 ms.
        /// </summary>
        private const int PingIntervalMs = 1000;
        private const int UiRefreshIntervalMs = 500;

        /// <summary>
        /// Holds the negated press point, which the drag code adds to the screen cursor position.
        /// </summary>
        private Point _mouseOff;
        private bool _isDragging;
        /// <summary>
        /// Both flags are volatile because the UI thread writes them and the ping threads read
        /// them.
        /// </summary>
        private volatile bool _isRunning;
        private volatile bool _stopRequested;
        /// <summary>
        /// QuoteIp keeps this default when InitQuoteIp finds no usable server, while TradeIp is
        /// always replaced in InitDataAndUi.
        /// </summary>
        private string QuoteIp = "114.114.114.114";
        private string TradeIp = "8.8.8.8";
        /// <summary>
        /// InitDataAndUi replaces these on every rebuild, and each ping thread works on the
        /// instance its lambda reads when the thread starts.
        /// </summary>
        private PingStatistics _quoteStats;
        private PingStatistics _tradeStats;
        private System.Threading.Timer _uiTimer;

        private readonly System.Collections.Generic.List<Thread> _pingThreads = new System.Collections.Generic.List<Thread>();
        /// <summary>
        /// Guards every read and write of both stats objects across the ping threads and the UI
        /// refresh.
        /// </summary>
        private readonly object _statsLock = new object();

        private Button _btnStart;
        private Label _lblQuoteRtt, _lblQuoteAvg, _lblQuoteMin, _lblQuoteMax, _lblQuoteLoss, _lblQuoteSent;
        private Label _lblTradeRtt, _lblTradeAvg, _lblTradeMin, _lblTradeMax, _lblTradeLoss, _lblTradeSent;

        private System.ComponentModel.IContainer components;

        MarketConfigServer marketConfigServer = MarketConfigServer.Instance;
        HsTradeClient hsTradeClient = HsTradeClient.Instance;
        GlobolConfigServer globolConfigServer = GlobolConfigServer.Instance;

        public PingDelayForm()
        {
            InitializeComponent();
            InitDataAndUi();
            // Subscribes after the first build, and Dispose removes the handler from the
            // singleton's event.
            MarketConfigServer.Instance.RefrashConnectNodeEvent += RefrashConnectNodeEvent;
        }

        private void RefrashConnectNodeEvent(object sender, EventArgs e)
        {
            // The event may come from a non-UI thread, so the rebuild is marshalled with a
            // synchronous Invoke.
            if (this.InvokeRequired)
                this.Invoke(new Action(() => InitDataAndUi()));
            else
                InitDataAndUi();
        }

        private void InitDataAndUi()
        {
            try
            {
                // Captured before StopPing, because StopPing clears _isRunning.
                bool wasRunning = _isRunning;
                // StopPing can block this thread for up to 6.5 s per live ping thread while it
                // joins them.
                StopPing();
                if (_uiTimer != null)
                {
                    _uiTimer.Dispose();
                    _uiTimer = null;
                }
                // Disposing a control removes it from Controls, so index 0 is disposed until the
                // collection is empty; Clear alone would not dispose them.
                while (this.Controls.Count > 0)
                    this.Controls[0].Dispose();
                InitQuoteIp();
                _quoteStats = new PingStatistics("行情", QuoteIp);
                // An exception here or at any later step ends the rebuild at that point and is
                // only logged.
                TradeIp = hsTradeClient.addressHouseTrade.Address.ToString();
                _tradeStats = new PingStatistics("交易", TradeIp);
                InitDialogUI();
                InitUiTimer();
                // Restarts with the freshly created stats objects and IPs.
                if (wasRunning) StartPing();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("初始化 PingDelayForm 失败", ex);
            }
        }

        private void InitQuoteIp()
        {
            try
            {
                var server = GALMEZA.Service.Market.StockMarket.ClientImpl.MarketConfigServer.Instance.minDelayServers
                    .Where(a => a.serverCode.Equals("pro-pc-hq-push-socket"))
                    .FirstOrDefault();

                // When no matching server exists, its urls are null or no endpoint resolves, the
                // previous QuoteIp stays in use.
                if (server != null && server.urls != null)
                {
                    var ep = MarketConfig.GetIPEndPoint(server);
                    if (ep != null)
                    {
                        QuoteIp = ep.Address.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("获取行情服务器IP失败，使用默认IP进行Ping监控", ex);
            }
        }

        private void InitDialogUI()
        {
            this.Size = new Size(900, 550);
            this.BackColor = Color.FromArgb(32, 39, 56);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.DoubleBuffered = true;

            // These handlers drive the manual drag of the borderless window.
            this.MouseDown += Form_MouseDown;
            this.MouseMove += Form_MouseMove;
            this.MouseUp += Form_MouseUp;

            BuildHeader();
            // The subtitle shows an endpoint name or trade source, not the IP that is actually
            // pinged.
            BuildStatsCard(130, "行情", MarketConfigServer.Instance.minDelayMarketAddress.endpointName, true);
            BuildStatsCard(290, "交易", globolConfigServer.tradeSource.ToString(), false);
            BuildBottomButton();
        }

        private void BuildHeader()
        {
            var lblTitle = new Label()
            {
                Text = "Ping 延时监控",
                Font = new Font("微软雅黑", 24F, FontStyle.Bold),
                ForeColor = Color.FromArgb(222, 228, 242),
                Location = new Point(36, 32),
                AutoSize = true
            };

            // Placed from the window width, so at 900 px wide it sits at x = 836.
            var btnClose = new Button()
            {
                Text = "×",
                Font = new Font("微软雅黑", 24F),
                ForeColor = Color.FromArgb(138, 152, 186),
                BackColor = Color.Transparent,
                Size = new Size(48, 48),
                Location = new Point(this.Width - 64, 22),
                FlatStyle = FlatStyle.Flat,
                TabStop = false
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(58, 66, 90);
            btnClose.Click += (s, e) => this.Close();

            var line = new Panel()
            {
                BackColor = Color.FromArgb(58, 66, 90),
                Size = new Size(this.Width - 72, 2),
                Location = new Point(36, 100)
            };

            this.Controls.Add(lblTitle);
            this.Controls.Add(btnClose);
            this.Controls.Add(line);
        }

        /// <summary>
        /// Builds one host's card: a title, a subtitle, a large last-RTT label and a three-plus-two
        /// grid of stat pairs. It stores the value labels in the quote or trade fields depending on
        /// isQuote, which is how ApplyStatsToUI finds them.
        /// </summary>
        private void BuildStatsCard(int yTop, string title, string ip, bool isQuote)
        {
            var colorSubLabel = Color.FromArgb(144, 154, 190);
            var colorInfoLabel = Color.White;

            var lblTitle = new Label()
            {
                Text = title,
                Font = new Font("微软雅黑", 22F, FontStyle.Bold),
                ForeColor = colorInfoLabel,
                Location = new Point(38, yTop),
                AutoSize = true
            };

            var lblIp = new Label()
            {
                Text = ip,
                Font = new Font("微软雅黑", 12F),
                ForeColor = colorSubLabel,
                Location = new Point(40, yTop + 46),
                AutoSize = true
            };

            var lblRtt = new Label()
            {
                Text = "-- ms",
                Font = new Font("微软雅黑", 32F, FontStyle.Bold),
                ForeColor = Color.FromArgb(78, 198, 110),
                Location = new Point(180, yTop + 8),
                AutoSize = true
            };

            this.Controls.Add(lblTitle);
            this.Controls.Add(lblIp);
            this.Controls.Add(lblRtt);

            // Three columns at x = 400, 550 and 700; the second row sits 76 px below the first.
            int col1X = 400;
            int col2X = 400 + 150;
            int col3X = 400 + 300;
            int rowY = yTop;

            var lblAvg = AddStatPair(col1X, rowY, "平均延时", "-- ms", colorSubLabel, colorInfoLabel);
            var lblMin = AddStatPair(col2X, rowY, "最小延时", "-- ms", colorSubLabel, colorInfoLabel);
            var lblMax = AddStatPair(col3X, rowY, "最大延时", "-- ms", colorSubLabel, colorInfoLabel);

            int row2Y = rowY + 76;

            var lblSent = AddStatPair(col1X, row2Y, "已发送", "0/0", colorSubLabel, colorInfoLabel);
            var lblLoss = AddStatPair(col2X, row2Y, "丢包率", "0.00%", colorSubLabel, colorInfoLabel);

            if (isQuote)
            {
                _lblQuoteRtt = lblRtt; _lblQuoteAvg = lblAvg; _lblQuoteMin = lblMin; _lblQuoteMax = lblMax;
                _lblQuoteSent = lblSent; _lblQuoteLoss = lblLoss;
            }
            else
            {
                _lblTradeRtt = lblRtt; _lblTradeAvg = lblAvg; _lblTradeMin = lblMin; _lblTradeMax = lblMax;
                _lblTradeSent = lblSent; _lblTradeLoss = lblLoss;
            }
        }

        /// <summary>
        /// Only the value label is returned, because the title label never changes.
        /// </summary>
        private Label AddStatPair(int x, int y, string title, string value, Color titleColor, Color valueColor)
        {
            var lblTitle = new Label()
            {
                Text = title,
                Font = new Font("微软雅黑", 11F),
                ForeColor = titleColor,
                Location = new Point(x, y),
                AutoSize = true
            };
            var lblValue = new Label()
            {
                Text = value,
                Font = new Font("微软雅黑", 16F, FontStyle.Bold),
                ForeColor = valueColor,
                Location = new Point(x, y + 22),
                AutoSize = true
            };
            this.Controls.Add(lblTitle);
            this.Controls.Add(lblValue);
            return lblValue;
        }

        private void BuildBottomButton()
        {
            _btnStart = new Button()
            {
                Text = "开始 Ping",
                Font = new Font("微软雅黑", 14F, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = Color.FromArgb(78, 198, 110),
                Size = new Size(220, 56),
                Location = new Point((this.Width - 220) / 2, this.Height - 90),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            _btnStart.FlatAppearance.BorderSize = 0;
            _btnStart.Click += BtnStart_Click;

            this.Controls.Add(_btnStart);
        }

        private void InitUiTimer()
        {
            // Callbacks of this timer run on the thread pool, so they must not touch labels
            // directly.
            _uiTimer = new System.Threading.Timer(OnUiTimerTick, null, UiRefreshIntervalMs, UiRefreshIntervalMs);
        }

        private void OnUiTimerTick(object state)
        {
            // BeginInvoke needs a live handle; the catches cover the form being closed between
            // this check and the call.
            if (this.IsDisposed || !this.IsHandleCreated) return;
            try
            {
                this.BeginInvoke(new Action(RefreshStatsUI));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void RefreshStatsUI()
        {
            // Holding the lock while rendering means a ping thread cannot change the numbers
            // halfway through one card.
            lock (_statsLock)
            {
                ApplyStatsToUI(_quoteStats, _lblQuoteRtt, _lblQuoteAvg, _lblQuoteMin, _lblQuoteMax, _lblQuoteSent, _lblQuoteLoss);
                ApplyStatsToUI(_tradeStats, _lblTradeRtt, _lblTradeAvg, _lblTradeMin, _lblTradeMax, _lblTradeSent, _lblTradeLoss);
            }
        }

        private void ApplyStatsToUI(PingStatistics stats, Label lblRtt, Label lblAvg, Label lblMin, Label lblMax, Label lblSent, Label lblLoss)
        {
            // There are three RTT states: grey placeholder before any ping is sent, red timeout
            // text when the last RTT is negative, and otherwise the value coloured by GetRttColor.
            if (stats.SentCount == 0)
            {
                lblRtt.Text = "-- ms";
                lblRtt.ForeColor = Color.FromArgb(144, 154, 190);
            }
            else if (stats.LastRtt < 0)
            {
                lblRtt.Text = "超时";
                lblRtt.ForeColor = Color.FromArgb(231, 76, 60);
            }
            else
            {
                lblRtt.Text = stats.LastRtt + " ms";
                lblRtt.ForeColor = GetRttColor(stats.LastRtt);
            }

            // Average, minimum and maximum keep the placeholder until at least one ping succeeds.
            lblAvg.Text = stats.SuccessCount == 0 ? "-- ms" : $"{stats.AvgRtt:F1} ms";
            lblMin.Text = stats.SuccessCount == 0 ? "-- ms" : $"{stats.MinRtt} ms";
            lblMax.Text = stats.SuccessCount == 0 ? "-- ms" : $"{stats.MaxRtt} ms";
            lblSent.Text = $"{stats.SuccessCount}/{stats.SentCount}";
            lblLoss.Text = $"{stats.LossRate:F2}%";
            // The loss rate turns red only above 5; exactly 5.00% stays white.
            lblLoss.ForeColor = stats.LossRate > 5 ? Color.FromArgb(231, 76, 60) : Color.White;
        }

        /// <summary>
        /// Below 50 ms is green, 50–199 ms is yellow and 200 ms or more is red; for example, 120 ms
        /// gives yellow.
        /// </summary>
        private static Color GetRttColor(long rtt)
        {
            if (rtt < 50) return Color.FromArgb(78, 198, 110);
            if (rtt < 200) return Color.FromArgb(241, 196, 15);
            return Color.FromArgb(231, 76, 60);
        }

        private void BtnStart_Click(object sender, EventArgs e)
        {
            if (_isRunning)
                StopPing();
            else
                StartPing();
        }

        private void StartPing()
        {
            // Guards against a second pair of threads when already running.
            if (_isRunning) return;
            // Resets under the lock because the UI timer may be reading these objects at the same
            // moment.
            lock (_statsLock)
            {
                _quoteStats.Reset();
                _tradeStats.Reset();
            }
            // Must be cleared before the threads start, or their loops would exit at once.
            _stopRequested = false;
            _pingThreads.Clear();

            // Each dedicated thread blocks on its async loop with Wait; Send inside the loop is
            // synchronous, so each host is pinged one request at a time.
            var quoteThread = new Thread(() => PingLoop(_quoteStats).Wait()) { IsBackground = true, Name = "Ping-Quote" };
            var tradeThread = new Thread(() => PingLoop(_tradeStats).Wait()) { IsBackground = true, Name = "Ping-Trade" };
            _pingThreads.Add(quoteThread);
            _pingThreads.Add(tradeThread);
            quoteThread.Start();
            tradeThread.Start();

            _isRunning = true;
            _btnStart.Text = "停止 Ping";
            _btnStart.BackColor = Color.FromArgb(231, 76, 60);
        }

        private void StopPing()
        {
            // Returns at once when nothing has been started, for example during the first
            // InitDataAndUi call from the constructor.
            if (!_isRunning && _pingThreads.Count == 0) return;
            _stopRequested = true;
            foreach (var thread in _pingThreads)
            {
                try
                {
                    // Waits at most 6500 ms per thread, which covers a full 5000 ms timeout plus
                    // one 50 ms delay slice; a thread still alive after that is left to finish as
                    // a background thread.
                    if (thread != null && thread.IsAlive)
                        thread.Join(PingTimeoutMs + 1500);
                }
                catch { }
            }
            _pingThreads.Clear();
            _isRunning = false;
            // The button may not be built yet or may already be disposed, so it is checked first.
            if (_btnStart != null && !_btnStart.IsDisposed)
            {
                _btnStart.Text = "开始 Ping";
                _btnStart.BackColor = Color.FromArgb(78, 198, 110);
            }
        }

        /// <summary>
        /// Each pass sends one ping with the timeout and records success or failure under the lock,
        /// then waits out the interval unless a stop is requested.
        /// </summary>
        private async Task PingLoop(PingStatistics stats)
        {
            using (Ping pinger = new Ping())
            {
                while (!_stopRequested)
                {
                    try
                    {
                        // A timeout comes back as a reply with a non-Success status, while errors
                        // surface as PingException, whose inner message is preferred as the
                        // failure text.
                        PingReply reply = pinger.Send(stats.Host, PingTimeoutMs);
                        lock (_statsLock)
                        {
                            if (reply != null && reply.Status == IPStatus.Success)
                                stats.AddSuccess(reply.RoundtripTime);
                            else
                                stats.AddFailure(reply == null ? "无响应" : reply.Status.ToString());
                        }
                    }
                    catch (PingException ex)
                    {
                        lock (_statsLock)
                        {
                            stats.AddFailure(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        lock (_statsLock)
                        {
                            stats.AddFailure(ex.Message);
                        }
                    }

                    // A 1000 ms interval is 20 slices of 50 ms, and _stopRequested is checked
                    // before each one.
                    for (int waited = 0; !_stopRequested && waited < PingIntervalMs; waited += 50)
                        await Task.Delay(50);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The timer is disposed first so no further refresh callbacks are scheduled while
            // StopPing blocks on the joins.
            if (_uiTimer != null)
            {
                _uiTimer.Dispose();
                _uiTimer = null;
            }
            StopPing();
            base.OnFormClosing(e);
        }

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // For example, a press at (100, 20) with the cursor later at screen (600, 300)
                // moves the window to (500, 280), keeping the grab point under the cursor.
                this._mouseOff = new Point(-e.X, -e.Y);
                this._isDragging = true;
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._isDragging)
            {
                Point mousePos = Control.MousePosition;
                mousePos.Offset(this._mouseOff.X, this._mouseOff.Y);
                this.Location = mousePos;
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            this._isDragging = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The rectangle is one pixel smaller than the window so the outline stays inside it;
            // Region is reset on every paint to clip the window to the rounded shape.
            using (System.Drawing.Drawing2D.GraphicsPath path = GetRoundPath(new Rectangle(0, 0, this.Width - 1, this.Height - 1), 18))
            using (Pen pen = new Pen(Color.FromArgb(86, 96, 132), 2f))
            {
                this.Region = new Region(path);
                g.DrawPath(pen, path);
            }
        }

        private static System.Drawing.Drawing2D.GraphicsPath GetRoundPath(Rectangle rect, int radius)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // The radius is passed as the arc's width and height, so corners are 18 px across. The
            // arcs go clockwise from top-left, and CloseAllFigures joins them with straight edges.
            path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
            path.AddArc(rect.Right - radius, rect.Y, radius, radius, 270, 90);
            path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
            path.AddArc(rect.X, rect.Bottom - radius, radius, radius, 90, 90);
            path.CloseAllFigures();
            return path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the form from the singleton's invocation list, so the singleton no
                // longer keeps it alive or calls into it after disposal.
                MarketConfigServer.Instance.RefrashConnectNodeEvent -= RefrashConnectNodeEvent;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(900, 550);
            this.Name = "PingDelayForm";
            this.Text = "Ping 延时监控";
            this.ResumeLayout(false);
        }
    }
}
