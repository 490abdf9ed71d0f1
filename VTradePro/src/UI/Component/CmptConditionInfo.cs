/*
 * Shows the saved condition orders of the logged-in account in a drawn table, where each order can
 * be switched on or off and deleted. RefreshCondOrder loads the orders from SQLite and registers
 * pending ones with CodTrade's ConditionOrders or OrderInfos lists. Clicks on the toggle column
 * flip IsStart and, when switched on, call CodTrade's EntrustL2 or EntrustTos. CodTrade's
 * RefreshAction adds rows or marks them completed. Every change to the row set reports the new
 * count through AppEvent. The mouse handlers drive the table's vertical scrollbar, which Draw
 * captures on each paint.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;

namespace VTradePro.UI.Component
{
    /// <summary>
    /// 条件单
    /// </summary>
    internal class CmptConditionInfo : AModule
    {
        /// <summary>
        /// 委托单表格
        /// </summary>
        public DrwTable<StockOrder> tbConditionOrder;
        private GALMEZA.Service.VTrade.ITradeMsg TradeMsg { get; set; }
        private GALMEZA.Service.Market.IMarketMsg market;
        public CmptConditionInfo(Control control) : base(control)
        {
            // Both services are handed to CodTrade on every entrust call made from the toggle
            // column.
            TradeMsg = GALMEZA.Service.VTrade.HsTradeClient.Instance;
            market = HsMarket.Instance;


            // maskFont is not read in this class; font draws the toggle and 失效 labels.
            maskFont = new Font("微软雅黑", 12.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
            font = new Font("微软雅黑", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.BackColor = Color.FromArgb(241, 244, 250);

            // Hovered and normal delete icons, scaled to 15x15 pixels.
            BmpCnlListDelMo = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_cnllst_del_mo2, 15, 15);
            BmpCnlListDel = new Bitmap(VTradePro.App_Code.Resources.ProRes.icon_cnllst_del2, 15, 15);

            //委托单数据表格
            tbConditionOrder = new DrwTable<StockOrder>(Control);
            // Styling is applied first, then the ten data columns are added in display order.
            InitTable(tbConditionOrder);
            AddConditionOrderCol(tbConditionOrder);

            // Rows are loaded before the two action columns are inserted and before RefreshAction
            // is subscribed, so the first load raises the count event on its own.
            RefreshCondOrder();

            tbConditionOrder.Columns.IsHeaderSelectCol = true;
            // Insert(2) places the action column after 股票代码 and 类型, and Insert(3) places the
            // delete column after it. 订单号 and the later data columns move to index 4 onward, and
            // the click handler relies on indexes 2 and 3.
            tbConditionOrder.Columns.Insert(2, new DrwTable<StockOrder>.ColumnHeader("", "操作", 100) { IsDrawCustom = true });
            tbConditionOrder.Columns.Insert(3, new DrwTable<StockOrder>.ColumnHeader("", "", 100) { IsDrawCustom = true });

            // Paints only the two inserted action columns and returns an empty string for every
            // cell.
            tbConditionOrder.CustomDrawCell = (col, row, order, rctDrw, isSelected, g) =>
            {
                #region 绘制自定义列
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;//高质量
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                int buttonHeight = tbConditionOrder.RowHeight;
                float cxBtn = rctDrw.Left + (rctDrw.Width - buttonHeight) / 2;
                float cyBtn = rctDrw.Top;

                // The button is centred as if it were one row height wide but drawn 1.6 heights
                // wide. With a 100-wide cell and RowHeight 26, it starts 37 in from the left,
                // spans 41.6 and takes 80% of the cell height.
                RectangleF rctBtn = new RectangleF(cxBtn, cyBtn + 3, 1.6f * buttonHeight, rctDrw.Height * .8f);

                // The value passed as row chooses the content: 2 draws the toggle, 3 draws the
                // delete icon, and anything else draws nothing.
                if (row == 2)
                {
                    // A completed order gets grey 失效 text and no button, matching the click
                    // handler, which ignores such rows.
                    if (order.IsOrder)
                    {
                        using (SolidBrush bgBrs = new SolidBrush(Color.FromArgb(151, 151, 151)))
                        {
                            g.DrawString("失效", font, bgBrs, rctBtn, StringFormats.BottomCenter);
                        }
                    }
                    else
                    {
                        // DrawRoundRect may return null, and then no blue outline is filled.
                        var btnPath = DrawUtil.DrawRoundRect(rctBtn.X, rctBtn.Y, rctBtn.Width, rctBtn.Height, 2);
                        if (btnPath != null)
                        {
                            using (SolidBrush borderBrs = new SolidBrush(Color.FromArgb(18, 146, 218)))
                            {
                                g.FillPath(borderBrs, btnPath);
                            }
                        }
                        // When the order is off, a dark inner fill leaves a 2-pixel blue border
                        // and shows 启用. When it is on, the button stays solid blue with white 停用.
                        // The label always names the action a click would take.
                        if (!order.IsStart)
                        {
                            using (SolidBrush fillBrs = new SolidBrush(Color.FromArgb(31, 40, 56)))
                            {
                                g.FillRectangle(fillBrs, new RectangleF(rctBtn.X + 2, rctBtn.Y + 2, rctBtn.Width - 4, rctBtn.Height - 4));
                            }
                            using (SolidBrush bgBrs = new SolidBrush(Color.FromArgb(18, 146, 218)))
                            {
                                g.DrawString("启用", font, bgBrs, rctBtn, StringFormats.BottomCenter);
                            }
                        }
                        else
                        {
                            using (SolidBrush bgBrs = new SolidBrush(Color.White))
                            {
                                g.DrawString("停用", font, bgBrs, rctBtn, StringFormats.BottomCenter);
                            }
                        }
                    }
                }
                else if (row == 3)
                {
                    int cxBtn2 = (int)(rctDrw.Left + (rctDrw.Width - buttonHeight) / 2);
                    int cyBtn2 = (int)rctDrw.Top;

                    Rectangle rect = new Rectangle(cxBtn2 + 5, cyBtn2 + 6, buttonHeight, (int)rctDrw.Height);

                    // The hover state is checked against the live cursor position at paint time,
                    // so the icon changes only when the control repaints.
                    if (rect.Contains(Control.PointToClient(Control.MousePosition)))
                    {
                        g.DrawImage(BmpCnlListDelMo, rect, new Rectangle(0, 0, buttonHeight, (int)rctDrw.Height), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawImage(BmpCnlListDel, rect, new Rectangle(0, 0, buttonHeight, (int)rctDrw.Height), GraphicsUnit.Pixel);
                    }
                }

                // The Graphics is shared with the rest of the table, so the quality settings are
                // reset after each custom cell.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;//设置低质量
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;//设置低质量   
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

                return string.Empty;
                #endregion
            };
            //启动停止，删除策略
            tbConditionOrder.CellMouseClick += (s, e) =>
            {
                // A click is counted as a toggle only inside the button area. Any click in column
                // 3 deletes at once.
                if (e.ColumnIndex == 2)
                {
                    // Completed orders cannot be switched again.
                    if (e.Element.IsOrder)
                    {
                        return;
                    }

                    var stockOrder = e.Element;
                    var rect = e.CellRectangle;
                    int cxBtn = (int)(rect.Left + (rect.Width - rect.Height) / 2);
                    int cyBtn = (int)rect.Top;
                    int buttonHeight = (int)rect.Height;
                    // This hit area is built from the cell height, not RowHeight, and is 1.8
                    // heights wide, slightly wider than the 1.6 drawn.
                    RectangleF rctBtn = new RectangleF(cxBtn, cyBtn + 3, 1.8f * buttonHeight, rect.Height * .8f);

                    if (rctBtn.Contains(e.Location))
                    {
                        // Switching off only clears IsStart. Switching on also calls CodTrade,
                        // choosing EntrustL2 or EntrustTos by the order type.
                        stockOrder.IsStart = !stockOrder.IsStart;
                        if (!stockOrder.IsStart)
                        {
                            return;
                        }

                        if (e.Element.OrderType == "条件单")
                        {
                        
                            CodTrade.Instance.EntrustL2(market, TradeMsg, false);
                        }
                        else
                        {
                           
                            CodTrade.Instance.EntrustTos(market, TradeMsg, false);
                        }
                    }
                }
                else if (e.ColumnIndex == 3)
                {
                    // The flag is cleared first, then the order is removed from storage by
                    // OrderNo, from the table list and from CodTrade's matching list.
                    e.Element.IsStart = false;
                    SqliteStorage.Instance.DelStockOrder(e.Element.OrderNo);
                    // DataSource is only ever given a List<StockOrder> in this class, so the cast
                    // holds. Reassigning the same list hands the changed rows back to the table.
                    var reData = tbConditionOrder.DataSource as List<StockOrder>;
                    reData.Remove(e.Element);
                    tbConditionOrder.DataSource = reData;
                    if (e.Element.OrderType == "条件单")
                    {
                        CodTrade.Instance.ConditionOrders.Remove(e.Element);
                    }
                    else {
                        CodTrade.Instance.OrderInfos.Remove(e.Element);

                    }
                    AppEvent.OnConditionOrderCountEvent(tbConditionOrder.DataSource.Count(), default);
                }

            };

            // CodTrade reports either "add" with a new order to append, or any other value to mark
            // existing rows with that OrderNo as completed.
            CodTrade.Instance.RefreshAction += (updateOradd, conditionOrder) =>
            {
                if (updateOradd == "add")
                {

                    var newOrderList = tbConditionOrder.DataSource as List<StockOrder>;

                    newOrderList.Add(conditionOrder);
                    tbConditionOrder.DataSource = newOrderList;
                }
                else
                {
                    foreach (var o in tbConditionOrder.DataSource)
                    {
                        if (o.OrderNo == conditionOrder.OrderNo)
                        {
                            o.IsOrder = true;
                            // IsOrder has just been set, so State is always 完成 here. The table is
                            // reset after each match, because resetting on DataSource change is
                            // turned off.
                            o.State = o.IsOrder == true ? "完成" : "";
                            tbConditionOrder.ResetAll();
                        }
                    }
                }
                AppEvent.OnConditionOrderCountEvent(tbConditionOrder.DataSource.Count(), default);
            };

            // These handlers read funScrollY, which stays null until the first Draw.
            Control.MouseDown += Control_MouseDown;
            Control.MouseMove += Control_MouseMove;
            Control.MouseWheel += Control_MouseWheel;


            //新内核：设置滚动条为滚动条模式
            tbConditionOrder.SetScrollBar(true);
            //新内核：设置鼠标移入移出自动设置滚动条模式
            control.MouseLeave += Control_MouseLeave;
            control.MouseEnter += Control_MouseEnter;
        }

        /// <summary>
        /// The scrollbar is shown only while the pointer is over the control.
        /// </summary>
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            tbConditionOrder.ShowScrollBar = true;
            tbConditionOrder.showTableScrollBar();
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            tbConditionOrder.ShowScrollBar = false;
            tbConditionOrder.showTableScrollBar();
        }

        /// <summary>
        /// 获取已保存的委托单数据
        /// </summary>
        public void RefreshCondOrder()
        {
            // Every saved order for the login account is read, but only those flagged IsCreate
            // become rows.
            var orders = SqliteStorage.Instance.GetStockOrders(UserPrm.SysLoginAccount);
            var StockOrders = new List<StockOrder>();
            foreach (var stockOrder in orders)
            {
                if (stockOrder.IsCreate)
                {
                    // A pending order CodTrade already holds (placed or reloaded earlier in this run)
                    // is listed as that instance, so switching and deleting here act on the order
                    // that is watched.
                    var held = CodTrade.Instance.ConditionOrders.Concat(CodTrade.Instance.OrderInfos).FirstOrDefault(s => s.OrderNo == stockOrder.OrderNo && !s.IsOrder);
                    if (held != null)
                    {
                        StockOrders.Add(held);
                        continue;
                    }
                    var flag = false;
                    stockOrder.State = stockOrder.IsOrder == true ? "完成" : "";
                    // An order that CodTrade already holds as completed is shown as started.
                    // Otherwise the stored order is added to CodTrade's list and starts switched
                    // off, so pending orders reloaded after a restart must be enabled again by hand.
                    if (stockOrder.OrderType == "条件单")
                    {
                        //完成的条件单
                        if (CodTrade.Instance.ConditionOrders.Where(s => s.OrderNo == stockOrder.OrderNo&&s.IsOrder).Count() > 0)
                        {
                            flag = true;
                        }
                        //未下单条件单
                        else
                        {
                            CodTrade.Instance.ConditionOrders.Add(stockOrder);
                        }
                    }

                    else
                    {
                        if (CodTrade.Instance.OrderInfos.Where(s => s.OrderNo == stockOrder.OrderNo&&s.IsOrder).Count() > 0)
                        {
                            flag = true;
                        }
                        else
                        {
                            CodTrade.Instance.OrderInfos.Add(stockOrder);
                        }
                    }
                    stockOrder.IsStart = flag;
                    StockOrders.Add(stockOrder);
                }                
            }
            // The new list replaces the old rows, even when no orders match.
            tbConditionOrder.DataSource = StockOrders;

            AppEvent.OnConditionOrderCountEvent(tbConditionOrder.DataSource.Count(), default);
        }

        /// <summary>
        /// Each column binds to a StockOrder property by name and is 100 wide.
        /// </summary>
        private void AddConditionOrderCol<T>(DrwTable<T> table)
        {
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.StockCode), "股票代码", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.OrderType), "类型", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.OrderNo), "订单号", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.BuyOrSell), "方向", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.Price), "价格", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.CostPrice), "成本资金", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.Ratio), "盈亏比例", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.StockNum), "数量", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.CreateTime), "创建时间", 100));
            table.Columns.Add(new DrwTable<T>.ColumnHeader(nameof(StockOrder.State), "状态", 100));
        }

        /// <summary>
        /// Even row indexes get the darker shade, so rows alternate 29 and 40 grey. The row element
        /// is not used.
        /// </summary>
        private Color ChangeTableItemColor<T>(int idx, T t)
        {
            Color color = Color.FromArgb(40, 40, 40);
            if (idx % 2 == 0)
            {
                color = Color.FromArgb(29, 29, 29);
            }
            return color;
        }
        private Bitmap BmpCnlListDelMo { get; set; }
        private Bitmap BmpCnlListDel { get; set; }
        private void InitTable<T>(DrwTable<T> table)
        {
            table.CustomScroll = ScrollBars.Vertical;
            // With this off, changes to rows need an explicit ResetAll, as the RefreshAction
            // update path does.
            table.IsResetOnDataSourceChange = false;
            table.HeaderBackColor = Color.FromArgb(36, 56, 83);
            table.HeaderColor = Color.White;
            table.ForeColor = Color.FromArgb(151, 151, 151);
            table.RowHeight = 26;
            table.IsDrawHGrid = true;
            table.GridColor = Color.Black;
            table.CustomItemBackColor = ChangeTableItemColor;
            table.HeaderFont = FontCommon.TabbarFont2;
            table.Font = FontCommon.TextFont;
        }

        /// <summary>
        /// Fills the rect with dark blue, then overlays a lighter path rounded only at the top,
        /// inset by one pixel at top and bottom. Smoothing is turned on only for the rounded fill.
        /// </summary>
        private void CustomTabFocusedBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
        {
            using (SolidBrush brs = new SolidBrush(Color.FromArgb(42, 71, 109)))
            {
                g.FillRectangle(brs, rect);
            }

            var gp = DrawUtil.DrawRoundRect(rect.Left - 0.5f, rect.Top + 1,
                rect.Width - 1, rect.Height - 2, 6, DrawUtil.RoundPos.Top);
            if (gp != null)
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                using (SolidBrush brs = new SolidBrush(Color.FromArgb(34, 162, 250)))
                {
                    g.FillPath(brs, gp);
                }
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            }
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            // A press anywhere ends any earlier drag. A drag starts only when the press lands on
            // the thumb, storing its offset from the thumb's top.
            cyScrollDrag = 0;

            if (funScrollY != null)
            {
                if (funScrollY.ScrollRect.Contains(e.Location))
                {
                    cyScrollDrag = e.Y - funScrollY.ScrollRect.Top;
                }
                else if (funScrollY.ClientRectangle.Contains(e.Location))
                {
                    // A press in the right-hand strip of ScrollWidth, off the thumb, scrolls one
                    // step. The argument says whether the press was above the thumb.
                    if (e.X >= funScrollY.ClientRectangle.Width - funScrollY.ScrollWidth)
                    {
                        funScrollY.Scroll(e.Y < funScrollY.ScrollRect.Top);
                    }
                }
            }
        }

        /// <summary>
        /// 滚动条拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging continues only while the mouse is captured. A press exactly on the thumb's
            // top edge leaves the offset at 0, so it does not drag.
            if (!Control.Capture)
            {
                cyScrollDrag = 0;
            }
            else if (cyScrollDrag > 0)
            {
                if (e.Y > funScrollY.ClientRectangle.Top)
                {
                    if (e.Y < funScrollY.ClientRectangle.Bottom)
                    {
                        // The thumb keeps its grab point and is clamped to the track. With
                        // Padding.Top 0, an offset of 5, e.Y 105, Height 200 and a 40-high thumb,
                        // dy is 100. With e.Y 300, dy is clamped to 160.
                        float dy = Math.Min(Math.Max(0, e.Y - funScrollY.Padding.Top - cyScrollDrag), funScrollY.Height - funScrollY.ScrollRect.Height);
                        funScrollY.Scroll(dy);
                    }
                }
            }
        }

        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel scrolls only when the content is taller than the view and the pointer is
            // inside the scrollbar's client area. A positive Delta passes true.
            if (funScrollY != null && funScrollY.TotalHeight > funScrollY.Height)
            {
                if (funScrollY.ClientRectangle.Contains(e.Location))
                {
                    funScrollY.Scroll(e.Delta > 0);
                }
            }
        }

        private Font maskFont;
        private Font font;
        private FunScrollY funScrollY;
        /// <summary>
        /// Distance from the thumb's top to the press point. Zero means no drag is in progress.
        /// </summary>
        private float cyScrollDrag;

        public override void Draw(Graphics g, Rectangle rect)
        {
            var rctDraw = rect;
            // Areas 10 pixels or smaller in either direction are not painted, and funScrollY keeps
            // its last value.
            if (rctDraw.Width > 10 && rctDraw.Height > 10)
            {
                g.FillRectangle(Brushes.Black, rctDraw);

                tbConditionOrder.Draw(g, rctDraw);
                // The scrollbar is taken after each table draw, so the mouse handlers act on the
                // layout last painted.
                funScrollY = tbConditionOrder.ScrollY;
            }
        }

        public EventHandler conditionOrderCountEvent;
    }
}
