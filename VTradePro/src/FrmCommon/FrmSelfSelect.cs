/*
 * Shows the user's favourite symbols as a custom-drawn quote table under a row of switch buttons,
 * in a single form instance that hides instead of closing. Each button is bound to a nested setter
 * object that supplies the table's column headers and filters the full symbol lists down to
 * favourites; pressing a button makes that setter current, rebuilds the columns, reapplies saved
 * hidden columns and rebinds the rows. When the favourites change elsewhere, the current setter
 * rebuilds the rows, and a background timer forces a repaint every 600 ms that first refreshes
 * each favourite's rise/fall flag. Selecting a row broadcasts its symbol to the window group,
 * clicking the row-number cell removes the favourite, and a right-click menu offers import from
 * typed symbols and export to an Excel file.
 */
using GALMEZA.Common;
using GALMEZA.Common.Export;
using GALMEZA.Common.Extends;
using GALMEZA.Service.DataExport;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Resources;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VTradePro.FrmAbstract;
using VTradePro.Global;
using VTradePro.App_Code.Global;
using VTradePro.App_Code.Resources;
using UI.Style.Common;

namespace VTradePro.FrmCommon {
    /// <summary>
    /// Registered as a singleton form, so one instance and its timer and event subscriptions serve
    /// every open of the window.
    /// </summary>
    [InjectForm(FormLifetime.Singleton)]
    [AuthorizeFrom]
    [ShortCutFactory]
    public class FrmSelfSelect : StatefulFrom
    {
        private const int COLNAME = 1;
        private const int COLSYMBOL = 2;
        private readonly GALMEZA.Service.Storage.ISymbolDataService _symbolDataService;
        public override bool CanGroup => true;

        ///////////////////////////////////////////
        private DrwBtnGroup btnGroup;
        /// <summary>
        /// The setter whose columns and rows are on screen; assigned only inside
        /// SetterTable.SetTable, and read when the favourites change to rebuild the row list.
        /// </summary>
        private SetterTable setterNow;
        /// <summary>
        /// Raised while SetTable rebinds rows and resets the selection, so the resulting
        /// selection-change event does not broadcast a symbol to the group.
        /// </summary>
        private bool setterChanging = false;
        /// <summary>
        /// Holds one setter per button, in button order; the button index equals the list index.
        /// </summary>
        private readonly List<SetterTable> setterList = new List<SetterTable>();
        private DrwTable<StockInfo> tbSelfSelect;
        /// <summary>
        /// Fires on a thread-pool thread, not the UI thread; it only sets a flag and asks for a
        /// repaint.
        /// </summary>
        private System.Threading.Timer timer;
        private Pen greenPen;
        private Brush greenBrush;
        private Pen redPen;
        private Brush redBrush;
        private Icon IconFutures; //期货和ETF图标
        private Icon IconHkStock;  //港股，美股图标
        /// <summary>
        /// Set by each timer tick and cleared after the next table draw pass has recomputed every
        /// favourite's rise/fall flag, so the recompute runs at most once per tick.
        /// </summary>
        private bool RefreshPrePriceIng = false;
        private System.ComponentModel.IContainer components;
        private Bitmap BmpCnlListDelMo { get; set; }
        /// <summary>
        /// Covers the table's top strip, one row high and as wide as the table; right-clicks inside
        /// it do not open the context menu.
        /// </summary>
        private Rectangle HeaderRect => new Rectangle(tbSelfSelect.ClientRectangle.X, tbSelfSelect.ClientRectangle.Y, tbSelfSelect.ClientRectangle.Width, tbSelfSelect.RowHeight);
        /// <summary>
        /// The size and minimum size set here override the values from InitializeComponent, and the
        /// popup bit is added to the window style. Init must run before the state events are hooked
        /// because the handlers read tbSelfSelect.
        /// </summary>
        public FrmSelfSelect(GALMEZA.Service.Storage.ISymbolDataService symbolDataService)
        {
            InitializeComponent();
            _symbolDataService = symbolDataService;

            ClientSize = new Size(1154, 270);
            MinimumSize = new Size(185, 120);
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
            Init();
            MouseUp += FrmSelfSelect_MouseUp;
            StateLoaded += FrmSelfSelect_StateLoaded;
            StateSaving += FrmSelfSelect_StateSaving;
        }

        private void FrmSelfSelect_StateSaving(object sender, SatateSaveEventsArgs e)
        {
            // Stores the column indexes for the false flag; the load handler passes the same false
            // flag back, so the saved list round-trips.
            State["col"] = tbSelfSelect.Columns.GetVisibleColIdx(false);
        }

        private void FrmSelfSelect_StateLoaded(object sender, EventArgs e)
        {
            // Nothing happens when no "col" entry was saved, so the column layout from the current
            // setter stays.
            if (State.TryGetValue("col", out IEnumerable<int> obj))
            {
                tbSelfSelect.Columns.SetVisibleColIdx(obj, false);
            }
        }

        private void FrmSelfSelect_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Uses the form-level mouse-up position; a right-click on the header strip is left
                // to the table.
                if (!HeaderRect.Contains(e.Location))
                {
                    // MousePosition is in screen coordinates, which is what the menu's Location
                    // expects.
                    ContextMenuForm.Show(this, MousePosition);
                }
            }
        }

        private void Init()
        {
            // The form type is also the key used by SetTable to find this window's saved
            // column-visibility settings.
            Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.SELF_SELECT;

            #region 图片
            base.IConImage = ProRes.icon_32_selfsel;
            // The icon handle comes from GetHicon and is wrapped without a separate destroy call.
            base.Icon = Icon.FromHandle(ProRes.icon_32_selfsel.GetHicon());
            redPen = new Pen(Style.ColorRedZhang);
            redBrush = new SolidBrush(Style.ColorRedZhangBack);
            greenPen = new Pen(Style.ColorGreenDie);
            greenBrush = new SolidBrush(Style.ColorGreenDieBack);
            // The delete glyph is scaled to 15×15 once and reused by every row's number cell.
            BmpCnlListDelMo = new Bitmap(ProRes.icon_cnllst_del_mo2, new Size(15, 15));
            #endregion
            #region 自选股
            // RowHeight of 25 feeds the hit boxes in column 0 and the scroll offset math in CmdUp
            // and CmdDown.
            this.tbSelfSelect = new DrwTable<StockInfo>(this)
            {
                AllowUserToResizeColumns = true,
                ScrollBar = ScrollBars.Both, //后续更改，默认无底部滚动条
                RowHeaderIndex = 3,
                RowHeight = 25,
                GridWidth = 0.1f,
                IsDrawHGrid = true,
                IsDrawVGrid = true,
                AllowUserToSelctedRows = true,    // 行光标打开
                Columns =
                {
                    IsDragHeaderOrder = true,  // 允许拖动列
                    IsHeaderSelectCol = true,  //  选中排序
                },
            };
            this.tbSelfSelect.RowHeaderBackColor = Style.CmptBack;
            //自选股中横向/纵向滚动条颜色
            this.tbSelfSelect.ScrollY.BarBackColorWhenNeedScrollBar = tbSelfSelect.ScrollY.BarBackColorWhenNotNeedScrollBar = Style.Color_4D597E;
            this.tbSelfSelect.ScrollX.BarBackColor = Style.Color_4D597E;
            //  自定义绘制单元格
            this.tbSelfSelect.CustomDrawCell = (row, col, stock, rect, isSelected, g) =>
                                               {
                                                   string str = string.Empty;
                                                   switch (col)
                                                   {
                                                       case 0: // 序号
                                                           // With a 40-pixel cell and RowHeight 25, x is Left +
                                                           // 7.5 truncated, and the glyph box starts 7 pixels
                                                           // further right and down.
                                                           int d = tbSelfSelect.RowHeight;
                                                           int x = (int)(rect.Left + (rect.Width - d) / 2f);
                                                           int y = (int)rect.Top;
                                                           var rectHit = new Rectangle(x + 7, y + 7, d, (int)rect.Height);
                                                           // The mouse position is converted to form
                                                           // coordinates on every paint, so the glyph follows
                                                           // the pointer only when something repaints, such as
                                                           // the 600 ms timer.
                                                           if (rectHit.Contains(PointToClient(MousePosition)))
                                                           {
                                                               g.DrawImage(BmpCnlListDelMo, rectHit, new Rectangle(0, 0, d, (int)rect.Height), GraphicsUnit.Pixel);
                                                           }
                                                           else
                                                           {
                                                               // Rows are numbered from 1 while row indexes start
                                                               // at 0.
                                                               str = (row + 1).ToString();
                                                           }
                                                           break;
                                                       case 2:  // 板块
                                               //绘制图标
                                                           if (IconHkStock == null)
                                                           {
                                               IconHkStock = Icon.FromHandle(ProRes.icon_title_stock_hk.GetHicon());
                                                           }

                                                           if (IconFutures == null)
                                                           {
                                                               IconFutures = Icon.FromHandle(ProRes.icon_title_future.GetHicon());
                                                           }

                                                           // HK stock data gets the HK icon; any other data
                                                           // type, including null data, gets the futures icon.
                                                           Icon icon = stock.Data is HKStockInfo ? IconHkStock : IconFutures;

                                                           // Trims 8 pixels from the right; the symbol text
                                                           // starts 4 pixels after the icon and uses the rest
                                                           // of the width.
                                                           rect.Width -= 8;
                                                           float midY = rect.Y + rect.Height / 2;
                                                           Rectangle rectIcon = new Rectangle((int)rect.X, (int)(midY - icon.Height / 2), icon.Width, icon.Height);
                                                           RectangleF rectTxt = new RectangleF(rectIcon.Right + 4, rect.Y, rect.Width - rectIcon.Width-4, rect.Height);
                                                           // A cell shorter than a full row is only partly
                                                           // visible; drawing is clipped to the visible part
                                                           // and the previous clip is restored afterwards.
                                                           if (rect.Height < tbSelfSelect.RowHeight)
                                                           {
                                                               RectangleF oldRect = rect;
                                               rect.Height = tbSelfSelect.RowHeight;
                                               Region oldClip = g.Clip;
                                                   g.Clip = new Region(oldRect);
                                                           g.DrawIcon(icon, rectIcon);
                                                           // Column 2's header is flagged
                                                           // DontAutoGetValueWhenStringNull in GetColumnsCore,
                                                           // and this branch draws the symbol itself.
                                                           g.DrawString(stock.Symbol, tbSelfSelect.Font, Brushes.WhiteSmoke, rectTxt, StringFormats.MiddleLeft);
                                                           g.Clip = oldClip;
                                                           }
                                                           else
                                                           {
                                               g.DrawIcon(icon, rectIcon);
                                                   g.DrawString(stock.Symbol, FontCommon.TabbarFont2, Brushes.WhiteSmoke, rectTxt, StringFormats.MiddleLeft);
                                                       }
                                                           break;
                                                       case 3:
                                                       case 4:
                                                       case 5:
                                                           // A zero rise/fall flag, or a null row, leaves the
                                                           // cell untinted; positive tints red and negative
                                                           // tints green.
                                                           if (stock != null && stock.Zhangdie != 0)
                                                           {
                                                               // The tint box is one pixel shorter and shifted 8
                                                               // pixels left, and the outline is drawn one pixel
                                                               // inside the fill.
                                                               rect.Height -= 1;
                                                               rect.X -= 8;
                                                               if (stock.Zhangdie > 0)
                                                               {
                                                                   g.FillRectangle(redBrush, rect);
                                                       rect.Inflate(-1, -1);
                                                       g.DrawRectangle(redPen, rect.Left, rect.Top, rect.Width, rect.Height);
                                                       }
                                                               else if (stock.Zhangdie < 0)
                                                               {
                                                                   g.FillRectangle(greenBrush, rect);
                                                       rect.Inflate(-1, -1);
                                                       g.DrawRectangle(greenPen, rect.Left, rect.Top, rect.Width, rect.Height);
                                                   }
                                                           }
                                                           break;
                                                       default:
                                                           break;
                                                   }
                                                   return str;
                                               };
            // 自定义单元格颜色
            this.tbSelfSelect.CustomCellColor = (row, col, stock) =>
                                                {
                                                    Color color = Color.Empty;
                                                    switch (col)
                                                    {
                                                        case 0:
                                                        case 1:
                                                        case 2:
                                                color = Color.White;
                                            break;
                                                        case 3:
                                                        case 4:
                                                        case 5:
                                                            // Unlike the draw callback, this reads stock without
                                                            // a null check.
                                                            if (stock.ChangePrice > decimal.Zero)
                                                            {
                                                                color = Style.ColorRedZhang;
                                        }
                                                            else if (stock.ChangePrice < decimal.Zero)
                                                            {
                                                                color = Style.ColorGreenDie;
                                                    }
                                                            break;
                                                        default:
                                                            break;
                                                }
                                                    return color;
                                            };

            // Runs before the removal handler added below because handlers run in subscription
            // order, so the clicked row is selected first.
            this.tbSelfSelect.CellMouseClick += (s, e) =>
                                                {
                                                    // 右键菜单让开选中
                                                    setterChanging = false;
                                                    tbSelfSelect.SingleSelctedIdx = e.RowIndex;
                                                };
            this.tbSelfSelect.SingleSelctedIndexChange += (s, e) =>
            {
                // Suppressed while SetTable rebinds rows, so switching buttons does not broadcast
                // a symbol.
                if (setterChanging)
                {
                    return;
                }
                if (e.Element != null)
                {
                    // 广播
                    AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(this.GroupId, e.Element.Symbol));
                }
            };
            // The hit box is a square as tall as the cell, centred horizontally; for a 40×25 cell
            // it starts at Left + 7 and is 25 pixels wide.
            this.tbSelfSelect.CellMouseClick += (s, e) =>
            {
                //序号栏点击 取消自选
                if (e.ColumnIndex == 0)
                {
                    RectangleF rect = e.CellRectangle;
                    int x = (int)(rect.Left + (rect.Width - rect.Height) / 2f);
                    int y = (int)rect.Top;
                    int d = (int)rect.Height;
                    Rectangle tbCloseRect = new Rectangle(x, y, d, d);
                    if (tbCloseRect.Contains(e.Location))
                    {
                        // Every listed row is already a favourite, so toggling its symbol takes it
                        // out of the favourites. The row is the one shown under the click, sorted or not.
                        CurrentInfo.Instance.ToggleSelfSelctedStock(e.Element.Symbol);
                    }
                }
            };
            // First tick after 600 ms, then every 600 ms; TimerFunc ignores the state argument.
            timer = new System.Threading.Timer(TimerFunc, this, 600, 600);

            tbSelfSelect.NeedScrollBar = true;
            // The scroll bar options are set after the events are wired; the mouse enter and leave
            // handlers later switch ShowScrollBar on and off.
            tbSelfSelect.SetScrollBar(true);
            tbSelfSelect.ShowScrollBar = true;
            tbSelfSelect.ScrollX.ScrollHeight = 9;

            tbSelfSelect.CustomSelectedRowBgAfter = Style.TableCustomSelectedRowBgDrawRect;
            tbSelfSelect.CustomMouseEnterRowBgAfter = Style.TableCustomMouseEnterRowBgDrawRect;

            this.MouseLeave += FrmSelfSelect_MouseLeave;
            this.MouseEnter += FrmSelfSelect_MouseEnter;

            #endregion 自选股
            #region 按钮组
            this.btnGroup = new DrwBtnGroup(this)
            {
                BackColor = Color.Empty,
                SwitchSize = new Size(104, 26),
                SplitSpaceWidth = 5,
            };
            setterList.Add(new SetterWhole(this));
            setterList.Add(new SetterStock(this));

            //添加按钮
            foreach (var setter in setterList)
            {
                // Each button's click calls btnChanged with the setter captured for that loop
                // pass.
                Style.SetStyleToButtonAsPosition(btnGroup.Add(setter.BtnName, (s, e) => this.btnChanged(s, setter)));
            }


            // Selecting index 0 is expected to run the first setter's SetTable, which sets
            // setterNow before any favourites-change event needs it.
            btnGroup.SelectedIndex = 0;
            #endregion 按钮组
            // The form is a singleton that hides on close, so this static subscription lasts for
            // the whole process.
            CurrentInfo.SelfSelectedStockChange += CurrentInfo_SelfSelectedStockChange;
            // Hooked to BeginDraw, so the flags are refreshed just before the table paints.
            tbSelfSelect.BeginDraw += TbSelfSelect_EndDraw;
        }

        private void TbSelfSelect_EndDraw(object sender, EventArgs e)
        {
            if (RefreshPrePriceIng)
            {
                // Refreshes every favourite, including those not shown by the current setter.
                foreach (StockInfo stockInfo in CurrentInfo.Instance.SelfSelectedStock.Values)
                {
                    stockInfo.UpdateZhangdie();
                }
                RefreshPrePriceIng = false;
        }
        }

        private void btnChanged(object sender, SetterTable setter)
        {
            // SetTable also makes this setter the current one, so later favourites changes rebuild
            // rows from it.
            setter.SetTable(tbSelfSelect);
        }
        #region 自选股数据绑定
        /**
         * 绑定自选股数据
         */
        private void CurrentInfo_SelfSelectedStockChange(object sender, EventArgs e)
        {
            // Builds a new filtered list from the current setter; before any setter is current
            // this would dereference null.
            this.tbSelfSelect.DataSource = setterNow.GetInfoList();
        }
        #endregion
        #region 鼠标进出 横/纵滚动条隐藏显示
        /**
       * 鼠标进出横纵滚动条隐藏显示 
       */

        private void FrmSelfSelect_MouseEnter(object sender, EventArgs e)
        {
            tbSelfSelect.ShowScrollBar = true;
            // The table's scroll bars are shown while the pointer is over the form and hidden when
            // it leaves.
            tbSelfSelect.showTableScrollBar();
        }

        private void FrmSelfSelect_MouseLeave(object sender, EventArgs e)
        {
            tbSelfSelect.ShowScrollBar = false;
            tbSelfSelect.showTableScrollBar();
        }
        #endregion


        private void TimerFunc(object obj)
        {
            // The flag is read in the table's draw-start handler; Invalidate only requests the
            // repaint that runs it.
            this.RefreshPrePriceIng = true;
            this.tbSelfSelect.Invalidate();
        }

        protected override void AddBackground(Graphics g)
        {
            Padding p = ClientPadding;

            // button
            Rectangle rectBtn = new Rectangle(p.Left, p.Top, btnGroup.SwitchSize.Width * 3 + btnGroup.SplitSpaceWidth * 2, 26);
            btnGroup.Draw(g, rectBtn);
            
            // table
            Rectangle rectTable = new Rectangle(rectBtn.X,rectBtn.Bottom, ClientRectangle.Width - p.Horizontal, ClientRectangle.Height - p.Bottom - 4 - tbSelfSelect.ScrollX.ScrollHeight - rectBtn.Bottom);
            tbSelfSelect.DoubleBufferDraw(g, rectTable);

        }

        /// <summary>
        /// A close by the user or by code is cancelled and the form is only hidden. The singleton
        /// instance, its timer and its event subscriptions stay alive for the next open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None)
            {
                this.Hide();
                e.Cancel = true;
            }
            // Other close reasons, such as application shutdown, are not cancelled and close
            // normally.
            base.OnFormClosing(e);
        }

        [ShortCutObject("", Keys.Up, "", "", false, typeof(FrmSelfSelect))]
        private void CmdUp()
        {
            if (tbSelfSelect.DataSource != null)
            {
                int lastIndex = tbSelfSelect.DataSource.Count() - 1;
                // Moves up one row and stops at 0; from the −1 set by SetTable, the result is also
                // 0.
                tbSelfSelect.SingleSelctedIdx = Math.Max(0, tbSelfSelect.SingleSelctedIdx - 1);
                // The selected row is scrolled to the top: row 4 with 25-pixel rows gives an
                // offset of 100, stored as −100 in ScrolledHeight.
                var height = tbSelfSelect.SingleSelctedIdx * tbSelfSelect.RowHeight;

                tbSelfSelect.ScrollY.AutoScrollOffset = new Point(tbSelfSelect.ScrollY.AutoScrollOffset.X, height);
                tbSelfSelect.ScrollY.ScrolledHeight = -height;

                tbSelfSelect.ScrollY.Invalidate();
            }
        }

        [ShortCutObject("", Keys.Down, "", "", false, typeof(FrmSelfSelect))]
        private void CmdDown()
        {
            if (tbSelfSelect.DataSource != null)
            {
                int lastIndex = tbSelfSelect.DataSource.Count() - 1;
                // Stops at the last row; with an empty list lastIndex is −1, so the selection
                // stays at −1.
                tbSelfSelect.SingleSelctedIdx = Math.Min(lastIndex, tbSelfSelect.SingleSelctedIdx + 1);
                var height = tbSelfSelect.SingleSelctedIdx * tbSelfSelect.RowHeight;

                tbSelfSelect.ScrollY.AutoScrollOffset = new Point(tbSelfSelect.ScrollY.AutoScrollOffset.X, height);
                tbSelfSelect.ScrollY.ScrolledHeight = -height;

                tbSelfSelect.ScrollY.Invalidate();
            }
        }

        /// <summary>
        /// Only the designer container is disposed here; the pens, brushes, bitmap and timer
        /// created in Init are not.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The sizes set here are overridden in the constructor right after this call.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(238, 215);
            this.MinimumSize = new Size(185, 160);
            this.Name = "FrmSelfSelect";
            this.Text = "自选";
            this.ResumeLayout(false);
        }

        #region 自选股的栏

        /// <summary>
        /// 表格设置
        /// </summary>
        private abstract class SetterTable
        {
            /// <summary>
            /// Keeps the owning form so SetTable can reach its private table, current-setter and
            /// rebinding fields.
            /// </summary>
            public SetterTable(FrmSelfSelect frm)
            {
                this.FrmSelfSelect= frm;
            }

            protected FrmSelfSelect FrmSelfSelect { get; set; }
            private List<DrwTable<StockInfo>.ColumnHeader> _HeaderS;
            /// <summary>
            /// Built once per setter and cached, so the same header objects are re-added on each
            /// switch; every column except the row-number column is left-aligned.
            /// </summary>
            public List<DrwTable<StockInfo>.ColumnHeader> HeaderS
            {
                get
                {
                    if (_HeaderS == null)
                    {
                        var l = GetColumnsCore();
                        if (l != null)
                        {
                            for (int i = 1; i < l.Count; i++)
                            {
                                l[i].StringFormat = StringFormats.MiddleLeft;
                            }
                        }

                        _HeaderS = l;

                    }

                    return _HeaderS;
                }
            }

            /// <summary>
            /// 获取表头栏列表
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetVisibleColIdx(bool isVisible = true)
            {
                // Returns the indexes whose IsVisiable equals the argument, in column order; an
                // empty list when none match.
                List<int> res = new List<int>();
                for (int i = 0; i < HeaderS.Count; i++)
                {
                    if (HeaderS[i].IsVisiable == isVisible)
                    {
                        res.Add(i);
                    }
                }
                return res;
            }

            /// <summary>
            /// 设置表格列
            /// </summary>
            /// <param name="tb"></param>
            public void SetTable(DrwTable<StockInfo> tb)
            {
                // Set first so a favourites-change event during the rebuild already uses this
                // setter.
                this.FrmSelfSelect.setterNow = this;

                //置空
                tb.DataSource = null;
                // The data source is cleared before the columns, so the table has no rows bound
                // while its columns change.
                tb.Columns.Items.Clear();
                foreach (var header in this.HeaderS)
                {
                    tb.Columns.Add(header);
                }

                //获取窗体表格表头编辑过的信息
                var modelData = TableHeadLayout.TablesHead.Models.Find(a => a.Type == this.FrmSelfSelect.Model.Type);
                if (modelData != null)
                {
                    var dir = modelData.TableColUnvisible;
                    if (dir.ContainsKey(TableHeaderModelName))
                    {
                        this.FrmSelfSelect.tbSelfSelect.Columns.SetVisibleColIdx(dir[TableHeaderModelName], false);
                    }
                }


                // Binding and resetting the selection to −1 happen with the flag raised, so
                // neither change is broadcast; the flag is lowered again before returning.
                this.FrmSelfSelect.setterChanging = true;
                tb.DataSource = GetInfoList();
                tb.SingleSelctedIdx = -1;
                this.FrmSelfSelect.setterChanging = false;
                Style.TableSetCellPaddingIfFormatLeft(tb);
            }

            protected virtual List<DrwTable<StockInfo>.ColumnHeader> GetColumnsCore()
            {
                List<DrwTable<StockInfo>.ColumnHeader> header = new List<DrwTable<StockInfo>.ColumnHeader>();
                // Column 0 is the row-number column that the form paints itself.
                header.Add(new DrwTable<StockInfo>.ColumnHeader("", "序号", 40, 0) { IsDrawCustom = true, Color = Color.White, StringFormat = StringFormats.MiddleCenter });
                // Adds a column for each entry of the data type's field dictionary, skipping
                // entries with zero width or no name; an unknown type adds none.
                if (StockInfo.DicType.TryGetValue(DataItemType, out var dic1))
                {
                    foreach (var item in dic1.Values)
                    {
                        if (item.ColLength == 0 || string.IsNullOrEmpty(item.ColName))
                            continue;
                        header.Add(new DrwTable<StockInfo>.ColumnHeader(item.PiName, item.ColName, item.ColLength, 0) { IsDrawCustom = true, StringFormat = StringFormats.MiddleLeft });
                    }
                }
                // Indexes 1 and 2 need at least two dictionary columns; with fewer, these lines
                // throw.
                header[1].Color = Color.White;
                header[2].DontAutoGetValueWhenStringNull = true;
                return header;
            }


            protected abstract Type DataItemType { get; }
            public abstract string BtnName { get; }
            public abstract string TableHeaderModelName { get; }

            public abstract List<StockInfo> GetInfoList();
        }

        /// <summary>
        /// 设置全部自选
        /// </summary>
        private class SetterWhole : SetterTable
        {
            public SetterWhole(FrmSelfSelect frm) : base(frm)
            {
            }

            protected override Type DataItemType => typeof(HKStockInfo);
            public override string BtnName => "全部";
            public override string TableHeaderModelName => "SelfSelectWhole";

            /// <summary>
            /// Renames column 2 and inserts an open-interest column at index 8, which needs at
            /// least eight columns from the base list, then appends a settlement-price column at
            /// the end.
            /// </summary>
            protected override List<DrwTable<StockInfo>.ColumnHeader> GetColumnsCore()
            {
                var header = base.GetColumnsCore();
                header[2].Text = "代码/合约";
                header.Insert(8, new DrwTable<StockInfo>.ColumnHeader("OpenInterest", "持仓量", 80, 80));
                header.Add(new DrwTable<StockInfo>.ColumnHeader("SettlePrice", "结算价", 80, 80));
                return header;
            }

            /// <summary>
            /// Walks every info setter's symbols and keeps those whose symbol is a favourites key;
            /// order follows the setters and their dictionaries, and a symbol held by two setters
            /// appears twice.
            /// </summary>
            public override List<StockInfo> GetInfoList()
            {
                List<StockInfo> list = new List<StockInfo>();
                foreach (var all in InfoSetter.SetterList)
                {
                    foreach (var stock in all.TotalStock.Values)
                    {
                        if (CurrentInfo.Instance.SelfSelectedStock.ContainsKey(stock.Symbol))
                        {
                            list.Add(stock);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 设置股票自选
        /// </summary>
        private class SetterStock : SetterTable
        {
            public SetterStock(FrmSelfSelect frm) : base(frm)
            {
            }
            protected override Type DataItemType => typeof(HKStockInfo);
            public override string BtnName => "港股";
            public override string TableHeaderModelName => "SelfSelectHKStock";

            public override List<StockInfo> GetInfoList()
            {
                // The HK setter is found by its runtime type name; if none matches, an empty list
                // is returned.
                var s = InfoSetter.SetterList.FirstOrDefault(s => s.GetType().Name == "InfoSetterHKStock");
                List<StockInfo> list = new List<StockInfo>();
                if (s != null)
                {
                    foreach (var stock in s.TotalStock.Values)
                    {
                        if (CurrentInfo.Instance.SelfSelectedStock.ContainsKey(stock.Symbol))
                        {
                            list.Add(stock);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 设置期货自选
        /// </summary>
        private class SetterQH : SetterTable
        {
            public SetterQH(FrmSelfSelect frm) : base(frm)
            {
            }          
            /// <summary>
            /// Columns for this setter come from the futures data type's field dictionary instead
            /// of the HK one.
            /// </summary>
            protected override Type DataItemType => typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo);
            public override string BtnName => "期货";
            public override string TableHeaderModelName => "SelfSelectQH";

            public override List<StockInfo> GetInfoList()
            {
                // The futures setter is found by its runtime type name; if none matches, the list
                // is empty.
                var s = InfoSetter.SetterList.FirstOrDefault(s => s.GetType().Name == "InfoSetterFuture");
                List<StockInfo> list = new List<StockInfo>();
                if (s != null)
                {
                    foreach (var stock in s.TotalStock.Values)
                    {
                        if (CurrentInfo.Instance.SelfSelectedStock.ContainsKey(stock.Symbol))
                        {
                            list.Add(stock);
                        }
                    }
                }
                return list;
            }
        }

        #endregion

        /// <summary>
        /// 右键弹窗菜单
        /// </summary>
        internal class ContextMenuForm : GALMEZA.UI.Core.Forms.MenuForm
        {
            /// <summary>
            /// Each menu row is 24 pixels high; sizing, hit testing and painting all use this
            /// value.
            /// </summary>
            private static readonly int _itemHeight = 24;
            private int _selectedIndex;
            private Control _owner;
            private Color FocusBackColor;

            private int SelectedIndex
            {
                get => _selectedIndex;
                set
                {
                    // An unchanged value returns early with no repaint; other values are clamped
                    // to 0 … item count − 1 and trigger one.
                    if (value == _selectedIndex)
                    {
                        return;
                    }

                    _selectedIndex = value;
                    if (_selectedIndex < 0)
                    {
                        _selectedIndex = 0;
                    }

                    if (_selectedIndex >= _items.Count)
                    {
                        _selectedIndex = _items.Count - 1;
                    }

                    Invalidate();

                }
            }

            private readonly List<string> _items = new List<string> { "导入", "导出" };
            /// <summary>
            /// Only one menu exists at a time; OnClosed clears this field so the next Show creates
            /// a new menu.
            /// </summary>
            private static ContextMenuForm _instance;

            /// <summary>
            /// The popup style and double-buffered painting are set at creation; the highlight
            /// colour is read once from the style property for this type.
            /// </summary>
            private ContextMenuForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                Win32.SetWindowLong(Handle, Win32.GWL_STYLE, Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                FocusBackColor = Style.MouseEnteredBgColorProperty.GetValue<Color>(GetType());
            }
            public static void Show(Control owner, Point location)
            {
                if (_instance == null)
                {
                    _instance = new ContextMenuForm();
                }

                _instance.SetOwner(owner, location);
                var refForm = owner.FindForm();
                // Hidden before Show so a menu left open from an earlier right-click can be shown
                // again with a new owner and location.
                _instance.Visible = false;
                _instance.Show(refForm);
            }

            private void MenuForm_Click(int hitIndex)
            {
                // The menu is closed, which also clears the shared instance, before the chosen
                // action opens its own dialog.
                _owner.Invalidate();
                _instance.Close();
                switch (hitIndex)
                {
                    // Index 0 opens the import dialog modally; an index past the last item does
                    // nothing.
                    case 0:
                        new InputOutputForm().ShowDialog();
                        break;
                    case 1:
                        try
                        {
                            FolderBrowserDialog f = new FolderBrowserDialog();
                            f.Description = "请选择保存位置";
                            if (f.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(f.SelectedPath))
                            {
                                // Exports all favourites, not just the current button's rows,
                                // removes the internal columns and moves the code and name columns
                                // to the front.
                                var table = CurrentInfo.Instance.SelfSelectedStock.Values.ToList().ToDataTable();
                                table.Columns.Remove("Data");
                                table.Columns.Remove("PreNewestPrice");
                                table.Columns.Remove("LotSize");
                                table.Columns.Remove("SpreadLevel");
                                table.Columns.Remove("Zhangdie");
                                table.Columns["合约/代码"].SetOrdinal(0);
                                table.Columns["名称"].SetOrdinal(1);
                                // The letters before yyyy are not format specifiers, so they pass
                                // through literally and the file name ends with today's date and
                                // ".xls".
                                CommonLb.ExcelHelper.TableToExcelNpoi(table, f.SelectedPath + "\\" + DateTime.Today.ToString("自选导出yyyy-MM-dd") + ".xls");
                                FrmMsg.ShowDialog(null, new Size(240, 116), "导出结果", "导出成功");
                            }
                        }
                        catch (Exception e)
                        {
                            var font = FontCommon.MsgTextFontBig;
                            FrmMsg.ShowDialog((g, rect) =>
                            {
                                using (SolidBrush brush = new SolidBrush(Color.FromArgb(36, 56, 83)))
                                    g.DrawString("导出失败", font, brush, new Rectangle(rect.X + 65, rect.Y + 30, rect.Width, rect.Height));
                            }, new Size(240, 116), "导出结果", "");
                            // Any exception while building or writing the file, such as a missing
                            // column name, shows the failure box and is logged; cancelling the
                            // folder dialog writes nothing and shows no message.
                            GALMEZA.Common.Logs.Logger.Singleton.Error("导出成交数据异常！", e);
                        }
                        break;
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                switch (e.KeyData)
                {
                    case Keys.Up:
                        // Up and Down go through the clamping SelectedIndex setter, so they stop
                        // at the first and last item.
                        SelectedIndex--;
                        break;
                    case Keys.Down:
                        SelectedIndex++;
                        break;
                    case Keys.End:
                        SelectedIndex = (_items.Count - 1);
                        break;
                    case Keys.Home:
                        SelectedIndex = 0;
                        break;
                    case Keys.Enter:
                        if (SelectedIndex >= 0 && SelectedIndex < _items.Count)
                        {
                            // Enter runs the highlighted item just as a click would.
                            MenuForm_Click(SelectedIndex);
                        }
                        break;
                    case Keys.Left:
                    case Keys.Right:
                    default:
                        break;
                }
            }

            private void SetOwner(Control owner, Point location)
            {
                _owner = owner;
                // Measures each item with the default font to get the widest text; the width is at
                // least 40 pixels and the height is 24 pixels per item, 48 for the two items.
                Graphics g = owner.CreateGraphics();
                var maxWidth = 0f;
                foreach (var item in _items)
                {
                    var size1 = g.MeasureString(item, DefaultFont);
                    if (maxWidth < size1.Width)
                    {
                        maxWidth = size1.Width;
                    }
                }
                g.Dispose();
                base.Height = (_items.Count - 1) * _itemHeight;
                Size = new Size(Math.Max(40, (int)maxWidth), _items.Count * _itemHeight);
                Location = location;
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                // Writes the field directly, skipping the setter's clamp, and repaints on every
                // move.
                _selectedIndex = YposToHitIndex(e.Y);
                Invalidate(); //hit index
            }

            private int YposToHitIndex(int y)
            {
                if (y - ClientRectangle.Top> 0)
                {
                    if (y <= ClientRectangle.Bottom)
                    {
                        // Splits the client height into two halves: with a 48-pixel height, y = 30
                        // gives 2 × 30 / 48 = 1; y at or above the top gives 0, and y below the
                        // bottom gives 1.
                        return 2 * (y - ClientRectangle.Top) / ClientRectangle.Height;
                    }
                    return 1;
                }
                return 0;
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                var hitIndex = TryGetItem(e.Y);
                MenuForm_Click(hitIndex);
            }

            private int TryGetItem(int y)
            {
                // Maps the click to an item by 24-pixel bands: y = 30 gives 1, the export item; y
                // = 50 gives 2, which matches no action.
                return (y - ClientRectangle.Y) / _itemHeight;
            }

            protected override void AddBackground(Graphics g)
            {
                var baseTop = (float)(this.ClientRectangle.Y + 2);
                // The text box is 14 pixels high, centred in the first 24-pixel row (top + 2 + 12
                // − 7), and moves down one row for each item.
                RectangleF rect = new RectangleF(this.ClientRectangle.X, baseTop + _itemHeight / 2 - 7, this.ClientRectangle.Width, 14);
                using (SolidBrush sb = new SolidBrush(this.BackColor))
                {
                    using (SolidBrush sb2 = new SolidBrush(this.ForeColor))
                    {
                        g.FillRectangle(sb, this.ClientRectangle);
                        var idx = -1;
                        foreach (var s in _items)
                        {
                            idx++;
                            // Only the highlighted item gets the hover background, inset by one
                            // pixel.
                            if (idx == this.SelectedIndex && this.SelectedIndex != -1)
                            {
                                var r = new RectangleF(ClientRectangle.X, _itemHeight * this.SelectedIndex, ClientRectangle.Width, _itemHeight);
                                r.Inflate(-1, -1);
                                Style.DrawTableCustomMouseEnterRowBg(r, g);
                            }
                            g.DrawString(s, Font, sb2, rect, StringFormats.MiddleCenter);
                            rect.Y += _itemHeight;
                        }
                    }
                }
            }

            protected override void OnClosed(EventArgs e)
            {
                // Clearing the instance makes the next right-click build a fresh menu.
                _instance = null;
            }
        }

        internal class InputOutputForm : NoBorderForm
        {
            private readonly TextBox _txtSymbol;
            private readonly DrwButton _button;

            public InputOutputForm()
            {
                Icon = Icon.FromHandle(CoreRes.icon_popFrm.GetHicon());
                Text = Desc = "导入自选";
                MinimizeBox = false;
                ClientSize = new Size(224, 175);
                StartPosition = FormStartPosition.CenterParent;

                // Multiline and no word wrap, so symbols can be pasted one per line.
                _txtSymbol = new TextBox
                {
                    Font = FontCommon.MsgTextFont,
                    Location = new Point(9, 33),
                    Size = new Size(206, 100),
                    Multiline = true,
                    WordWrap = false,
                    ScrollBars = ScrollBars.Vertical,
                    BackColor = Style.CmptBack,
                    ForeColor = Color.White,
                };
                _txtSymbol.BorderStyle = BorderStyle.None;
                Controls.Add(_txtSymbol);

                // The button is drawn by the form itself in AddBackground, not added to Controls.
                _button = new DrwButton(this)
                {
                    Text = "确认",
                };
                _button.Click += _button_Click;
            }

            private void _button_Click(object sender, EventArgs e)
            {
                // Passes the raw text to the favourites store, which returns how many symbols were
                // added; that count is shown before the dialog closes.
                var count = CurrentInfo.Instance.BatchAddSelfSelctedStock(_txtSymbol.Text);
                string count2 = "成功导入 " + count + " 条";
                FrmMsg.ShowDialog(null, new Size(240, 116), "导入结果", count2);
                Close();
            }

            protected override void AddBackground(Graphics g)
            {
                base.AddBackground(g);
                // The confirm button is placed at y = 141, aligned to the client width minus the
                // right padding.
                Style.DrawButtonsForMessage(g, ClientRectangle.Width - ClientPadding.Right, 141, _button);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // A mouse-down on the button is not passed to the base handler; anywhere else it
                // is.
                if (!_button.ClientRectangle.Contains(e.Location))
                {
                    base.OnMouseDown(e);
                }
            }
        }
    }
}
