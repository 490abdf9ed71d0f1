/*
 * A borderless pop-up form that draws a grid of single-character buttons and passes the chosen
 * character to CurForm.TriggerSetGroup, whether it comes from a button click or a typed key.
 * GetInstance creates one shared form on first use and returns it every time. The window never
 * takes activation when shown or clicked, and it hides when it loses focus. Callers mark buttons
 * with SetBorder/DelBorder and SetBgColor/InitBgColor, and the Paint handler lays the buttons out
 * in list order.
 */
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Component
{
    public class GroupNumber : Form
    {
        /// <summary>
        /// Created lazily by GetInstance; SetBgColor invalidates through this field rather than
        /// through this.
        /// </summary>
        private static GroupNumber Instance = null;
        private static readonly object _lock = new object();
        private IContainer components;
        /// <summary>
        /// Adding WS_EX_NOACTIVATE means showing the pop-up does not take activation away from the
        /// window that opened it.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cParams = base.CreateParams;
                cParams.ExStyle = cParams.ExStyle | WS_EX_NOACTIVATE;
                return cParams;
            }
        }
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_NOACTIVATE = 3;
        /// <summary>
        /// Answering WM_MOUSEACTIVATE with MA_NOACTIVATE lets buttons be clicked without activating
        /// this form. WM_ERASEBKGND is swallowed so the background is not cleared before the
        /// double-buffered paint, which avoids flicker.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = new IntPtr(MA_NOACTIVATE);
                return;
            }
            if (m.Msg == Win32.WM_ERASEBKGND)
                return;
            base.WndProc(ref m);
        }
        /// <summary>
        /// List order is paint order, so a button's index decides its grid cell; the red '/' button
        /// is added last.
        /// </summary>
        private readonly List<DrwButton> btnList = new List<DrwButton>();
        private DrwButton btn92;
        public DefForm CurForm;
        /// <summary>
        /// 按钮序列
        /// </summary>
        /// <returns></returns>
        private static char[] GetGroupName()
        {
            // The size 62 is 9 + 1 + 26 + 26: ASCII '1' to '9', then '0', then 'A' to 'Z' and 'a'
            // to 'z'. Changing a range without changing the size overruns or leaves empty chars.
            char[] arCh = new char[62];
            int j = 0;
            for (int i = 0x31; i < 0x3a; i++)
            {
                arCh[j++] = ((char)i);
            }
            arCh[j++] = '0';
            for (int i = 0x41; i < 0x5B; i++)
            {
                arCh[j++] = ((char)i);
            }
            for (int i = 0x61; i < 0x7B; i++)
            {
                arCh[j++] = ((char)i);
            }
            return arCh;
        }

        /// <summary>
        /// 构造
        /// </summary>
        private GroupNumber()
        {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            Win32.SetFormRoundRectRgn(this, 5);
            LostFocus += GroupNumber_LostFocus;
            KeyPress += GroupNumber_KeyPress;
            foreach (char ch in GetGroupName())
            {
                btnList.Add(NewBtn(ch));
            }
            // The '/' button gets red text in its normal, hover and focused states and fills the
            // last grid cell.
            btn92 = NewBtn('/');
            btn92.ForeColor = Color.Red;
            btn92.MouseEnteredFrColor = Color.Red;
            btn92.FocusedFrColor = Color.Red;
            btnList.Add(btn92);
        }
        private DrwButton NewBtn(char ch)
        {
            // Each button gets a new 12-pixel font with charset 134, used for its normal, hover
            // and focused states alike.
            Font font = new Font("微软雅黑", 12, FontStyle.Regular, GraphicsUnit.Pixel, 134);
            DrwButton drwButton = new DrwButton(this)
            {
                Text = ch.ToString(),
                BackColor = Color.White,
                Font = font,
                FocusedBgColor = Color.FromArgb(227, 227, 228),
                MouseEnteredBgColor = Color.FromArgb(227, 227, 228),
                ForeColor = Color.Black,
                MouseEnteredFrColor = Color.Black,
                MouseEnteredFont = font,
                FocusedFont = font,
                FocusedFrColor = Color.Black
            };
            drwButton.Click += btn_Click;
            return drwButton;
        }
        private void GroupNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            char ch = e.KeyChar;
            // Every key is marked handled and forwarded as typed, even one with no matching
            // button. Nothing is sent while CurForm is null.
            e.Handled = true;
            CurForm?.TriggerSetGroup(ch.ToString());
        }
        private void GroupNumber_LostFocus(object sender, EventArgs e)
        {
            Hide();
        }
        private void btn_Click(object sender, EventArgs e)
        {
            string str = ((DrwButton)sender).Text;
            CurForm?.TriggerSetGroup(str);
        }
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the form exists, and the
        /// inner check stops two threads from both creating it.
        /// </summary>
        public static GroupNumber GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new GroupNumber();
                    }
                }
            }
            return Instance;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DrwButton eButton = null;
            // The cursor shows a hand when the point lies in any button's client rectangle.
            foreach (var btn in btnList)
            {
                if (btn.ClientRectangle.Contains(e.Location))
                {
                    eButton = btn;
                }
            }
            if (eButton != null)
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Only the first button whose text matches gets the blue border. Other borders are left as
        /// they are, and no match changes nothing.
        /// </summary>
        public void SetBorder(string text)
        {
            foreach (var btn in btnList)
            {
                if (btn.Text == text)
                {
                    btn.IsDrawBorder = true;
                    btn.BorderColor = Color.FromArgb(17, 156, 223);
                    return;
                }
            }
        }
        /// <summary>
        /// Also resets the background to white, but leaves the hover colour that SetBgColor
        /// changed; InitBgColor restores that.
        /// </summary>
        public void DelBorder()
        {
            foreach (var btn in btnList)
            {
                btn.IsDrawBorder = false;
                btn.BackColor = Color.White;
            }
        }
        public void SetBgColor(string strGroup, string groupId)
        {
            if (!string.IsNullOrEmpty(strGroup))
            {
                // Example: strGroup "A,B,A,/,,3" with groupId "3" highlights A and B once each.
                // Items that match no button are ignored.
                foreach (var item in strGroup.Split(',').Distinct().Where(s => s != groupId && s != "/" && s != ""))
                {
                    DrwButton button = btnList.FirstOrDefault(a => a.Text == item);
                    if (button != null)
                    {
                        button.BackColor = button.MouseEnteredBgColor = Color.FromArgb(47, 161, 243);
                        Instance.Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Restores the default normal and hover colours but leaves any borders in place.
        /// </summary>
        public void InitBgColor()
        {
            btnList.ForEach(a =>
            {
                a.BackColor = Color.White;
                a.MouseEnteredBgColor = Color.FromArgb(227, 227, 228);
            });
        }
        private void GroupNumber_Paint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            int width = 16;
            int height = 23;
            int jj = 0;
            int ii = 0;
            int top = 5;
            int le = 5;
            int buttonCount = btnList.Count;
            // Buttons are 16 wide with a 19-pixel step and nine to a row: after the ninth, jj
            // becomes 9, the row wraps and top grows by 26. 63 buttons give 7 rows, the last at
            // top 161, which fits the 178×191 client area.
            for (int i = 0; i < buttonCount; i++)
            {
                btnList[i].Draw(graphics, new Rectangle(le, top, width, height));
                le += 19;
                jj++;
                if (jj > 8)
                {
                    jj = 0;
                    le = 5;
                    top += 26;
                    ii++;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GroupNumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(178, 191);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "GroupNumber";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "GroupNumber";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GroupNumber_Paint);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
