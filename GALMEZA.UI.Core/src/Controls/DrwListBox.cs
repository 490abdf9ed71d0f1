/*
 * Draws a list of Select items as stacked fixed-height rows over a region of a host control, with
 * hover highlighting, cell borders and an optional outer highlight border. Making it Visible
 * registers it in Popups; while hidden, Draw paints nothing. Mouse moves and clicks hit-test the
 * ClientRectangle stored by the last Draw and turn the pointer's Y offset into a row index by
 * dividing by RowHeight. A click then sets SelectedIndex and raises CellMouseClick with that row's
 * item and rectangle, read from the enumerable cached by the ListSelect setter, so the list must
 * be assigned through that property.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using GALMEZA.UI.Core.ExtendEventArgs;
using System.Linq;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwListBox<T> : AModule
    {
        #region 公共属性
        private IEnumerable<T> _currentEnumable;
        public List<Select> ListSelect
        {
            get => _listSelect;
            set
            {
                _listSelect = value;
                // The cast through object succeeds only when List<Select> can be viewed as
                // IEnumerable<T>, as when T is Select; otherwise this setter throws
                // InvalidCastException. A null list stays null.
                _currentEnumable = (IEnumerable<T>)(object)_listSelect;
            }
        }

        /// <summary>
        /// 高亮边框
        /// </summary>
        public Color BorderHighlightColor { get; set; }

        //是否高亮边框
        public bool IsHighlightBorder { get; set; }

        /// <summary>
        /// 是否可见：可见时作为弹出菜单，其下同一控件上的模块不响应鼠标
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                // Removing before the conditional add means repeated true assignments leave a
                // single entry, and false takes the list out of Popups.
                Popups.Remove(this);
                if (value)
                {
                    Popups.Add(this);
                }
            }
        }

        /// <summary>
        /// 模态窗口
        /// </summary>
        public Rectangle ModalRectangle { get; set; }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Image Image { get; set; }

        public int ImageLeft { get; set; }

        public int StringLeft { get; set; }

        public int StringTop { get; set; }

        public int RowHeight { get; set; }

        /// <summary>
        /// Set on each click inside the list, including clicks below the last row, before the row
        /// count is checked.
        /// </summary>
        public int SelectedIndex { get; private set; }

        public Color CellNormalBColor { get; set; }

        public Color CellBorderColor { get; set; }

        public event EventHandler<TableCellMouseClickEventArgs<T>> CellMouseClick;

        public Color MouseEnteredBgColor { get; set; }

        public Color MouseEnteredBorderColor { get; set; }

        /// <summary>
        /// Called twice per row with the row index, column 0, the text or image area, true, the
        /// Graphics and the tag "STR" or "IMAGE". The returned string is not used.
        /// </summary>
        public Func<int, int, RectangleF, bool, Graphics, string, string> CustomDrawCell { get; set; }

        public Action<int, T, RectangleF, Graphics> CustomMouseEnterRowBg { get; set; }

        #endregion

        #region 私有属性
        private List<Select> _listSelect;

        private bool _visible;

        private readonly Control _listBoxControl;

        //鼠标进入ListBox
        private bool _isMouseEntered;

        //鼠标进入行号
        private int _lbMouseEnterIdx;
        #endregion

        #region 构造函数
        public DrwListBox(Control control) : base(control)
        {
            _listBoxControl = control;
            _listBoxControl.MouseClick += Control_MouseClick;
            _listBoxControl.MouseMove += Control_MouseMove;
            // Default cell fill is opaque white, and the default cell border is invisible.
            CellNormalBColor = Color.FromArgb(255, 255, 255, 255);
            CellBorderColor = Color.Transparent;
            //默认高亮边框色
            BorderHighlightColor = Style.Color_3379F3;
        }
        #endregion

        #region EventHandle
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (ClientRectangle.Contains(e.Location))
            {
                _isMouseEntered = true;
                // RowHeight must be nonzero. Example: Top 100, RowHeight 20 and pointer Y 145 give
                // (145 - 100) / 20 = 2, the third row.
                _lbMouseEnterIdx = (e.Y - ClientRectangle.Top) / RowHeight;
            }
            else
            {
                _isMouseEntered = false;
            }
            // Repaints on every move, inside or outside the list.
            Invalidate(ClientRectangle);
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            Rectangle listRect = ClientRectangle;
            if (listRect.Contains(e.Location))
            {
                _isMouseEntered = true;
                _lbMouseEnterIdx = (e.Y - listRect.Top) / RowHeight;
                
                SelectedIndex = _lbMouseEnterIdx;
                // A click with no list, or below the last row, changes SelectedIndex but raises no
                // event.
                if (ListSelect == null || _lbMouseEnterIdx >= ListSelect.Count) return;
                // The event carries the full-width rectangle of the clicked row, and the column is
                // always 0.
                Rectangle rectangle = new Rectangle(listRect.Left, listRect.Top + _lbMouseEnterIdx * RowHeight, listRect.Width, RowHeight);
                T item = _currentEnumable.ElementAt(_lbMouseEnterIdx);
                CellMouseClick?.Invoke(this, new TableCellMouseClickEventArgs<T>(_lbMouseEnterIdx, 0, item, rectangle));
            }
            else
            {
                // Outside clicks only clear the hover flag; nothing is repainted here.
                _isMouseEntered = false;
            }
        }

        /// <summary>
        /// ClientRectangle is updated even while hidden, and the mouse handlers do not check
        /// Visible, so they keep hit-testing this rectangle.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            if (Visible)
            {
                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    g.FillRectangle(brush, ClientRectangle);
                }
                int left = rect.Left;
                int top;
                // ListSelect must be non-null whenever Visible is true. Every item gets a row at
                // RowHeight steps from rect.Top, with no limit taken from rect.Height.
                for (int i = 0; i < ListSelect.Count; i++)
                {
                    top = rect.Top + i * RowHeight;
                    //每一行的矩形
                    Rectangle rectBgCell = new Rectangle(left, top, rect.Width, RowHeight);
                    //每一行的字符矩形
                    Rectangle rectString = new Rectangle(left + StringLeft, top + StringTop, rect.Width - StringLeft, RowHeight - StringTop);
                    //每一行的图片矩形
                    Rectangle rectImage = new Rectangle(left, top, StringLeft, RowHeight);
                    // Only the hovered row gets MouseEnteredBgColor. Every other row, and all rows
                    // when the pointer is outside, get CellNormalBColor.
                    if (_isMouseEntered)
                    {
                        if (_lbMouseEnterIdx == i)
                        {
                            using (SolidBrush brush = new SolidBrush(MouseEnteredBgColor))
                            {
                                g.FillRectangle(brush, rectBgCell);
                            }
                            // The hover border is drawn only when a border color has been set.
                            if (!MouseEnteredBorderColor.IsEmpty)
                            {
                                using (Pen bg_pen = new Pen(MouseEnteredBorderColor))
                                {
                                    g.DrawRectangle(bg_pen, rectBgCell);
                                }
                            }
                        }
                        else
                        {
                            using (SolidBrush brush = new SolidBrush(CellNormalBColor))
                            {
                                g.FillRectangle(brush, rectBgCell);
                            }
                        }
                    }
                    else
                    {
                        using (SolidBrush brush = new SolidBrush(CellNormalBColor))
                        {
                            g.FillRectangle(brush, rectBgCell);
                        }
                    }
                    //画cell边框
                    using (Pen borderPen = new Pen(CellBorderColor, 1))
                    {
                        // Inflating by 1 px on each side makes neighbouring rows share their
                        // border lines.
                        g.DrawRectangle(borderPen, Rectangle.Inflate(rectBgCell, 1, 1));
                    }
                    //row value
                    using (SolidBrush brush = new SolidBrush(ForeColor))
                    {
                        // Text is drawn at a point rather than into rectString, so it is neither
                        // wrapped nor clipped. CustomDrawCell then draws over the row afterwards.
                        g.DrawString(ListSelect[i].SelectText, Font, brush, left + StringLeft, top + StringTop);
                        if (CustomDrawCell != null)
                        {
                            CustomDrawCell.Invoke(i, 0, rectString, true, g, "STR");
                            CustomDrawCell.Invoke(i, 0, rectImage, true, g, "IMAGE");
                        }
                    }
                }

                // The outer highlight border is drawn last, over the rows.
                if (IsHighlightBorder)
                {
                    using (Pen hl_pen = new Pen(BorderHighlightColor))
                    {
                        g.DrawRectangle(hl_pen, rect);
                    }
                }
            }
        }
        #endregion
    }
}
