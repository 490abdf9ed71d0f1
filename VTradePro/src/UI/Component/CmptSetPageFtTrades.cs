/*
 * Presents an editable table of per-contract trade settings (contract, quantity, over-price buy
 * and sell units, stop-loss and take-profit with a price-type combo), loaded from
 * FtTradesData.Current.Items and written back through FtTradesData.Save. CustomDrawCell paints
 * every cell and records each field's hit rectangle on the row's DataTemplate. The click handler
 * then uses those rectangles either to delete a row or to open the shared TableInputTextBox over a
 * field, where a per-column TableCOLSelecter converts text to and from the row. FtSet holds the
 * row list that serves as the table's data source, plus the set of contract keys no row uses yet;
 * that set feeds the search box and keeps a key from being assigned to two rows. Click, button and
 * mouse handlers are attached only by InjectEventToControl and detached by RemoveEventFromControl.
 */
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.Global;

namespace VTradePro.UI.Component
{
    class CmptSetPageFtTrades : AModule, ITabPage, IInjectToControl
    {
        /// <summary>
        /// Tab strip with one tab; that tab's handler calls SetMarketType, which is where rows get
        /// built from stored data.
        /// </summary>
        DrwBtnGroup btnGroupMarket;
        /// <summary>
        /// One floating editor reused for every editable cell: EnterEdit places it over a field,
        /// and it is hidden by a click elsewhere, by a new cell click or by Save.
        /// </summary>
        TableInputTextBox txtInput;

        /// <summary>
        /// Owns the row list shown by tbData and the pool of contract keys still free; row adds,
        /// deletes, reloads and contract changes all go through it or its DataList.
        /// </summary>
        FtSet ftSet = new FtSet();

        #region 按钮
        DrwButton btnSave; //保存
        DrwButton btnAdd;//添加
        DrwButton btnCancel;//取消编辑
        #endregion

        DrwTable<DataTemplate> tbData;
        /// <summary>
        /// Row most recently clicked in the table; Control_MouseClick only hides the editor once
        /// this has been set, and CustomDrawCell compares against it when deciding whether to draw
        /// the name error border.
        /// </summary>
        DataTemplate _currentData;

        /// <summary>
        /// Per-instance, unlike the static selectors below, because it needs this page's ftSet to
        /// claim and release contract keys; the numeric selectors hold no state and can be shared.
        /// </summary>
        TableCOLSelecter COLNameCode;
        public static readonly TableCOLSelecter COLVolNum = new COL_VolNum();
        public static readonly TableCOLSelecter COLOverBuy = new COL_OverBuy();
        public static readonly TableCOLSelecter COLOverSell = new COL_OverSell();
        public static readonly TableCOLSelecter COLOpenLoss = new COL_OpenLoss();
        public static readonly TableCOLSelecter COLOpenProfit = new COL_OpenProfit();


        /// <summary>
        /// Red one-pixel pen for the border drawn around any field whose Error flag is set on its
        /// row.
        /// </summary>
        Pen PenError;



        public CmptSetPageFtTrades(Form control) : base(control)
        {
            Init(control);
        }

        /// <summary>
        /// Column order here must stay aligned with the COL enum, because CellMouseClick and
        /// CustomDrawCell cast the column index straight to COL (0 = NAME through 6 = DELETE). The
        /// editor's VisibleChanged and the form's VisibleChanged are attached here and are not
        /// removed by RemoveEventFromControl; all other handlers wait for InjectEventToControl.
        /// </summary>
        private void Init(Form control)
        {
            PenError = new Pen(Style.ColorRedZhang, 1f);
            COLNameCode = new COL_NameCode(this);

            txtInput = new TableInputTextBox(control);
            tbData = new DrwTable<DataTemplate>(Control);
            tbData.RowHeight = 28;
            tbData.IsResetOnDataSourceChange = false;
            tbData.AllowUserToSelctedRows = true;
            // The seven widths add up to 620 pixels (117 + 41 + 77 + 77 + 134 + 134 + 40), which
            // fits inside the 624-pixel-wide rectangle Draw gives the table.
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrNameAndSymbol", "合约", 117f) { IsDrawCustom = true, StringFormat = StringFormats.MiddleLeft });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrVolNum", "数量", 41f) { IsDrawCustom = true });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrOverBuy", "超价买单位", 77f) { IsDrawCustom = true });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrOverSell", "超价卖单位", 77f) { IsDrawCustom = true });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrOpenLoss", "止损", 134f) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("StrOpenProfit", "止盈", 134f) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
            tbData.Columns.Add(new DrwTable<DataTemplate>.ColumnHeader("Symbol", "操作", 40f) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
            tbData.IsHaveHeader = true;
            tbData.IsDrawHGrid = true;
            tbData.IsDrawVGrid = true;
            tbData.CustomDrawCell = CustomDrawCell;
            tbData.ShowScrollBar = true;
            tbData.NeedScrollBar = true;
            tbData.SetScrollBar(true);
            txtInput.BackColor = tbData.ItemBackColor;
            Style.TableSetCellPaddingIfFormatLeft(tbData);
            // Wheel scrolling is decided per event by CanMouseWheel, which refuses it while the
            // editor or any price-type dropdown is open.
            tbData.ScrollY.EnableMouseWheel = CanMouseWheel;

            btnSave = new DrwButton(Control) { Text = "保存" };
            btnAdd = new DrwButton(Control) { Text = "添加" };

            btnCancel = new DrwButton(Control) { Text = "取消编辑" };
            btnCancel.SetStyleToButtonTabNoBack();

            btnGroupMarket = new DrwBtnGroup(control);
            // Both this tab and BtnCancel_Click reload rows only through SetMarketType.
            btnGroupMarket.Add("期货设置", (s, e) => { SetMarketType(); }).SetStyleToButtonTabHLikeLable();

            btnGroupMarket.SelectedIndex = 0;
            txtInput.VisibleChanged += TxtInput_VisibleChanged;
            // Hiding the form acts like Cancel, so unsaved row edits are discarded.
            if (control != null)
            {
                control.VisibleChanged += Frm_VisibleChanged;
            }
        }

        /// <summary>
        /// Reacts only to the hide transition. Rows are disposed and rebuilt from
        /// FtTradesData.Current.Items, so unsaved edits do not survive closing the window; a sender
        /// that is not a Form is ignored.
        /// </summary>
        private void Frm_VisibleChanged(object sender, EventArgs e)
        {
            Form frm = sender as Form;
            if (frm != null && !frm.Visible)
            {
                BtnCancel_Click(null, null);
            }
        }

        /// <summary>
        /// Rebuilds every row from the stored items. Each new DataTemplate keeps the stored
        /// FtTradeInfo itself as Data, so SaveToData later writes into those same objects. The
        /// table and the search box receive FtSet's live list and key set, which later edits change
        /// in place. The first row is selected when there is one; any other tab index does nothing.
        /// </summary>
        private void SetMarketType()
        {
            if (btnGroupMarket.SelectedIndex == 0)
            {
                ftSet.SetSource(from s in FtTradesData.Current.Items select new DataTemplate(s, Control));
                tbData.DataSource = ftSet.DataList;
                txtInput.SearchTextBoxAttacher.DataSource = ftSet.CanAddKeySet;
                txtInput.SearchTextBoxAttacher.Finder = SearchTextBoxAttacher.DefautlFinderToString;
                if (ftSet.DataList.Count > 0)
                {
                    tbData.SingleSelctedIdx = 0;
                }
            }

        }




        #region 重写
        /// <summary>
        /// Every price-type combo is hidden first, and CustomDrawCell sets Visable back to true for
        /// the loss and profit cells it paints in this pass, so combos of rows it does not reach
        /// stay hidden. Layout is fixed: tab strip at (70,34), table at (70,63) sized to seven rows
        /// (7 × 28 = 196 pixels), and the three buttons right-aligned 8 pixels inside the right
        /// edge at y 288.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            foreach (var item in ftSet.DataList)
            {
                item.cbLossPriceType.Visable = false;
                item.cbProfitPriceType.Visable = false;
            }
            Rectangle rectBtnGroup = new Rectangle(70, 34, 624, 26);
            btnGroupMarket.Draw(g, rectBtnGroup);

            #region 渲染数据  
            Rectangle rectBoard = new Rectangle(70, 63, 624, tbData.RowHeight * 7);
            tbData.Draw(g, rectBoard);
            #endregion
            Style.DrawButtonsForMessage(g, rect.Right - 8, 288, btnCancel, btnAdd, btnSave);

        }

        /// <summary>
        /// Records the pointer so CustomDrawCell can pick the hover version of the delete icon; it
        /// only updates the field and does not request a repaint.
        /// </summary>
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            ptMoving = e.Location;
        }
        #endregion


        #region 自定义方法
        /// <summary>
        /// Disposes each row, which detaches its combo handlers and disconnects its combos from the
        /// control, then rebuilds all rows from the last saved data. New rows and edits made since
        /// the last save are dropped. Also called with null arguments when the form hides.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            foreach (var item in ftSet.DataList)
            {
                item.Dispose();
            }
            SetMarketType();
        }

        /// <summary>
        /// Hides the editor, copies every row back into its FtTradeInfo, and replaces the stored
        /// item list with only the rows that have Data and a non-empty Symbol. A row whose contract
        /// was never accepted (Symbol left empty by Dequeue or a rejected Enqueue) is left out of
        /// storage but stays in DataList and on screen until the next reload. It also runs right
        /// after a delete, so deleting one row saves every other row's pending edits too.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            if (txtInput.Visible)
            {
                txtInput.Visible = false;
            }

            List<FtTradeInfo> list = new List<FtTradeInfo>();
            foreach (DataTemplate dt in ftSet.DataList)
            {
                dt.SaveToData();
                if (dt.Data != null && !string.IsNullOrEmpty(dt.Symbol))
                {
                    list.Add(dt.Data);
                }
            }
            FtTradesData.Current.Items = list;
            FtTradesData.Save();
            tbData.DataSource = ftSet.DataList;
            this.Control.Invalidate();
        }

        /// <summary>
        /// A new row starts with quantity 1 and the default over-price units. It is flagged
        /// ErrorNameCode because it has no contract yet, so its name cell gets the red border. It
        /// is appended to FtSet's DataList, the list SetMarketType and BtnSave_Click give the table
        /// as its source, and is then selected and scrolled into view.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            DataTemplate dt = new DataTemplate(Control);
            dt.ErrorNameCode = true;
            ftSet.DataList.Add(dt);
            int idx = ftSet.DataList.Count - 1;
            tbData.SingleSelctedIdx = idx;
            tbData.ScrollIntoScreen(idx);
        }

        /// <summary>
        /// Refuses wheel scrolling while the editor is shown or any row's loss or profit dropdown
        /// is open. Otherwise scrolling is allowed only over the data area, which is the table's
        /// client rectangle minus its header row. For a table at (70,63,624,196) with RowHeight 28,
        /// that is y from 91 up to, but not including, 259.
        /// </summary>
        private bool CanMouseWheel(MouseEventArgs e)
        {
            if (txtInput.Visible)
            {
                return false;
            }
            foreach (DataTemplate item in ftSet.DataList)
            {
                if (item.cbLossPriceType.DropDown)
                {
                    return false;
                }
                if (item.cbProfitPriceType.DropDown)
                {
                    return false;
                }
            }
            Rectangle rect = tbData.ClientRectangle;
            rect.Y += tbData.RowHeight;
            rect.Height -= tbData.RowHeight;
            return rect.Contains(e.Location);

        }

        /// <summary>
        /// Hooked to MouseDown on the host control. A press inside the open editor is ignored.
        /// Otherwise, once any row has been clicked, the editor is hidden, and
        /// TxtInput_VisibleChanged then returns focus to the host.
        /// </summary>
        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (txtInput.Visible)
            {
                if (txtInput.Bounds.Contains(e.Location))
                {
                    return;
                }
            }
            if (_currentData != null)
            {
                txtInput.Visible = false;
                return;
            }
        }


        /// <summary>
        /// Selects and remembers the clicked row, closes any open editor, then either deletes or
        /// edits. In the operation column the row is removed only when the click falls inside the
        /// icon rectangle CustomDrawCell stored, and the change is saved at once. In every other
        /// column, EnterEdit decides whether the editor opens.
        /// </summary>
        private void TbData_CellMouseClick(object sender, TableCellMouseClickEventArgs<DataTemplate> e)
        {
            tbData.SingleSelctedIdx = e.RowIndex;
            this._currentData = e.Element;
            if (txtInput.Visible)
            {
                txtInput.Visible = false;
            }
            if (e.Element != null)
            {
                DataTemplate dt = e.Element;
                // ColumnIndex is cast straight to COL, which relies on the column order set up in
                // Init.
                if ((COL)e.ColumnIndex == COL.DELETE)
                {
                    if (dt.RectDelete.Contains(e.Location))
                    {
                        ftSet.Delete(dt);
                        BtnSave_Click(null, null);
                    }
                }
                else
                {
                    EnterEdit((COL)e.ColumnIndex, _currentData, e.CellRectangle, e.Location);
                }
            }
        }




        /// <summary>
        /// Whenever the editor hides, for whatever reason, keyboard focus returns to the host
        /// control.
        /// </summary>
        private void TxtInput_VisibleChanged(object sender, EventArgs e)
        {
            if (!txtInput.Visible)
            {
                Control.Focus();
            }
        }





        /// <summary>
        /// Picks the TableCOLSelecter for the column. Only the contract column turns on search
        /// suggestions and gets a placeholder; the placeholder is cleared first for every column.
        /// The editor opens only when the mouse lies inside the field rectangle the selector
        /// returns, which CustomDrawCell stored on the row at the last paint. For loss and profit
        /// that is the text area right of the combo, so a click on the combo does not open the
        /// editor. Returns false for the operation column, an unmapped column or a miss.
        /// </summary>
        private bool EnterEdit(COL col, DataTemplate data, RectangleF cellRect, Point ptMouse)
        {
            if (col == COL.DELETE)
            {
                return false;
            }

            TableCOLSelecter setter = null;
            txtInput.SearchTextBoxAttacher.Enable = col == COL.NAME;
            txtInput.PlaceHolder = null;
            switch (col)
            {
                case COL.NAME:
                    setter = COLNameCode;
                    txtInput.PlaceHolder = "HSI";
                    break;
                case COL.VOL:
                    setter = COLVolNum;
                    break;
                case COL.OVERBUY:
                    setter = COLOverBuy;
                    break;
                case COL.OVERSELL:
                    setter = COLOverSell;
                    break;
                case COL.LOSS:
                    setter = COLOpenLoss;
                    break;
                case COL.PROFIT:
                    setter = COLOpenProfit;
                    break;
                default:
                    break;
            }
            if (setter == null)
            {
                return false;
            }
            if (!setter.GetRectForTextBox(data, cellRect).Contains(ptMouse))
            {
                return false;
            }
            return txtInput.EnterEdit(setter, data, cellRect);

        }

        /// <summary>
        /// Paints one cell and stores the hit rectangles of its fields on the row. EnterEdit, the
        /// delete check and the combos rely on these, so a field is only clickable after it has
        /// been painted. When the given rectangle is shorter than RowHeight, painting is clipped to
        /// it, the layout is done at full row height, and the stored rectangles are cut back to the
        /// visible height. Returns the empty string in every case.
        /// </summary>
        private string CustomDrawCell(int row, int col, DataTemplate dt, RectangleF rct, bool isSelected, Graphics g)
        {
            string value = string.Empty;
            COL cOL = (COL)col;
            bool clip = rct.Height < tbData.RowHeight;
            float h = -1;
            Region rgn = null;
            // Example: with RowHeight 28 and a 10-pixel rectangle, h = 10. The clip is narrowed to
            // those 10 pixels, fields are laid out as in a 28-pixel row, and each stored hit
            // rectangle gets Height 10 so it stays within the painted strip.
            if (clip)
            {
                h = rct.Height;
                rgn = g.Clip;
                g.Clip = new Region(rct);
                rct.Height = tbData.RowHeight;
            }

            switch (cOL)
            {
                case COL.NAME:
                    // The name box is inset one pixel on each side. When the column pads
                    // left-aligned text, the box is shifted left by that padding and keeps its
                    // width.
                    rct = new RectangleF(rct.X + 1, rct.Y + 1, rct.Width - 2, rct.Height - 2);
                    if (col >= 0 && col < tbData.Columns.Count)
                    {
                        var cell = tbData.Columns[col];
                        if (cell.IsCellPadding)
                        {
                            rct.X -= cell.CellPadding.Left;
                        }
                    }
                    dt.RctNameCode = rct;
                    if (dt.ErrorNameCode)
                    {
                        //如果正在编辑这个合约那么框起来的话会盖住它，所以还是就这样好了
                        if (dt != _currentData || txtInput.COLSelecter != COLNameCode)
                        {
                            g.DrawRectangle(PenError, (int)rct.X, (int)rct.Y, (int)rct.Width, (int)rct.Height);
                        }
                    }
                    if (clip)
                    {
                        dt.RctNameCode.Height = h;
                    }
                    break;
                case COL.VOL:
                    // Same one-pixel inset as the name box; the statement sets both the local
                    // rectangle and the row's stored hit rectangle.
                    rct = dt.RctVolNum = new RectangleF(rct.X + 1, rct.Y + 1, rct.Width - 2, rct.Height - 2);
                    if (dt.ErrorVolNum)
                    {
                        g.DrawRectangle(PenError, (int)rct.X, (int)rct.Y, (int)rct.Width, (int)rct.Height);
                    }
                    if (clip)
                    {
                        dt.RctVolNum.Height = h;
                    }
                    break;
                case COL.OVERBUY:
                    rct = dt.RctOverBuy = new RectangleF(rct.X + 1, rct.Y + 1, rct.Width - 2, rct.Height - 2);
                    if (dt.ErrorOverBuy)
                    {
                        g.DrawRectangle(PenError, (int)rct.X, (int)rct.Y, (int)rct.Width, (int)rct.Height);
                    }
                    if (clip)
                    {
                        dt.RctOverBuy.Height = h;
                    }
                    break;
                case COL.OVERSELL:
                    rct = dt.RctOverSell = new RectangleF(rct.X + 1, rct.Y + 1, rct.Width - 2, rct.Height - 2);
                    if (dt.ErrorOverSell)
                    {
                        g.DrawRectangle(PenError, (int)rct.X, (int)rct.Y, (int)rct.Width, (int)rct.Height);
                    }
                    if (clip)
                    {
                        dt.RctOverSell.Height = h;
                    }
                    break;
                case COL.LOSS:
                    // Example for a 134-pixel cell at x 0, 28 high: the combo gets (8, 3, 68, 22)
                    // because (28 - 22) / 2 = 3, and the value text gets x 81 and width 134 - 76 -
                    // 5 = 53 at full cell height. Only the text rectangle is tested by EnterEdit
                    // and outlined on error. When clipped, the combo is first drawn at 22 pixels,
                    // then its ClientRectangle is cut to the visible height.
                    dt.cbLossPriceType.Visable = true;
                    Rectangle rectCBLOSS = new Rectangle((int)rct.X + 8, (int)rct.Y + (int)(rct.Height - 22) / 2, 68, 22);
                    dt.cbLossPriceType.Draw(g, rectCBLOSS);
                    Rectangle rectTxtLOSS = new Rectangle(rectCBLOSS.Right + 5, (int)rct.Top, (int)(rct.Right - rectCBLOSS.Right - 5), (int)rct.Height);
                    g.DrawString(dt.StrOpenLoss, tbData.Font, new SolidBrush(tbData.ForeColor), rectTxtLOSS, StringFormats.MiddleLeft);
                    dt.RctLossPriceCB = rectCBLOSS;
                    dt.RctLossPriceTxt = rectTxtLOSS;
                    if (dt.ErrorLossPrice)
                    {
                        g.DrawRectangle(PenError, rectTxtLOSS.X + 1, rectTxtLOSS.Y + 1, rectTxtLOSS.Width - 2, rectTxtLOSS.Height - 2);
                    }
                    if (clip)
                    {
                        dt.RctLossPriceTxt.Height = h;
                        rectCBLOSS.Height = (int)h;
                        dt.cbLossPriceType.ClientRectangle = rectCBLOSS;
                    }
                    break;
                case COL.PROFIT:
                    // Laid out exactly like the loss cell, using the profit combo, the TarProfit
                    // text and the profit hit rectangles.
                    dt.cbProfitPriceType.Visable = true;
                    Rectangle rectCBProfit = new Rectangle((int)rct.X + 8, (int)rct.Y + (int)(rct.Height - 22) / 2, 68, 22);
                    dt.cbProfitPriceType.Draw(g, rectCBProfit);
                    Rectangle rectTxtProfit = new Rectangle(rectCBProfit.Right + 5, (int)rct.Top, (int)(rct.Right - rectCBProfit.Right - 5), (int)rct.Height);
                    g.DrawString(dt.StrOpenProfit, tbData.Font, new SolidBrush(tbData.ForeColor), rectTxtProfit, StringFormats.MiddleLeft);
                    dt.RctProfitPirceCB = rectCBProfit;
                    dt.RctProfitPirceTxt = rectTxtProfit;
                    if (dt.ErrorProfitPrice)
                    {
                        g.DrawRectangle(PenError, rectTxtProfit.X + 1, rectTxtProfit.Y + 1, rectTxtProfit.Width - 2, rectTxtProfit.Height - 2);
                    }
                    if (clip)
                    {
                        dt.RctProfitPirceTxt.Height = h;
                        rectCBProfit.Height = (int)h;
                        dt.cbProfitPriceType.ClientRectangle = rectCBProfit;
                    }
                    break;
                case COL.DELETE:
                    // Draws a 14-pixel icon centred in the cell with a 15-pixel square hit
                    // rectangle; the hover icon is used when the last position from
                    // Control_MouseMove lies inside it. For a 40 by 28 cell at (0,0) the rectangle
                    // is (13, 7, 15, 15).
                    int side = 14;
                    RectangleF delt = new RectangleF(rct.X + (rct.Width - side) / 2, rct.Y + (rct.Height - side) / 2, side + 1, side + 1);
                    g.DrawImage(delt.Contains(ptMoving) ? ProRes.icon_32_del_mov : ProRes.icon_32_del, delt);
                    dt.RectDelete = delt;
                    if (clip)
                    {
                        dt.RectDelete.Height = h;
                    }
                    break;
                default:
                    break;
            }

            // Restores the clip saved before narrowing, so later cells are not limited to this
            // cell's strip.
            if (clip && rgn != null)
            {
                g.Clip = rgn;
            }
            return value;
        }
        #endregion
        Point ptMoving;
        /// <summary>
        /// Values mirror the column indices in the order Init adds the columns; changing the order
        /// on either side breaks drawing, hit testing and deletion together.
        /// </summary>
        enum COL
        {
            NAME,
            VOL,
            OVERBUY,
            OVERSELL,
            LOSS,
            PROFIT,
            DELETE
        }

        /// <summary>
        /// Undoes InjectEventToControl handler by handler, removes the editor from the given
        /// control and hides every row's combos.
        /// </summary>
        void IInjectToControl.RemoveEventFromControl(Control control)
        {
            btnGroupMarket.RemoveEventFromControl(control);
            tbData.CellMouseClick -= TbData_CellMouseClick;
            btnSave.Click -= BtnSave_Click;
            btnAdd.Click -= BtnAdd_Click;
            btnCancel.Click -= BtnCancel_Click;
            Control.MouseDown -= Control_MouseClick;
            Control.MouseMove -= Control_MouseMove;
            control.Controls.Remove(txtInput);
            foreach (DataTemplate dt in ftSet.DataList)
            {
                dt.SetEnable(false);
            }
        }
        /// <summary>
        /// Attaches the click, button and mouse handlers, places the editor on the given control
        /// and shows every row's combos. Each += here needs a matching -= in
        /// RemoveEventFromControl, otherwise a repeated inject adds the handler a second time.
        /// </summary>
        void IInjectToControl.InjectEventToControl(Control control)
        {
            btnGroupMarket.InjectEventToControl(control);
            tbData.CellMouseClick += TbData_CellMouseClick;
            btnSave.Click += BtnSave_Click;
            btnAdd.Click += BtnAdd_Click;
            btnCancel.Click += BtnCancel_Click;
            Control.MouseDown += Control_MouseClick;
            Control.MouseMove += Control_MouseMove;
            control.Controls.Add(txtInput);
            foreach (DataTemplate dt in ftSet.DataList)
            {
                dt.SetEnable(true);
            }
        }

        /// <summary>
        /// One editable table row. It holds the working values edited on screen, the FtTradeInfo
        /// that SaveToData copies them into, the two price-type combos, the per-field hit
        /// rectangles written by CustomDrawCell, and the per-field error flags.
        /// </summary>
        class DataTemplate
        {
            /// <summary>
            /// Cached shortcuts whose ParaPrice gives new rows their default over-price units; they
            /// stay null while no matching shortcut exists, so each access repeats the lookup until
            /// one is found.
            /// </summary>
            private static ShortCutObject _DefaultOverBuy
                , _DefaultOverSell;
            /// <summary>
            /// 框
            /// </summary>
            public RectangleF RectDelete, RctNameCode, RctVolNum, RctOverBuy, RctOverSell, RctLossPriceCB, RctLossPriceTxt, RctProfitPirceCB, RctProfitPirceTxt;

            /// <summary>
            /// Each flag makes CustomDrawCell draw the red border around its field. ErrorNameCode
            /// is raised for a new row and whenever entered contract text is rejected, and it is
            /// cleared when a key is accepted.
            /// </summary>
            public bool ErrorNameCode, ErrorVolNum, ErrorOverBuy, ErrorOverSell, ErrorLossPrice, ErrorProfitPrice;


            public UnEditDrwComboBoxByTable<string> cbLossPriceType, cbProfitPriceType;
            public FtTradeInfo Data;
            /// <summary>
            /// A negative value displays as "--" through StrOpenLoss and StrOpenProfit. Both
            /// constructors call InitByInfo, which replaces this initial value with the stored one.
            /// </summary>
            public float CutLoss { get; set; } = int.MinValue;
            public float TarProfit { get; set; } = int.MinValue;
            /// <summary>
            /// Found by comparing ShortCutObject.GetBarkHash of a fixed shortcut name with each
            /// shortcut's BrackHashCode; the first match is kept.
            /// </summary>
            public static ShortCutObject DefaultOverBuy
            {
                get
                {
                    if (_DefaultOverBuy == null)
                    {
                        int hashOverBuy = ShortCutObject.GetBarkHash("L2超价买（限期货）");
                        _DefaultOverBuy = ShortCuts.DicCut.Values.FirstOrDefault(st => st.BrackHashCode == hashOverBuy);
                    }
                    return _DefaultOverBuy;
                }
            }
            public static ShortCutObject DefaultOverSell
            {
                get
                {
                    if (_DefaultOverSell == null)
                    {
                        int hashOverSell = ShortCutObject.GetBarkHash("L2超价卖（限期货）");
                        _DefaultOverSell = ShortCuts.DicCut.Values.FirstOrDefault(st => st.BrackHashCode == hashOverSell);
                    }
                    return _DefaultOverSell;
                }
            }
            /// <summary>
            /// Constructor for a brand-new row. It creates its own FtTradeInfo with quantity 1 and
            /// over-price units from the default shortcuts, or 0 when none is found, so SaveToData
            /// has a target before the row is ever saved.
            /// </summary>
            public DataTemplate(Control control)
            {
                FtTradeInfo newData = new FtTradeInfo();
                newData.OverBuy = DefaultOverBuy == null ? 0 : DefaultOverBuy.ParaPrice;
                newData.OverSell = DefaultOverSell == null ? 0 : DefaultOverSell.ParaPrice;
                newData.VolNum = 1;
                InitByInfo(newData);
                cbLossPriceType = new UnEditDrwComboBoxByTable<string>(control) { BorderColor = Style.TxtBorderColorCommon };
                cbProfitPriceType = new UnEditDrwComboBoxByTable<string>(control) { BorderColor = Style.TxtBorderColorCommon };
                Init();
            }
            /// <summary>
            /// One option list shared by every row's loss and profit combos, built once from
            /// FtTradesData's price-type strings; as a static initializer it is ready before any
            /// constructor runs.
            /// </summary>
            private static readonly List<CboxNum<string>> priceTypes = FtTradesData.GetLossPrifitTypeStringList().Select(s => new CboxNum<string>() { Number = s }).ToList();
            /// <summary>
            /// Constructor for a stored row. It edits the given FtTradeInfo directly, so SaveToData
            /// writes into the same object that sits in FtTradesData.Current.Items.
            /// </summary>
            public DataTemplate(FtTradeInfo info, Control control)
            {
                this.InitByInfo(info);
                cbLossPriceType = new UnEditDrwComboBoxByTable<string>(control) { BorderColor = Style.TxtBorderColorCommon };
                cbProfitPriceType = new UnEditDrwComboBoxByTable<string>(control) { BorderColor = Style.TxtBorderColorCommon };
                Init();
            }
            /// <summary>
            /// Copies stored values into the working properties. When the record has a Symbol but
            /// no Name, the name is looked up in DicSymbol2Name and written into the record as well
            /// as the row. The display key comes from info.GetNameAndSymbol, and FtSet compares
            /// that key with the DicNameCode2Symbol keys.
            /// </summary>
            public void InitByInfo(FtTradeInfo info)
            {
                this.Data = info;
                this.Symbol = info.Symbol;
                if (string.IsNullOrEmpty(info.Name) && info.Symbol != null && FtTradesData.DicSymbol2Name.TryGetValue(info.Symbol, out string value))
                {
                    info.Name = value;
                }
                this.Name = info.Name;
                this.StrNameAndSymbol = info.GetNameAndSymbol();
                this.VolNum = info.VolNum;
                this.OverBuy = info.OverBuy;
                this.OverSell = info.OverSell;
                this.CutLoss = info.CutLoss;
                this.LossType = info.LossType;
                this.ProfitType = info.ProfitType;
                this.TarProfit = info.TarProfit;
            }

            /// <summary>
            /// Both combos share priceTypes and start on the text for the row's current types. The
            /// change handlers are attached after those assignments, so the initial selection
            /// cannot reach them.
            /// </summary>
            private void Init()
            {

                cbProfitPriceType.DataSources = priceTypes;
                cbLossPriceType.DataSources = priceTypes;

                cbProfitPriceType.SelectedText = FtTradesData.GetString(ProfitType);
                cbLossPriceType.SelectedText = FtTradesData.GetString(LossType);
                cbProfitPriceType.SelectedValueChanged += CbProfitPriceType_SelectedValueChanged;
                cbLossPriceType.SelectedValueChanged += CbLossPriceType_SelectedValueChanged;
            }

            #region  列名
            public string Symbol
            {
                get; set;
            }
            public string Name
            {
                get; set;
            }
            public int VolNum { get; set; }
            public int OverBuy { get; set; }
            public int OverSell { get; set; }

            public FtPriceType LossType
            {
                get; set;
            }
            public FtPriceType ProfitType
            {
                get; set;
            }
            public string StrNameAndSymbol { get; set; }
            /// <summary>
            /// Negative quantities display as "--"; COL_VolNum never stores a negative value, so
            /// that case can only come from stored data.
            /// </summary>
            public string StrVolNum
            {
                get
                {
                    if (VolNum < 0)
                    {
                        return "--";
                    }
                    else
                    {
                        return VolNum.ToString();
                    }
                }
            }
            /// <summary>
            /// The cell shows OverBuy with a leading plus and OverSell with a leading minus, while
            /// the editor works on the bare number from GetStringFromData; for 5 the cell reads
            /// "+5" and the editor "5".
            /// </summary>
            public string StrOverBuy
            {
                get
                {
                    return $"+{OverBuy}";
                }
            }
            public string StrOverSell
            {
                get
                {
                    return $"-{OverSell}";
                }
            }
            /// <summary>
            /// Values below zero display as "--"; zero and positive values are formatted with the
            /// current culture.
            /// </summary>
            public string StrOpenLoss
            {
                get
                {
                    if (CutLoss < 0)
                    {
                        return "--";
                    }
                    return $"{CutLoss}";
                }
            }
            public string StrOpenProfit
            {
                get
                {
                    if (TarProfit < 0)
                    {
                        return "--";
                    }
                    return $"{TarProfit}";
                }
            }

            #endregion
            public override string ToString()
            {
                return Data?.ToString();
            }
            /// <summary>
            /// Writes the working values back into Data, the FtTradeInfo the row was built from or
            /// created. A missing Name is filled from DicSymbol2Name when the Symbol is known. A
            /// row without Data is left alone, and BtnSave_Click skips it as well.
            /// </summary>
            public void SaveToData()
            {
                if (Data == null)
                {
                    return;
                }
                Data.Symbol = Symbol;
                if (string.IsNullOrEmpty(this.Name) && !string.IsNullOrEmpty(Symbol) && FtTradesData.DicSymbol2Name.TryGetValue(Symbol, out string value))
                {
                    this.Name = value;
                }
                Data.Name = this.Name;
                Data.VolNum = VolNum;
                Data.OverBuy = OverBuy;
                Data.OverSell = OverSell;

                Data.LossType = LossType;
                Data.CutLoss = CutLoss;
                Data.TarProfit = TarProfit;
                Data.ProfitType = ProfitType;
            }

            /// <summary>
            /// Shows or hides both combos; inject and remove call it so the combos follow the
            /// page's attachment to the control.
            /// </summary>
            public void SetEnable(bool enable)
            {
                cbLossPriceType.Visable = enable;
                cbProfitPriceType.Visable = enable;
            }

            #region  CB   
            /// <summary>
            /// Maps the chosen text back to an FtPriceType and repaints the host; the value reaches
            /// the stored record only at the next SaveToData.
            /// </summary>
            private void CbLossPriceType_SelectedValueChanged(object sender, EventArgs e)
            {
                LossType = FtTradesData.GetLossPrifitType(cbLossPriceType.SelectedText);
                cbLossPriceType.Control?.Invalidate();
            }

            private void CbProfitPriceType_SelectedValueChanged(object sender, EventArgs e)
            {
                ProfitType = FtTradesData.GetLossPrifitType(cbProfitPriceType.SelectedText);
                cbProfitPriceType.Control?.Invalidate();
            }
            #endregion

            /// <summary>
            /// Detaches the change handlers and disconnects both combos from their control.
            /// BtnCancel_Click runs it for every row before the rows are rebuilt, and FtSet.Delete
            /// runs it for a removed row.
            /// </summary>
            public void Dispose()
            {
                cbProfitPriceType.SelectedValueChanged -= CbProfitPriceType_SelectedValueChanged;
                cbLossPriceType.SelectedValueChanged -= CbLossPriceType_SelectedValueChanged;
                cbLossPriceType?.DisConnectFromControl();
                cbProfitPriceType?.DisConnectFromControl();
            }
        }

        /// <summary>
        /// Keeps DataList, the list the table shows, together with _canAddKeysSet, the
        /// DicNameCode2Symbol keys no row holds. Contract changes from the editor go through
        /// Enqueue or Dequeue and removals through Delete, so a key leaves the set when a row takes
        /// it and returns when the row gives it up.
        /// </summary>
        class FtSet
        {
            /// <summary>
            /// Compared ignoring case, so a row's text that differs from a key only in letter case
            /// counts as that key here.
            /// </summary>
            private readonly HashSet<string> _canAddKeysSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public readonly List<DataTemplate> DataList = new List<DataTemplate>();
            /// <summary>
            /// Replaces the rows, adds every DicNameCode2Symbol key to the set, then removes the
            /// keys the new rows hold, which leaves all keys minus those in use. Example: keys A, B
            /// and C with loaded rows showing A and C leave only B available.
            /// </summary>
            public void SetSource(IEnumerable<DataTemplate> its)
            {
                lock (DataList)
                {
                    DataList.Clear();
                    DataList.AddRange(its);
                }

                foreach (var item in FtTradesData.DicNameCode2Symbol.Keys)
                {
                    _canAddKeysSet.Add(item);
                }
                foreach (var item in DataList)
                {
                    _canAddKeysSet.Remove(item.StrNameAndSymbol);
                }
            }

            /// <summary>
            /// Assigns a recognised key to a row; re-entering the row's current key changes
            /// nothing. If the key is free, the row's old key goes back into the set (when it is a
            /// dictionary key), the row takes the new symbol, name and key, and the new key leaves
            /// the set. If another row holds it, the row releases its old key, is flagged, and its
            /// symbol and text are cleared. Example: a row on A that enters free B returns A and
            /// takes B; entering C held elsewhere leaves it empty and red.
            /// </summary>
            public void Enqueue(DataTemplate dt, string key, string symbol, string name)
            {
                if (key == dt.StrNameAndSymbol)
                {
                    return;
                }
                if (_canAddKeysSet.Contains(key))
                {
                    if (dt.StrNameAndSymbol != null && FtTradesData.DicNameCode2Symbol.ContainsKey(dt.StrNameAndSymbol))
                    {
                        _canAddKeysSet.Add(dt.StrNameAndSymbol);
                    }
                    dt.ErrorNameCode = false;
                    dt.Symbol = symbol;
                    dt.Name = name;
                    dt.StrNameAndSymbol = key;
                    if (dt.StrNameAndSymbol != null && FtTradesData.DicNameCode2Symbol.ContainsKey(dt.StrNameAndSymbol))
                    {
                        _canAddKeysSet.Remove(dt.StrNameAndSymbol);
                    }
                }
                else
                {
                    if (dt.StrNameAndSymbol != null && FtTradesData.DicNameCode2Symbol.ContainsKey(dt.StrNameAndSymbol))
                    {
                        _canAddKeysSet.Add(dt.StrNameAndSymbol);
                    }

                    dt.ErrorNameCode = true;
                    dt.Symbol = string.Empty;
                    dt.StrNameAndSymbol = string.Empty;

                }
            }
            /// <summary>
            /// Used when the entered text matches no key. The row's old key is released, the row is
            /// flagged and its symbol cleared, and the entered text becomes its display text.
            /// </summary>
            public void Dequeue(DataTemplate dt, string key)
            {
                if (dt.StrNameAndSymbol != null && FtTradesData.DicNameCode2Symbol.ContainsKey(dt.StrNameAndSymbol))
                {
                    _canAddKeysSet.Add(dt.StrNameAndSymbol);
                }

                dt.ErrorNameCode = true;
                dt.Symbol = string.Empty;
                dt.StrNameAndSymbol = key;

            }

            /// <summary>
            /// Releases the row's key so another row can take it, removes the row under the same
            /// lock SetSource uses, and disposes it.
            /// </summary>
            public void Delete(DataTemplate dt)
            {
                if (dt.StrNameAndSymbol != null && FtTradesData.DicNameCode2Symbol.ContainsKey(dt.StrNameAndSymbol))
                {
                    _canAddKeysSet.Add(dt.StrNameAndSymbol);
                }
                lock (DataList)
                {
                    DataList.Remove(dt);
                }
                dt.Dispose();
            }

            /// <summary>
            /// Returns the live set itself, not a copy, so the search box given it in SetMarketType
            /// sees every later claim and release.
            /// </summary>
            public HashSet<string> CanAddKeySet
            {
                get
                {
                    return _canAddKeysSet;
                }
            }
        }

        /// <summary>
        /// Editor bridge for the contract column. Unlike the other selectors, it routes text
        /// through the owning page's FtSet so key bookkeeping stays consistent, and its wheel
        /// handler does nothing.
        /// </summary>
        class COL_NameCode : TableCOLSelecter
        {
            private CmptSetPageFtTrades _owner;
            public COL_NameCode(CmptSetPageFtTrades owner)
            {
                _owner = owner;
            }
            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate).StrNameAndSymbol;

            }
            /// <summary>
            /// Text is trimmed. Blank text leaves the row unchanged, apart from turning a null
            /// display key into an empty one. An exact key lookup is tried first; failing that, the
            /// first key in dictionary enumeration order that contains the text, ignoring case, is
            /// taken. Example: "hs" with no exact key picks the first key containing "HS" in any
            /// case. A match goes to Enqueue with the value's Key as symbol and Value as name; no
            /// match goes to Dequeue with the entered text.
            /// </summary>
            public override void SetStringToData(object it, string text)
            {
                DataTemplate dt = it as DataTemplate;
                if (dt != null)
                {
                    text = text?.Trim();
                    if (dt.StrNameAndSymbol == null)
                    {
                        dt.StrNameAndSymbol = string.Empty;
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        return;
                    }

                    bool find = true;
                    if (!FtTradesData.DicNameCode2Symbol.TryGetValue(text, out KeyValuePair<string, string> value))
                    {
                        find = false;
                        foreach (var item in FtTradesData.DicNameCode2Symbol)
                        {
                            if (item.Key.IndexOf(text, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                text = item.Key;
                                value = item.Value;
                                find = true;
                                break;
                            }
                        }
                    }
                    if (find)
                    {
                        _owner.ftSet.Enqueue(dt, text, value.Key, value.Value);
                        return;
                    }
                    _owner.ftSet.Dequeue(dt, text);
                }
            }
            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                //do nothing
            }

            /// <summary>
            /// Returns the name rectangle stored at the last paint and ignores cellRect; every
            /// selector below does the same for its own field.
            /// </summary>
            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctNameCode;
            }
        }
        class COL_VolNum : TableCOLSelecter
        {

            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate)?.StrVolNum;
            }
            /// <summary>
            /// Empty text stores 0, and text that is not an integer or is negative is ignored,
            /// keeping the old value. Example: "3" stores 3, while "-2" and "abc" leave the
            /// quantity as it was.
            /// </summary>
            public override void SetStringToData(object obj, string text)
            {
                DataTemplate dt = obj as DataTemplate;
                if (dt != null)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        dt.VolNum = 0;
                        return;
                    }
                    if (int.TryParse(text, out int value))
                    {
                        if (value >= 0)
                        {
                            dt.VolNum = value;
                        }
                    }
                }
            }

            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                TextBox_MouseWheel_Int(txtBox, e);
            }

            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctVolNum;
            }
        }
        class COL_OverBuy : TableCOLSelecter
        {

            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate).OverBuy.ToString();
            }
            /// <summary>
            /// Same rules as quantity: empty gives 0, a non-negative integer is stored, and
            /// anything else leaves OverBuy unchanged.
            /// </summary>
            public override void SetStringToData(object obj, string text)
            {
                DataTemplate dt = obj as DataTemplate;
                if (dt != null)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        dt.OverBuy = 0;
                        return;
                    }

                    if (int.TryParse(text, out int value))
                    {
                        if (value >= 0)
                        {
                            dt.OverBuy = value;
                        }
                    }
                }
            }

            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                TextBox_MouseWheel_Int(txtBox, e);
            }

            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctOverBuy;
            }
        }
        class COL_OverSell : TableCOLSelecter
        {

            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate).OverSell.ToString();
            }
            /// <summary>
            /// Same rules again, applied to OverSell; the "-" shown in the cell is only display and
            /// is never part of the edited value.
            /// </summary>
            public override void SetStringToData(object obj, string text)
            {
                DataTemplate dt = obj as DataTemplate;
                if (dt != null)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        dt.OverSell = 0;
                        return;
                    }

                    if (int.TryParse(text, out int value))
                    {
                        if (value >= 0)
                        {
                            dt.OverSell = value;
                        }
                    }
                }
            }

            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                TextBox_MouseWheel_Int(txtBox, e);
            }

            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctOverSell;
            }
        }
        class COL_OpenLoss : TableCOLSelecter
        {

            /// <summary>
            /// The editor starts from the displayed text, so a negative stop-loss opens as "--".
            /// </summary>
            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate).StrOpenLoss;
            }
            /// <summary>
            /// Parsed as a float using the current culture's number format; empty stores 0, while
            /// negative or unparsable text leaves CutLoss unchanged. Example: a "--" left untouched
            /// in the editor fails to parse, so the stored negative value remains.
            /// </summary>
            public override void SetStringToData(object obj, string text)
            {
                DataTemplate dt = obj as DataTemplate;
                if (dt != null)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        dt.CutLoss = 0;
                        return;
                    }

                    if (float.TryParse(text, out float value))
                    {
                        if (value >= 0)
                        {
                            dt.CutLoss = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the base class's float wheel helper instead of the integer one, since the field
            /// is a float.
            /// </summary>
            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                TextBox_MouseWheel_Float(txtBox, e);
            }


            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctLossPriceTxt;
            }
        }
        class COL_OpenProfit : TableCOLSelecter
        {

            public override string GetStringFromData(object dt)
            {
                return (dt as DataTemplate).StrOpenProfit;
            }
            /// <summary>
            /// Mirror of the stop-loss column for TarProfit, with the same rules for empty,
            /// negative and unparsable text.
            /// </summary>
            public override void SetStringToData(object obj, string text)
            {
                DataTemplate dt = obj as DataTemplate;
                if (dt != null)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        dt.TarProfit = 0;
                        return;
                    }

                    if (float.TryParse(text, out float value))
                    {
                        if (value >= 0)
                        {
                            dt.TarProfit = value;
                        }
                    }
                }
            }

            public override void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e)
            {
                TextBox_MouseWheel_Float(txtBox, e);
            }

            public override RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
            {
                return (dt as DataTemplate).RctProfitPirceTxt;
            }
        }
    }
}
