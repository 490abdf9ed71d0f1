/*
 * Shows a paged table of stored error messages for the logged-in account and the current platform,
 * read from SQLite six rows at a time. The constructor builds the table columns and a Pagination
 * control, then loads page 1. SearchTradeMsg is the single load path: it records the requested
 * page in pagPage and replaces TradeMsSource. Page clicks and the RefreshErrorMsg event both call
 * it. The page count is derived from the TatalCount of the first returned row.
 */
using GALMEZA.Service.Storage;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.Service.VTrade;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using UI.Style.Common;
using  GALMEZA.Control.Pagination;

namespace VTradePro.App_Code.UI.Component
{
    /// <summary>
    /// 报错消息
    /// </summary>
    class CmptTradeMsg : AModule
    {
        /// <summary>
        /// 报错消息列表
        /// </summary>
        DrwTable<ErrorMsg> tbTradeMs;

        /// <summary>
        /// Shared login instance; its Platform is the fallback when the futures login has no
        /// platform.
        /// </summary>
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        /// <summary>
        /// 报错消息
        /// </summary>
        IList<ErrorMsg> TradeMsSource;

       /// <summary>
       /// Page bar below the table; its PageChanged event drives SearchTradeMsg.
       /// </summary>
       private Pagination _pagination;
        /// <summary>
        /// Page last passed to SearchTradeMsg, so a refresh reloads the page the user is on; it is
        /// 0 only until the constructor's first load.
        /// </summary>
        private int pagPage =0;
        private int pagSize = 0;
       /// <summary>
       /// Whole-page quotient of the total count, before rounding up for a partial last page.
       /// </summary>
       private int LastPage= 0;

        public CmptTradeMsg(Control control) : base(control)
        {
            this.ClientRectangle = control.ClientRectangle;
            tbTradeMs = new DrwTable<ErrorMsg>(control);
            tbTradeMs.CustomScroll = ScrollBars.Vertical;
            tbTradeMs.IsResetOnDataSourceChange = false;
            tbTradeMs.RowHeight = 26;
            tbTradeMs.IsDrawHGrid = true;
            tbTradeMs.IsDrawVGrid = true;
            tbTradeMs.IsDrawHGrid = true;

            this.AddTradeMsCol(tbTradeMs);

            // Must be set before the first SearchTradeMsg call, because the query reads it as the
            // page size.
            pagSize = 6;
            _pagination = new Pagination();
            _pagination.Parent = control;

            // 监听错误消息，刷新Pagination分页位置
            AppEvent.RefreshErrorMsg += (s, e) =>
            {
                // Reloads the current page rather than page 1, then recomputes the page count,
                // since the new message may change the total.
                SearchTradeMsg(pagPage);
                updateLastPage();
            };
            // The first load must come before the Count check below, which reads TradeMsSource.
            SearchTradeMsg(1);

            _pagination.PageChanged += _pagination_PageChanged;

            // Worked example: a total of 13 with pagSize 6 gives 13 / 6 = 2, remainder 1, so the
            // last page is 3. A total of 12 gives exactly 2. With no rows the pagination's
            // LastPage is left as it was.
            if (TradeMsSource.Count > 0)
            {
                LastPage = int.Parse(TradeMsSource[0].TatalCount.ToString()) / pagSize;  
                _pagination.LastPage = int.Parse(TradeMsSource[0].TatalCount.ToString()) % pagSize == 0 ? LastPage : LastPage + 1;
            }

            // Centres the page bar horizontally, 35 px above the bottom edge of the client area.
            _pagination.Location = new Point(this.ClientRectangle.Width / 2 - _pagination.Width / 2, this.ClientRectangle.Height - 35);
        }

        private void SearchTradeMsg(int page)
        {
            pagPage = page;
            // The futures login's platform wins when it is non-empty; otherwise the stock login's
            // platform is used as the broker filter.
            var broker = string.IsNullOrEmpty(GALMEZA.Service.VTrade.VTradeFuturesLogin.Instance.Platform) ? vTradeLogin.Platform : GALMEZA.Service.VTrade.VTradeFuturesLogin.Instance.Platform;

            // Only one page of rows comes back; the page number and pagSize are passed through to
            // the query.
            TradeMsSource = SqliteStorage.Instance.GetErrorMsg(UserPrm.SysLoginAccount, broker, page, pagSize);
            tbTradeMs.DataSource = TradeMsSource;
        }

        private void updateLastPage()
        {
            if(TradeMsSource != null)
            {
                if (TradeMsSource.Count > 0)
                {
                    // Control.Invoke runs the page-count update on the control's thread and waits
                    // for it to finish, using the same rounding as the constructor.
                    Control.Invoke(new Action<int>((lastPage) =>
                    {
                        if (TradeMsSource.Count > 0)
                        {
                            LastPage = int.Parse(TradeMsSource[0].TatalCount.ToString()) / pagSize;
                            _pagination.LastPage = int.Parse(TradeMsSource[0].TatalCount.ToString()) % pagSize == 0 ? LastPage : LastPage + 1;
                        }
                    }), pagPage);

                }

                // Repaints even when the reload returned no rows, so an emptied page is redrawn.
                Invalidate();
            }
        }


        private void _pagination_PageChanged(int page)
        {
            SearchTradeMsg(page);
        }
        
        /// <summary>
        /// Widths are fractions of the client width, computed in integer arithmetic before the
        /// float cast; a width of 800 gives 200, 100, 100, 100 and 350.
        /// </summary>
        private void AddTradeMsCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader("CreateTime", "时间", (float)(ClientRectangle.Width * 4 / 16), 0));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Symbol", "代码", (float)(ClientRectangle.Width /8), 0));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("OperateType", "操作", (float)(ClientRectangle.Width /8), 0));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("ErrorCode", "错误代码", (float)(ClientRectangle.Width /8 ),0));
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Msg", "错误消息", (float)(ClientRectangle.Width * 7 / 16), 0));
            // Every column is drawn vertically centred and left-aligned, with an 8 px left inset.
            foreach (DrwTable<T>.ColumnHeader column in table.Columns)
            {
                column.IsCellPadding = true;
                column.StringFormat = StringFormats.MiddleLeft;
                column.CellPadding = new Padding(8, 0, 0, 0);
            }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // All drawing is delegated to the table; the Pagination is a child control and paints
            // itself.
            tbTradeMs.Draw(g, rect);
        }
    }
}
