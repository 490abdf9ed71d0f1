using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls
{
    /// <summary>
    /// 可编辑的下拉表格：在 UnEditDrwComboBoxByTable 的文字区域上放一个输入框，
    /// 选中列表项时写入输入框，输入的文字即 SelectedText。
    /// </summary>
    public class DrwComboBoxByTable<T> : UnEditDrwComboBoxByTable<T>
    {
        private readonly DefTextBox textBox;

        public DrwComboBoxByTable(Control control) : base(control)
        {
            textBox = new DefTextBox { BorderPositon = DefTextBox.BorderPos.None, Bounds = Rectangle.Empty };
            control.Controls.Add(textBox);
            SelectedValueChanged += (s, e) => textBox.Text = LbTextBoxEx.Text;
            textBox.TextChanged += (s, e) => LbTextBoxEx.Text = textBox.Text;
        }

        /// <summary>
        /// 可输入；为 false 时与不可编辑的下拉表格相同
        /// </summary>
        public bool EnableEdit { get; set; } = true;

        public new string Placeholder
        {
            set
            {
                base.Placeholder = value;
                textBox.PlaceHolder = value;
            }
        }

        public new string SelectedText
        {
            get { return base.SelectedText; }
            set
            {
                base.SelectedText = value;
                textBox.Text = value;
            }
        }

        /// <summary>
        /// 把输入框放到给定区域（空区域即隐藏）
        /// </summary>
        public Rectangle SetTextBoxHidde
        {
            set { textBox.Draw(value); }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            base.Draw(g, rect);
            // 与基类文字区域相同：左上各缩 1 像素，右侧留出按钮
            int height = rect.Height - 2;
            textBox.Draw(EnableEdit && !rect.IsEmpty ? new Rectangle(rect.X + 1, rect.Top + 1, rect.Width - height, height) : Rectangle.Empty);
        }
    }

    /// <summary>
    /// 简单下拉框：Items 为 (显示文字, 值)，点击框体展开列表，点击列表项选中。
    /// </summary>
    public class DrwComboBox<T> : AModule
    {
        private bool dropDown;
        private int selectedIndex = -1;

        public DrwComboBox(Control control) : base(control)
        {
            Font = Style.Font12;
            ForeColor = Style.Color_212639;
            BorderColor = Style.TxtBorderColorCommon;
            DownBoxHight = 24;
            Control.MouseClick += Control_MouseClick;
        }

        public Dictionary<string, T> Items { get; } = new Dictionary<string, T>();
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public bool IsRoundBorder { get; set; }
        /// <summary>
        /// 下拉列表每项的高度
        /// </summary>
        public int DownBoxHight { get; set; }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        public T Value => selectedIndex >= 0 && selectedIndex < Items.Count ? Items.ElementAt(selectedIndex).Value : default(T);

        private Rectangle ListRect => new Rectangle(ClientRectangle.Left, ClientRectangle.Bottom, ClientRectangle.Width, DownBoxHight * Items.Count);

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (dropDown && ListRect.Contains(e.Location))
            {
                SelectedIndex = (e.Y - ListRect.Top) / DownBoxHight;
            }
            bool open = !dropDown && ClientRectangle.Contains(e.Location);
            if (open != dropDown)
            {
                dropDown = open;
                Control.Invalidate();
            }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            using (SolidBrush back = new SolidBrush(BackColor))
            using (SolidBrush fore = new SolidBrush(ForeColor))
            using (Pen border = new Pen(BorderColor))
            {
                var path = IsRoundBorder ? DrawUtil.DrawRoundRect(rect.X, rect.Y, rect.Width - 1, rect.Height - 1, 3) : null;
                if (path != null)
                {
                    g.FillPath(back, path);
                    g.DrawPath(border, path);
                }
                else
                {
                    g.FillRectangle(back, rect);
                    g.DrawRectangle(border, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                }
                if (selectedIndex >= 0 && selectedIndex < Items.Count)
                {
                    g.DrawString(Items.ElementAt(selectedIndex).Key, Font, fore, new Rectangle(rect.X + 6, rect.Y, rect.Width - rect.Height - 6, rect.Height), global::UI.Style.Common.StringFormats.MiddleLeft);
                }
                // 下拉箭头
                int cx = rect.Right - rect.Height / 2, cy = rect.Top + rect.Height / 2;
                g.FillPolygon(fore, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) });
                if (dropDown)
                {
                    Rectangle item = new Rectangle(rect.X, rect.Bottom, rect.Width, DownBoxHight);
                    foreach (var key in Items.Keys)
                    {
                        g.FillRectangle(back, item);
                        g.DrawRectangle(border, item.X, item.Y, item.Width - 1, item.Height - 1);
                        g.DrawString(key, Font, fore, new Rectangle(item.X + 6, item.Y, item.Width - 6, item.Height), global::UI.Style.Common.StringFormats.MiddleLeft);
                        item.Y += DownBoxHight;
                    }
                }
            }
        }
    }
}
