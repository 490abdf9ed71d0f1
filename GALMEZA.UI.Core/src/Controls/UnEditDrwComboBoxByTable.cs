/*
 * Draws a non-editable combo box as a text label plus an arrow button, with the list held in a
 * DrwTable painted inside a CmptMenu panel that is added as a child of the host control. Clicking
 * the label or the button toggles IsSelected, which swaps the arrow image and shows or hides the
 * panel. Picking a row copies its Number into the label, closes the panel and raises
 * SelectedValueChanged. The dropdown takes its position, its width and the button hit area from
 * the last Draw call, so Draw has to run before the list opens.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.UI.Core.ExtendEventArgs;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    public class UnEditDrwComboBoxByTable<T> : AModule
    {
        #region 属性

        /// <summary>
        /// Read only once, in the constructor, as the width of the single table column; setting it
        /// later does not resize that column.
        /// </summary>
        public int numberWidth;
        public bool isFillBtnImageRect;

        /// <summary>
        /// Width of the whole box from the last Draw; ShowCombobox uses it as the dropdown width.
        /// </summary>
        private int leftWidth;
        public Image ImageDown;
        public Image ImageUp;
        public DrwButton drwButton;
        public DrwLabel lbTextBoxEx;


        private CmptMenu menuEx;
        public DrwTable<CboxNum<T>> drwTable;
        private bool isSelected;
        public Color BorderColor;
        public bool IsRound;

        public string _Placeholder;

        public bool Visable { get; set; } = true;

        /// <summary>
        /// Tracks whether the list is open and picks the up or down arrow in CustomBg; it repaints
        /// only when the value actually changes.
        /// </summary>
        private bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    Invalidate();
                }
            }
        }
        #endregion
        #region 事件

        public DrwLabel LbTextBoxEx => lbTextBoxEx;

        #endregion

        public UnEditDrwComboBoxByTable(Control control) : base(control)
        {
            this.isFillBtnImageRect = false;
            this.ImageDown = Resources.CoreRes.icon_down_normal;
            this.ImageUp = Resources.CoreRes.icon_up;
            this.Control = control;
            this.BorderColor = Style.TxtBorderColorCommon;
            lbTextBoxEx = new DrwLabel(control);
            lbTextBoxEx.BackColor = Style.BackColorProperty.GetValue<Color>(this.GetType());
            lbTextBoxEx.Click += this.DrwButton_Click;
            lbTextBoxEx.TextAlign = ContentAlignment.MiddleLeft;
            lbTextBoxEx.IsClip = true;

            drwButton = new DrwButton(control);
            // Both the normal and the hover backgrounds use CustomBg, so the arrow looks the same
            // whether or not the mouse is over it.
            drwButton.CustomEnterBg = drwButton.CustomBg = CustomBg;
            drwButton.Click += DrwButton_Click;

            menuEx = new CmptMenu();
            menuEx.Visible = false;
            // The panel is a child of the host, so its Location is in host client coordinates, the
            // same space as this box's ClientRectangle.
            Control.Controls.Add(menuEx);
            menuEx.BringToFront();

            drwTable = new DrwTable<CboxNum<T>>(menuEx);
            drwTable.Columns.Add(new DrwTable<CboxNum<T>>.ColumnHeader("Number", "", numberWidth)); //占用第一列，显示各个条目
            drwTable.IsHaveHeader = false;
            drwTable.StringFormat = StringFormats.MiddleLeft;


            //自定义划过背景色
            drwTable.CustomMouseEnterRowBg = Style.TableCustomMouseEnterRowBg;
            drwTable.AllowUserToSelctedRows = true;

            drwTable.CellMouseClick += (s, e) =>
            {
                // The list is only visible while IsSelected is true, so this toggle normally
                // returns it to false and the arrow points down again.
                IsSelected = !IsSelected;
                lbTextBoxEx.Text = e.Element.Number.ToString();
                drwTable.Control.Hide();
                // Subscribers receive the table's cell-click arguments rather than an empty
                // EventArgs.
                SelectedValueChanged?.Invoke(this, e);
            };

            menuEx.CustomDraw = (g, rect) =>
            {
                // Shrinking by one pixel keeps the table inside the border CmptMenu draws after
                // rendering.
                rect.Inflate(-1, -1);
                drwTable.Draw(g, rect);
            };

            Control.MouseDown += Control_MouseDown;
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the arrow button area counts as inside; any other press on the host closes the
            // list. Presses inside the panel go to the panel, not to the host.
            var rect = btnRect;
            if (!rect.Contains(e.Location))
            {
                IsSelected = false;
                drwTable.Control.Hide();
            }
        }
        public event EventHandler<EventArgs> SelectedValueChanged;

        private Rectangle btnRect { get; set; }

        public string Placeholder { set => _Placeholder = value; }
        public string SelectedText {
            get { return lbTextBoxEx.Text; }
            set { lbTextBoxEx.Text = value; }
        }
        /// <summary>
        /// 表格是否已显示
        /// </summary>
        public bool DropDown => menuEx.Visible;

        public void CustomBg(DrwButton btn, Graphics g, Rectangle rect, Color color)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // The fill runs in high quality, while smoothing is reset below before the arrow image
            // is drawn.
            if (isFillBtnImageRect)
            {
                using (SolidBrush sb = new SolidBrush(ColorTranslator.FromHtml("#F4F4F7")))
                {
                    g.FillRectangle(sb, rect);
                }
            }
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

            // The arrow box is half the button width and 27% of its height, centred; for a 26x28
            // area that gives 13 by 7.56, offset 6.5 across and about 10.2 down.
            float scale = rect.Height * 0.27f;
            float margT = (rect.Height - scale) * 0.5f;
            float scaleW = rect.Width * 0.5f;
            float margW = (rect.Width - scaleW) * 0.5f;
            RectangleF drawRect = new RectangleF(rect.X + margW, rect.Top + margT, scaleW, scale);

            if (IsSelected)
            {
                if (ImageUp != null)
                {
                    g.DrawImage(ImageUp, drawRect);
                }
            }
            else
            {
                if (ImageDown != null)
                {
                    g.DrawImage(ImageDown, drawRect);
                }
            }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            var gp = this.IsRound ? DrawUtil.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height, 2) :
                                    DrawUtil.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height, 2, DrawUtil.RoundPos.Null);
            if (gp != null)
            {
                using (Pen sp = new Pen(BorderColor, 0.5f))
                {
                    g.DrawPath(sp, gp);
                }
            }
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
            leftWidth = rect.Width;
            //-2防止下边界线被背景遮盖
            int height = rect.Height - 2;
            //左上偏移一个像素后，调整宽高保证整个画板上的元素不会超出边界被遮盖
            var drawRect = new Rectangle(rect.X + 1, rect.Top + 1, rect.Width - height, height);

            // An empty rect skips drawing the label and clears its ClientRectangle, so the label
            // no longer takes clicks.
            if (!rect.IsEmpty)
            {
                lbTextBoxEx.Draw(g, drawRect);
            }
            else
            {
                lbTextBoxEx.ClientRectangle = Rectangle.Empty;
            }


            // Example: for a rect of (0,0,120,30), height is 28, the label area is (1,1,92,28) and
            // btnRect is (93,1,26,28), a near-square at the right end.
            btnRect = new Rectangle(drawRect.X + drawRect.Width, drawRect.Y, rect.Right - drawRect.Right - 1, drawRect.Height);
            drwButton.Draw(g, btnRect);
        }


        /// <summary>
        /// 不显示：按空区域绘制，文字和按钮的点击区域随之清空
        /// </summary>
        public void Draw(Graphics g)
        {
            // leftWidth also drops to 0 here, so a later ShowCombobox sizes the dropdown with zero
            // width.
            Draw(g, Rectangle.Empty);
        }

        private void ShowCombobox(bool isShow = true)
        {
            if (DataSources == null)
            {
                menuEx.Hide();
                return;
            }
            // The panel is placed at the box's bottom-left corner; Location and Size are assigned
            // only when they differ, to avoid needless layout work.
            Point newpoint = new Point(base.ClientRectangle.Left, base.ClientRectangle.Bottom);
            if (menuEx.Location != newpoint)
            {
                menuEx.Location = newpoint;
            }
            if (drwTable.DataSource != null)
            {
                // At most five rows are shown, plus 2 pixels for the border; for example, a
                // RowHeight of 30 with 8 items gives 152, and 0 items gives height 0.
                int num =
                    drwTable.RowHeight *
                    Math.Min(
                        val1: 5,
                        val2: Enumerable.Count(drwTable.DataSource)
                        );
                num = ((num > 0) ? (num + 2) : 0);
                Size size = new Size(leftWidth, num);
                if (menuEx.Size != size)
                {
                    menuEx.Size = size;
                }
                // With isShow false, the panel is only repositioned and resized, never made
                // visible.
                if (!menuEx.Visible & isShow)
                {
                    menuEx.Visible = true;
                }
            }
        }

        private void DrwButton_Click(object sender, EventArgs e)
        {
            // While Visable is false, clicks are ignored and an already open list stays as it is.
            if (!Visable)
                return;

            IsSelected = !IsSelected;
            if (IsSelected)
            {
                ShowCombobox();
            }
            else
            {
                drwTable.Control.Hide();
            }
        }

        public System.Collections.Generic.IEnumerable<CboxNum<T>> DataSources
        {
            // This is the same collection as the table's DataSource; ShowCombobox treats null as
            // nothing to show and hides the panel.
            get { return drwTable.DataSource; }
            set { drwTable.DataSource = value; }
        }

        public void DisConnectFromControl()
        {
            // Only takes the panel out of the host's child controls; the panel itself is not
            // disposed here.
            if (menuEx != null)
                Control.Controls.Remove(menuEx);
        }
    }

    /// <summary>
    /// 下拉菜单项
    /// </summary>
    public class CboxNum<T>
    {
        /// <summary>
        /// 模板类型数据
        /// </summary>
        public T Number { get; set; }
        /// <summary>
        /// 保存下拉菜单编号数据赋值
        /// </summary>
        public T Index { get; set; }
    }

    /// <summary>
    ///  自定义下拉菜单显示框
    ///   在panel的基础上重写防止窗体发生变化时重画事件 ResizeRedraw
    /// </summary>
    public class CmptMenu : Panel
    {
        private Color BorderColor;
        public Action<Graphics, Rectangle> CustomDraw { get; set; }
        public CmptMenu()
        {
            // ResizeRedraw repaints the whole panel whenever the open list is resized.
            this.SetStyle(ControlStyles.ResizeRedraw |
                ControlStyles.OptimizedDoubleBuffer, true);
            Type type = typeof(CmptMenu);
            BackColor = Style.BackColorProperty.GetValue<Color>(type);
        }
        protected override void WndProc(ref Message m)
        {
            // Swallowing the erase message leaves all background work to the buffered
            // OnPaintBackground.
            if (m.Msg == Win32.WM_ERASEBKGND)
            {
                return;
            }
            base.WndProc(ref m);
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // The fill and the table are composed off-screen and rendered in one step, then the
            // border is drawn straight onto e.Graphics so it lies on top; a new buffer is
            // allocated and disposed on every paint.
            BufferedGraphics grap = BufferedGraphicsManager.Current.Allocate(g, this.ClientRectangle);
            Graphics graphics = grap.Graphics;
            using (SolidBrush sb = new SolidBrush(BackColor))
            {
                graphics.FillRectangle(sb, this.ClientRectangle);
            }
            this.CustomDraw?.Invoke(graphics, this.ClientRectangle);
            grap.Render(g);
            grap.Dispose();
            g.DrawRectangle(Style.PenBorderSelected, new Rectangle(1, 1, this.Width - 2, this.Height - 2));

        }

        /// <summary>
        /// 模拟MouseWheel事件
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseWheelEx(MouseEventArgs e)
        {
            // Lets outside code raise this panel's MouseWheel handlers, since OnMouseWheel is
            // protected.
            base.OnMouseWheel(e);
        }
    }
}
