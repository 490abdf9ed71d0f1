/*
 * Shows a borderless modal message box that paints either text or a caller-supplied drawing, plus
 * up to three owner-drawn buttons, and reports the choice through DialogResult. The static
 * ShowDialog overloads build an instance, fill in the title, message, callback, size, layout type
 * and optional captions, then show it modally. Each paint runs AddBackground, which resizes the
 * form to its content, draws that content, applies caption overrides and lays out the buttons by
 * formMsgType, or else by IsOk. Button clicks and the Enter and Escape keys set DialogResult,
 * which closes the modal form.
 */
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VTradePro.FrmCommon
{
    public class FrmMsg : NoBorderForm
    {
        /// <summary>
        /// Only YesNoCancel and YesOrNo get their own button layout; any other value falls through
        /// to the IsOk layout. Only the last ShowDialog overload changes this field.
        /// </summary>
        private ModelEnum.FormMsgType formMsgType = ModelEnum.FormMsgType.info;

        public FrmMsg()
        {
            Icon = Icon.FromHandle(GALMEZA.UI.Core.Resources.CoreRes.icon_popFrm.GetHicon());
            Text = "消息";
            ClientSize = new Size(317, 314);
            Margin = new Padding(4, 5, 4, 5);
            MinimizeBox = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;

            MessageColor = Style.FrmTitleDescFore;
            DescBackColor = Style.FrmTitleBack;

            btnYes = new DrwButton(this)
            {
                Text = "确认"
            };
            // Setting DialogResult while the form is shown modally closes it and makes ShowDialog
            // return that value.
            btnYes.Click += (s, e) => DialogResult = DialogResult.Yes;

            btnCanel = new DrwButton(this)
            {
                Text = "取消"
            };
            Style.SetStyleToButtonTabNoBack(btnCanel);
            btnCanel.Click += (s, e) => DialogResult = DialogResult.Cancel;

            btnNo = new DrwButton(this)
            {
                Text = "否"
            };
            btnNo.Click += (s, e) => DialogResult = DialogResult.No;
            KeyPress += FrmMsg_KeyPress;
        }

        /// <summary>
        /// Keys go through the buttons' OnClick, so the keyboard gives the same results as a mouse
        /// click: Enter yields Yes and Escape yields Cancel.
        /// </summary>
        private void FrmMsg_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case (char)Keys.Enter:
                    btnYes.OnClick(null);
                    break;

                case (char)Keys.Escape:
                    btnCanel.OnClick(null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Caption overrides. Null or empty keeps the captions set in the constructor.
        /// </summary>
        private string YesString, NoString, CanelString;

        /// <summary>
        /// Size of the area handed to CustomAddMsg at (5,30). When a callback is set, it also sets
        /// the form size.
        /// </summary>
        private Size CustomMsgSize { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// With the default layout type, true draws only the Yes button and false draws Cancel and
        /// Yes.
        /// </summary>
        public bool IsOk { get; set; }
        public Color MessageColor { get; set; }
        public Action<Graphics, Rectangle> CustomAddMsg { get; set; }

        protected override void AddBackground(Graphics g)
        {
            var p = base.ClientPadding;
            p.Top = 26;

            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.SmoothingMode = SmoothingMode.HighQuality;
            if (CustomAddMsg != null)
            {
                // The form grows to the custom area plus margins, at least 120 each way. For
                // example, a size of 300×200 gives a 310×270 form, and 50×20 gives 120×120.
                Size = new Size(Math.Max(120, CustomMsgSize.Width + 10), Math.Max(120, CustomMsgSize.Height + 70));
            }
            else
            {
                var sizeMsg = g.MeasureString(Message, Font);
                // Width is kept, and height estimates wrapped lines as measured height × (1 +
                // measured width / client width), plus 100, with a minimum of 120. For example,
                // text 20 high and 600 wide in a 300-wide client gives 20×3+100 = 160.
                Size = new Size(this.ClientRectangle.Width, Math.Max(120, ((int)sizeMsg.Height) * (1 + ((int)sizeMsg.Width) / this.ClientRectangle.Width) + 100));
            }

            if (CustomAddMsg != null)
            {
                // In this branch Message is not drawn; the callback paints everything in the
                // custom area.
                CustomAddMsg?.Invoke(g, new Rectangle(new Point(5, 30), CustomMsgSize));
            }
            else
            {
                var sizeMsg = g.MeasureString(Message, Font);
                // Text starts at the left padding, 47 pixels from the top.
                g.DrawString(Message, Font, new SolidBrush(MessageColor), new PointF(p.Left, 47));
            }

            // Overrides are applied here during painting, before the buttons are drawn below.
            if (!string.IsNullOrEmpty(YesString))
            {
                btnYes.Text = YesString;
            }

            if (!string.IsNullOrEmpty(NoString))
            {
                btnNo.Text = NoString;
            }

            if (!string.IsNullOrEmpty(CanelString))
            {
                btnCanel.Text = CanelString;
            }

            // The separator sits at the bottom padding, above the button row.
            g.DrawLine(Style.PenSpliter, ClientRectangle.X,
                ClientRectangle.Bottom - p.Bottom,
                ClientRectangle.Right,
                ClientRectangle.Bottom - p.Bottom);

            var right = this.ClientRectangle.Right - p.Right;

            // The button row is 26 high and starts 34 pixels above the client bottom.
            var top = this.ClientRectangle.Bottom - 34;
            var split = 10;
            var height = 26;
            var rect = new Rectangle(0, top, 0, height);

            var msgCenter = this.ClientRectangle.Width / 2;
            switch (formMsgType)
            {
                case ModelEnum.FormMsgType.YesNoCancel:
                    split = 10;
                    rect.Width = 100;
                    // Three 100-wide buttons with 10-pixel gaps, ordered No, Yes, Cancel, with Yes
                    // centred. For a 400-wide client the X positions are 40, 150 and 260.
                    rect.X = msgCenter - rect.Width / 2 - split - rect.Width;
                    btnNo.Draw(g, rect);

                    rect.X += split + rect.Width;
                    btnYes.Draw(g, rect);

                    rect.X += split + rect.Width;
                    btnCanel.Draw(g, rect);
                    // Returning here skips the IsOk-based layout at the end.
                    return;

                case ModelEnum.FormMsgType.YesOrNo:
                    split = 20;
                    rect.Width = 100;
                    // Two buttons straddle the centre with a 20-pixel gap. For a 400-wide client,
                    // No is at 90 and Yes at 210.
                    rect.X = msgCenter - split / 2 - rect.Width;
                    btnNo.Draw(g, rect);

                    rect.X += split + rect.Width;
                    btnYes.Draw(g, rect);
                    return;
            }
            // Buttons are placed against the right edge and top computed above.
            if (IsOk)
            {
                Style.DrawButtonsForMessage(g, right, top, new DrwButton[] { btnYes });
            }
            else
            {
                Style.DrawButtonsForMessage(g, right, top, new DrwButton[] { btnCanel, btnYes });
            }
        }

        /// <summary>
        /// CustomMsgSize stays empty, so the form takes its 120×120 minimum and the callback
        /// receives a zero-sized rectangle.
        /// </summary>
        public static DialogResult ShowDialog(Action<Graphics, Rectangle> drwMsg)
        {
            return new FrmMsg
            {
                CustomAddMsg = drwMsg
            }.ShowDialog();
        }

        /// <summary>
        /// Text-only dialog. isOk true shows just the Yes button.
        /// </summary>
        public static DialogResult ShowDialog(string title, string msg, bool isOk)
        {
            return new FrmMsg
            {
                Desc = title,
                IsOk = isOk,
                CustomAddMsg = null,
                Message = msg
            }.ShowDialog();
        }

        /// <summary>
        /// IsOk stays false, so Cancel and Yes are shown.
        /// </summary>
        public static DialogResult ShowDialog(string title, string msg)
        {
            return new FrmMsg
            {
                Desc = title,
                Message = msg
            }.ShowDialog();
        }

        /// <summary>
        /// This is the only overload that centres on the parent. Message is drawn only when action
        /// is null.
        /// </summary>
        public static DialogResult ShowDialog(Action<Graphics, Rectangle> action, Size size, string title, string msg)
        {
            return new FrmMsg
            {
                StartPosition = FormStartPosition.CenterParent,
                Desc = title,
                CustomMsgSize = size,
                CustomAddMsg = action,
                Message = msg
            }.ShowDialog();
        }

        public static DialogResult ShowDialog(Action<Graphics, Rectangle> action, Size size, string title, string msg, bool isOk)
        {
            return new FrmMsg
            {
                Desc = title,
                IsOk = isOk,
                CustomMsgSize = size,
                CustomAddMsg = action,
                Message = msg
            }.ShowDialog();
        }

        public static DialogResult ShowDialog(Action<Graphics, Rectangle> action, Size size, string title, string msg,
            ModelEnum.FormMsgType formMsgType, string yesString = null, string noString = null, string cancelString = null)
        {
            var frm = new FrmMsg
            {
                Desc = title,
                YesString = yesString,
                NoString = noString,
                CanelString = cancelString,
                CustomMsgSize = size,
                CustomAddMsg = action,
                Message = msg
            };
            // formMsgType is set after the initializer. YesOrNo also hides the title-bar controls.
            frm.formMsgType = formMsgType;
            if (formMsgType == ModelEnum.FormMsgType.YesOrNo)
            {
                frm.ControlBox = false;
            }
            return frm.ShowDialog();
        }

        #region MyRegion

        private readonly DrwButton btnYes;
        private readonly DrwButton btnNo;
        private readonly DrwButton btnCanel;

        /// <summary>
        /// Presses inside any button's area are kept from the base handler; every other press goes
        /// to base.OnMouseDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!btnYes.ClientRectangle.Contains(e.Location))
            {
                if (!btnNo.ClientRectangle.Contains(e.Location))
                {
                    if (!btnCanel.ClientRectangle.Contains(e.Location))
                    {
                        base.OnMouseDown(e);
                    }
                }
            }
        }

        #endregion MyRegion
    }
}
