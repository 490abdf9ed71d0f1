/*
 * Shows three TimeInputBox spinners in one row inside a host control, for hours (values kept below
 * 24) and for minutes and seconds (kept below 60), and presents them as one time. Hour, Minute,
 * Second and Time read and write the boxes directly, so the boxes hold all the state. Draw stores
 * the given area, shifts it for VerticalAlignment and Alignment, then gives each box its own
 * rectangle one after another. Show, Hide, Foucs and Dispose forward to the boxes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
namespace GALMEZA.UI.Core.Controls
{
    public class DrwTimeSelect:AModule, IDisposable
    {
        /// <summary>
        /// Chooses which box Foucs gives keyboard focus to.
        /// </summary>
        public enum TimePartion
        {
            Hour = 0,
            Minute = 1,
            Second = 2,
        }
        /// <summary>
        /// Writes go through TimeInputBox.Value, which ignores values at or above its limit, so
        /// Hour = 25 leaves the old hour in place.
        /// </summary>
        public int Hour
        {
            get
            {
                return HourBox.Value;
            }
            set
            {
                HourBox.Value = value;
            }
        }
        public int Minute
        {
            get
            {
                return MinuteBox.Value;
            }
            set
            {
                MinuteBox.Value = value;
            }
        }
        public int Second
        {
            get
            {
                return SecondBox.Value;
            }
            set
            {
                SecondBox.Value = value;
            }
        }
        /// <summary>
        /// Joins the three box texts as "h:m:s" and parses them with the current culture; a
        /// time-only string parses to today's date at that time, e.g. "9:5:30" gives 09:05:30.
        /// </summary>
        public DateTime Time
        {
            get
            {
                string time = HourBox.Text + ":" + MinuteBox.Text + ":" + SecondBox.Text;
                DateTime dt;
                // Unparsable text, such as an empty box mid-edit, yields DateTime.MinValue.
                if (!DateTime.TryParse(time, out dt))
                    return default(DateTime);
                return dt;
            }
        }
        /// <summary>
        /// Total row width: three boxes plus two gaps, 30·3 + 2·6 = 102 with the defaults.
        /// </summary>
        public int Width
        {
            get
            {
                return InsideInterval * 2 + HourBox.Width + MinuteBox.Width + SecondBox.Width;
            }
        }
        /// <summary>
        /// Defaults to Left, the enum's zero value.
        /// </summary>
        HorizontalAlignment _alignment;
        public HorizontalAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                // Invalidates only on a real change, so setting the same value causes no repaint.
                if (_alignment != value)
                {
                    _alignment = value;
                    Invalidate(ClientRectangle);
                }
            }
        }
        /// <summary>
        /// Defaults to Top, the enum's zero value.
        /// </summary>
        VerticalAlignment _verticalAlignment;
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    Invalidate(ClientRectangle);
                }
            }
        }
        public TimeInputBox HourBox { get; private set; }
        public TimeInputBox MinuteBox { get; private set; }
        public TimeInputBox SecondBox { get; private set; }
        /// <summary>
        /// 十进制控件之间的间隔
        /// </summary>
        public int InsideInterval { get; set; } = 6;
        /// <summary>
        /// Used for vertical placement; the boxes copy it only at construction, so changing it
        /// later does not resize them.
        /// </summary>
        public int Height { get; set; } = 20;

        public DrwTimeSelect(Control control):base(control)
        {
            // Limit 24 keeps hours below 24; the two boxes after it use 60.
            HourBox = new TimeInputBox(control, 24)
            {
                BackColor = Color.White,
                Height = this.Height
            };
            MinuteBox = new TimeInputBox(control, 60)
            {
                BackColor = Color.White,
                Height = this.Height
            };
            SecondBox = new TimeInputBox(control, 60)
            {
                BackColor = Color.White,
                Height = this.Height
            };
        }
        /// <summary>
        /// Fills the three boxes from the time part of dt, ignoring its date.
        /// </summary>
        public DrwTimeSelect(Control control, DateTime dt):this(control)
        {
            Hour = dt.Hour;
            Minute = dt.Minute;
            Second = dt.Second;
        }

        /// <summary>
        /// Values outside the three enum members fall through and focus nothing.
        /// </summary>
        public void Foucs(TimePartion partion)
        {
            switch( partion)
            {
                case TimePartion.Hour:
                    {
                        HourBox.Focus();
                    }
                    break;
                case TimePartion.Minute:
                    {
                        MinuteBox.Focus();
                    }
                    break;
                case TimePartion.Second:
                    {
                        SecondBox.Focus();
                    }
                    break;
            }
        }
        public void Show()
        {
            HourBox.Show();
            MinuteBox.Show();
            SecondBox.Show();
        }
        public void Hide()
        {
            HourBox.Hide();
            MinuteBox.Hide();
            SecondBox.Hide();
        }
        /// <summary>
        /// Disposes the TextBox inside each spinner.
        /// </summary>
        public void Dispose()
        {
            HourBox.Dispose();
            MinuteBox.Dispose();
            SecondBox.Dispose();
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            // ClientRectangle keeps the unshifted area; the Center case below measures against its
            // width.
            ClientRectangle = rect;
            //垂直方向的布局
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    // An area 50 high with Height 20 moves the row down 30; an area only 14 high
                    // still moves it down 6, because the difference is taken as absolute.
                    rect.Y += Math.Abs(rect.Height - Height);
                    break;
                case VerticalAlignment.Center:
                    // Same difference halved: area 50, Height 20 gives an offset of 15.
                    rect.Y += Math.Abs(rect.Height - Height) / 2;
                    break;
                case VerticalAlignment.Top:
                    break;
            }
            //水平方向的布局
            switch (Alignment)
            {
                case HorizontalAlignment.Left:
                    DrawBoxLeftToRight(g, rect);
                    break;
                case HorizontalAlignment.Center:
                    // An area 200 wide with the default row width 102 shifts the row right by 49.
                    rect.X += Math.Abs(ClientRectangle.Width - Width) / 2;
                    DrawBoxLeftToRight(g, rect);
                    break;
                case HorizontalAlignment.Right:
                    // Starts the rightmost box at the area's right edge minus its width, so the
                    // row ends at the area's right edge.
                    rect.X = ClientRectangle.Right - SecondBox.Width;
                    DrawBoxRightToLeft(g, rect);
                    break;
            }
        }
        /// <summary>
        /// Starts at the seconds box and steps left by each earlier box's width plus the gap, so
        /// the screen order remains hour, minute, second.
        /// </summary>
        private void DrawBoxRightToLeft(Graphics g, Rectangle rect)
        {
            SecondBox.Draw(g, rect);
            // Each step uses the width of the box about to be drawn, so its right edge ends one
            // gap before the box already drawn, even with unequal widths.
            rect.X -= MinuteBox.Width + InsideInterval;
            MinuteBox.Draw(g, rect);
            rect.X -= HourBox.Width + InsideInterval;
            HourBox.Draw(g, rect);
        }
        /// <summary>
        /// Draws hour first and advances by the box just drawn plus the gap.
        /// </summary>
        private void DrawBoxLeftToRight(Graphics g, Rectangle rect)
        {
            HourBox.Draw(g, rect);
            rect.X += HourBox.Width + InsideInterval;
            MinuteBox.Draw(g, rect);
            rect.X += MinuteBox.Width + InsideInterval;
            SecondBox.Draw(g, rect);
        }
    }
}
