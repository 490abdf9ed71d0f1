/*
 * Lays out a row of DrwButton items that act as a single-choice switch. Each added button gets a
 * click wrapper that focuses it, unfocuses the rest, records its position as the selected index,
 * repaints the group and then calls the caller's callback. Draw fills the group background and
 * places the buttons left to right, each keeping its own size, with SplitSpaceWidth between them.
 * Setting SelectedIndex goes through the same wrapper by raising the target button's click, and
 * the inject and remove methods switch that wrapper on and off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwBtnGroup : AModule, IInjectToControl
    {
        /// <summary>
        /// This and RemoveEventFromControl only flip HadInjectEventToControl; nothing is attached
        /// to or detached from the passed control.
        /// </summary>
        public void InjectEventToControl(Control control)
        {
            HadInjectEventToControl = true;
        }

        public void RemoveEventFromControl(Control control)
        {
            HadInjectEventToControl = false;
        }

        #region Properties
        /// <summary>
        /// Starts true, so button clicks work without calling InjectEventToControl first; while
        /// false, the click wrapper returns before focus, index, repaint or callback.
        /// </summary>
        private bool HadInjectEventToControl = true;

        public Size SwitchSize { get; set; } = new Size(90, 28);


        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex == value)
                    return;
                // The index is stored before the click is raised, so with the gate off
                // _selectedIndex still changes while no button's focus does.
                _selectedIndex = value;
                // With buttons present, value must be a valid list index or the list indexer
                // throws; with none, only the number is stored.
                if (subSwitchs.Count > 0)
                {
                    subSwitchs[value].OnClick(new EventArgs());
                }
            }
        }

        public int SplitSpaceWidth { get; set; }
        private int _selectedIndex = -1;
        private readonly List<DrwButton> subSwitchs = new List<DrwButton>();
        public List<DrwButton> Buttons => subSwitchs;
        #endregion


        public DrwBtnGroup(Control control) : base(control)
        {
            BackColor = Style.BackColorProperty.GetValue<Color>(this.GetType());
        }

        public DrwButton Add(string text, EventHandler<EventArgs> callback)
        {
            DrwButton btn = new DrwButton(Control)
            {
                Text = text,
                ClientRectangle = new Rectangle(default(Point), SwitchSize),
                IsDrawBorder = false,
                MouseEnteredFont = FontCommon.BtnFont,
                FocusedFont = FontCommon.BtnFont,
                Font = FontCommon.BtnFont
            };
            this.Add(btn, callback);
            return btn;
        }

        public void Add(DrwButton btn, EventHandler<EventArgs> callback)
        {
            // The wrapper runs in order: restyle, repaint the group, then the caller's callback,
            // so the callback already sees the new SelectedIndex.
            btn.Click += (s, e) =>
            {
                if (!this.HadInjectEventToControl)
                    return;

                SwicthStyle_Click(s, e);
                Invalidate(ClientRectangle);
                callback?.Invoke(s, e);
            };
            subSwitchs.Add(btn);
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            using (SolidBrush sb = new SolidBrush(BackColor))
            {
                g.FillRectangle(sb, rect);
            }
            int left = ClientRectangle.X;
            foreach (var item in subSwitchs)
            {
                // Only X and Y are reassigned; for example, with X 10, width 90 and
                // SplitSpaceWidth 4, the buttons start at 10, 104 and 198.
                item.ClientRectangle = new Rectangle(left, rect.Y, item.ClientRectangle.Width, item.ClientRectangle.Height);
                item.Draw(g, item.ClientRectangle);
                left += item.ClientRectangle.Width;
                left += SplitSpaceWidth;
            }
        }

        /// <summary>
        /// 切换按钮样式
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void SwicthStyle_Click(object s, EventArgs e)
        {
            // Buttons are matched by reference; a sender not in the list unfocuses every button
            // and leaves _selectedIndex unchanged.
            DrwButton btnCurrent = s as DrwButton;
            for (int i = 0; i < subSwitchs.Count; i++)
            {
                var item = subSwitchs[i];
                if (item != btnCurrent)
                {
                    item.Focused = false;
                }
                else
                {
                    item.Focused = true;
                    _selectedIndex = i;
                }
            }
        }
    }
}
