/*
 * Turns a text box into a stepper-style input: it draws a minus glyph in the left padding and a
 * plus glyph in the right padding, or, in right-only mode, two small stacked arrows on the right.
 * Clicks, arrow keys and the mouse wheel are turned into Add, Sub, Up, Down, RightAdd or RightSub
 * events, and the value itself is never changed here. Each paint starts with BeginDraw and then
 * runs AddLeftDraw and AddRightDraw, which store the hit rectangles that OnMouseMove and
 * OnMouseClick test later. These rectangles start empty and keep their last values when a later
 * paint skips them, so no button matches a click before the first qualifying paint.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GALMEZA.UI.Core.Controls;
using VTradePro.App_Code.Resources;
using GALMEZA.UI.Core;

namespace VTradePro.UI.Component
{
    public class CmptAddTextbox : DefTextBox
    {
        /// <summary>
        /// Hit areas written by the draw methods; rctRightAdd and rctRightSub are only set in
        /// right-only mode and lie inside rctRight.
        /// </summary>
        private Rectangle rctLeft, rctRight, rctRightAdd, rctRightSub;
        private Point mousePt;
        /// <summary>
        /// When true, the wheel raises UpMouseClick and DownMouseClick instead of Add and Sub.
        /// </summary>
        public bool IsMouseWheelUpDown = false;
        public Image ImgAdd { get; set; }
        public Image ImgAddEnter { get; set; }
        public Image ImgAddFocused { get; set; }
        public Image ImgAddDisable { get; set; }
        public Image ImgSub { get; set; }
        public Image ImgSubEnter { get; set; }
        public Image ImgSubFocused { get; set; }
        public Image ImgSubDisable { get; set; }

        public Image ImgRightAdd { get; set; }
        public Image ImgRightSub { get; set; }
        public Color ImgBgColor { get; set; }
        public Color DisabledColor { get; set; }



        public CmptAddTextbox()
            : base()
        {
            ImgAdd = ProRes.img_textbox_add;
            ImgAddEnter = ProRes.img_textbox_add_enter;
            ImgAddFocused = ProRes.img_textbox_add_focus;
            ImgAddDisable = ProRes.img_textbox_add_disable;
            ImgSub = ProRes.img_textbox_sub;
            ImgSubEnter = ProRes.img_textbox_sub_enter;
            ImgSubFocused = ProRes.img_textbox_sub_focus;
            ImgSubDisable = ProRes.img_textbox_sub_disable;

            ImgRightAdd = ProRes.bar_shrink_s;
            ImgRightSub = ProRes.bar_spread_s;

            MouseWheel += CmptAddTextbox_MouseWheel;
            ImgBgColor = this.BackColor;
            // Reads the shared style value registered for DefTextBox, so it matches the plain text
            // boxes rather than being set per instance.
            DisabledColor = GALMEZA.UI.Core.Style.DisabledColorProperty.GetValue<Color>(typeof(GALMEZA.UI.Core.Controls.DefTextBox));
        }


        /// <summary>
        /// Public so a host can forward wheel input; it does nothing unless this box has focus. A
        /// positive Delta counts as up; zero or negative counts as down, so a zero delta raises Sub
        /// or Down. Events raised here carry null arguments.
        /// </summary>
        public void RaiseMouseWheel(MouseEventArgs e)
        {
            if (!this.Focused)
            {
                return;
            }

            if (IsMouseWheelUpDown)
            {
                if (e.Delta > 0)                
                    this.UpMouseClick?.Invoke(this, null);                
                else
                    this.DownMouseClick?.Invoke(this, null);
                return;
            }

            if (e.Delta > 0)
                this.OnAdd(null);
            else
                this.OnSub(null);
        }

        /// <summary>
        /// When false the wheel handler returns at once, but RaiseMouseWheel can still be called
        /// directly.
        /// </summary>
        public bool IsAutoChangeValueWhenMouseWheel = true;
        private void CmptAddTextbox_MouseWheel(object sender, MouseEventArgs e)
        {
            if(!IsAutoChangeValueWhenMouseWheel)
            {
                return;
            }

            RaiseMouseWheel(e);
        }

        protected override void BeginDraw()
        {
            // Stored in client coordinates but not read by the draw code shown here.
            mousePt = PointToClient(Control.MousePosition);
        }
        protected override void AddLeftDraw(Graphics g)
        {
            if (!isOnlyRightPaddingEx)
            {
                int size = 10;

                // The glyph is drawn only when the left padding is wider than 10 px and the box is
                // more than twice as wide as it is tall; otherwise rctLeft keeps its previous
                // value.
                if (PaddingEx.Left > size)
                {
                    if (ClientRectangle.Width > 2 * ClientRectangle.Height)
                    {
                        // The hit square is 10x10 at (Left+8, 7), while the glyph below is drawn
                        // as a 10x1 strip at (Left+6, Top+13).
                        this.rctLeft = new Rectangle(ClientRectangle.Left + 8, 7, size, size);

                        // The image is picked in priority order: disabled, then focused, then
                        // hovered, then normal. A missing state image falls back to ImgSub.
                        Image img = !this.Enabled ? this.ImgSubDisable
                            : this.Focused ? this.ImgSubFocused
                            : this.Entered ? this.ImgSubEnter
                            : this.ImgSub;

                        if (img == null)
                        {
                            img = this.ImgSub;
                        }
                        if (img != null)
                        {
                            g.DrawImage(img, new Rectangle(ClientRectangle.Left + 6, ClientRectangle.Top + 13, size, 1));
                        }
                    }
                }
            }
        }
        protected override void AddRightDraw(Graphics g)
        {
            if (isOnlyRightPaddingEx)
            {
                // The right button area is a square as tall as the box. For example, at height 24
                // it covers x from Right-24, and each 10x6 arrow starts at x = Right-(24+10)/2 =
                // Right-17, which centres it in that square. The add arrow sits at y 3 and the sub
                // arrow at y 24/2+3 = 15.
                int boxW = ClientRectangle.Height;

                if (PaddingEx.Right > boxW)
                {
                    if (ClientRectangle.Width > 2 * ClientRectangle.Height)
                    {
                        this.rctRight = new Rectangle(ClientRectangle.Right - boxW, 0, boxW, boxW);
                        var wi = 10;
                        var he = 6;
                        if (ImgRightAdd != null)
                        {
                            this.rctRightAdd = new Rectangle(ClientRectangle.Right - (boxW + wi) / 2, rctRight.Top + 3, wi, he);

                            g.DrawImage(ImgRightAdd, this.rctRightAdd);
                        }
                        if (ImgRightSub != null)
                        {
                            this.rctRightSub = new Rectangle(ClientRectangle.Right - (boxW + wi) / 2, boxW / 2 + 3, wi, he);

                            g.DrawImage(ImgRightSub, this.rctRightSub);
                        }
                    }
                }
            }
            else
            {
                int size = 10;

                if (PaddingEx.Right > size)
                {
                    if (ClientRectangle.Width > 2 * ClientRectangle.Height)
                    {
                        // A 10x10 square placed 16 px in from the right edge at y 7; unlike the
                        // left glyph, the image is drawn into the hit rectangle itself.
                        this.rctRight = new Rectangle(ClientRectangle.Right - size - 6, 7, size, size);

                        Image img = !this.Enabled ? this.ImgAddDisable
                            : this.Focused ? this.ImgAddFocused
                            : this.Entered ? this.ImgAddEnter
                            : this.ImgAdd;

                        if (img == null)
                        {
                            img = this.ImgAdd;
                        }
                        if (img != null)
                        {
                            g.DrawImage(img, this.rctRight);
                        }
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            // Shows an arrow cursor over either button area and the text I-beam elsewhere.
            if (this.rctLeft.Contains(e.Location) || this.rctRight.Contains(e.Location))
            {
                Cursor = Cursors.Default;
            }
            else
            {
                Cursor = Cursors.IBeam;
            }

            base.OnMouseMove(e);
        }

        public event EventHandler<MouseEventArgs> AddMouseClick;
        public event EventHandler<MouseEventArgs> SubMouseClick;
        public event EventHandler<MouseEventArgs> UpMouseClick;
        public event EventHandler<MouseEventArgs> DownMouseClick;

        public event EventHandler<MouseEventArgs> RightAddMouseClick;
        public event EventHandler<MouseEventArgs> RightSubMouseClick;
        /// <summary>
        /// The left area is tested first. In right-only mode, a click inside rctRight that misses
        /// both small arrows raises nothing and is not passed to the base class. Only clicks
        /// outside both button areas reach base.OnMouseClick.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (this.rctLeft.Contains(e.Location))
            {
                OnSub(e);
            }
            else if (this.rctRight.Contains(e.Location))
            {
                if(isOnlyRightPaddingEx)
                {
                    if(this.rctRightAdd.Contains(e.Location))
                    {
                        RightAdd(e);
                    }else if(this.rctRightSub.Contains(e.Location))
                    {
                        RightSub(e);
                    }
                }
                else
                {
                    OnAdd(e);
                }
            }
            else
            {
                base.OnMouseClick(e);
            }
        }

        public void OnAdd(MouseEventArgs e)
        {
            this.AddMouseClick?.Invoke(this, e);
        }
        public void OnSub(MouseEventArgs e)
        {
            this.SubMouseClick?.Invoke(this, e);
        }
        public void RightAdd(MouseEventArgs e)
        {

            this.RightAddMouseClick?.Invoke(this, e);
        }
        public void RightSub(MouseEventArgs e)
        {

            this.RightSubMouseClick?.Invoke(this, e);
        }



        public object bindDataObj { get; set; }

        /// <summary>
        /// Serializes ExcuteKeyDown, which is public and may be called from outside OnKeyDown.
        /// </summary>
        object ExcuteKeyDownLock = new object();
        
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Runs before the base handler, so Handled is already set when base.OnKeyDown sees the
            // event.
            ExcuteKeyDown(e);
            base.OnKeyDown(e);
        }

        public void ExcuteKeyDown(KeyEventArgs e)
        {
            lock (this.ExcuteKeyDownLock)
            {
                // KeyData includes modifiers, so Shift+Right and similar combinations match no
                // case. Left and Right mark the key handled, while Up and Down leave it unhandled
                // so other handlers still receive it.
                switch (e.KeyData)
                {
                    case Keys.Right:
                        OnAdd(null);
                        e.Handled = true;
                        break;
                    case Keys.Left:
                        OnSub(null);
                        e.Handled = true;
                        break;
                    case Keys.Up:
                        this.UpMouseClick?.Invoke(this, null);
                        break;
                    case Keys.Down:
                        this.DownMouseClick?.Invoke(this, null);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
