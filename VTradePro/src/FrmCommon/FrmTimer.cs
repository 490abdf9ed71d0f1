/*
 * Shows a small always-on-top clock window that paints a time, a date and a weekday name onto its
 * own background. Callers set DateTimeNow, which formats the value into NowTime and NowDate. Each
 * setter stores its string and invalidates only its own rectangle, so the next paint redraws just
 * that region. AddBackground then draws the caption, a footer strip and the three strings at fixed
 * pixel positions laid out for the 202 by 132 size.
 */
using System;
using System.Drawing;
using GALMEZA.UI.Core.Forms;
using static GALMEZA.UI.Core.Style;
using UI.Style.Common;
using VTradePro.App_Code.Resources;

namespace VTradePro.FrmCommon {
    /// <summary>
    /// 小时钟窗体
    /// </summary>
    public class FrmTimer : NoBorderForm {
        /// <summary>
        /// The constructor uses this fixed size, and timeRect spans the full width so that the time
        /// is centred horizontally on the form.
        /// </summary>
        public static int DefaultWidth = 202;
        public static int DefaultHeight = 132;

        /// <summary>
        /// 时间字符串区域
        /// </summary>
        private Rectangle timeRect;

        /// <summary>
        /// 当前时间
        /// </summary>
        private string time;


        /// <summary>
        /// 日期字符串区域
        /// </summary>
        private Rectangle dateRect;

        /// <summary>
        /// 日期
        /// </summary>
        private string date;

        /// <summary>
        /// 星期几区域
        /// </summary>
        private Rectangle weekRect;

        /// <summary>
        /// 星期几
        /// </summary>
        private string week;

        private DateTime dateTimeNow;
        private Color _timeColor = Color.White;

        Font font;

        private System.ComponentModel.IContainer components = null;

        public Color TimeColor {
            get => _timeColor;
            set {
                // Repaints only when the colour actually changes, so assigning the same colour
                // again causes no redraw.
                if (_timeColor != value) {
                    _timeColor = value;
                    Invalidate(timeRect);
                }
            }
        }

        public string NowTime {
            get => time;
            set {
                time = value;
                Invalidate(timeRect);
            }
        }

        public string NowDate {
            get => date;
            set {
                // The weekday is recomputed on every date assignment, before the date string is
                // stored, and its own region is invalidated as well.
                GetWeek();
                date = value;
                Invalidate(dateRect);
            }
        }
        public DateTime DateTimeNow {
            get => dateTimeNow;
            set {
                // A time of 2:05:09 PM becomes 14:05:09 through the 24-hour HH pattern. The date
                // becomes a yyyy-MM-dd string, which also refreshes the weekday.
                NowTime = value.ToString("HH:mm:ss");
                NowDate = string.Format("{0:yyyy-MM-dd}", value);
            }
        }

        protected override bool IsSupportAreo => false;
        protected override bool IsNeedDescICon => false;

        public FrmTimer() {
            InitializeComponent();
            this.Size = new Size(DefaultWidth, DefaultHeight);
            this.BackColor = ColorCommon.CrFormBack;
            // These are fixed pixel positions. The time band sits between the caption and the
            // footer strip, and the date and weekday share the footer row at y 111 with the city
            // label drawn at x 8.
            timeRect = new Rectangle(0, 46, DefaultWidth, 47);
            dateRect = new Rectangle(74, 111, 75, 16);
            weekRect = new Rectangle(157, 111, 42, 16);
            font = FontCommon.TextFont;
            this.Icon = null;
            this.TopMost = true;
        }

        /// <summary>
        /// DayOfWeek runs from Sunday = 0 to Saturday = 6, matching the array order. The index
        /// comes from the local clock at call time, not from the string passed to NowDate.
        /// </summary>
        public void GetWeek() {
            string[] week_name = { "星期日", "星期一", "星期二", "星期三",
                               "星期四", "星期五", "星期六"};
            week = week_name[Convert.ToInt32(DateTime.Now.DayOfWeek)];
            Invalidate(weekRect);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            base.OnClosing(e);
        }

        protected override void AddBackground(Graphics g) {
            g.DrawImage(ProRes.icon_bar_time, new Rectangle(8, 8, 16, 16));
            g.DrawString("小时钟", FrmDescFont, BrushCommon.LabelBrush2, new Rectangle(26, 4, 48, 20));
            // The footer strip is 26 pixels high and inset by one pixel on the left, right and
            // bottom, behind the date row.
            g.FillRectangle(BrushCommon.PanelBackBrush, new Rectangle(1, ClientRectangle.Bottom - 27,
               ClientRectangle.Width - 2, 26));

            //绘制时间，水平、垂直居中
            using (var b = new SolidBrush(TimeColor)) {
                // Draws the time in TimeColor with a 24-point font, centred both ways inside
                // timeRect.
                g.DrawString(NowTime, new Font("微软雅黑", 24F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(10))), b, timeRect, StringFormats.MiddleCenter);
            }
            g.DrawString("北京(CN)", font, BrushCommon.LabelBrush2, new Rectangle(8, 111, 60, 16));
            g.DrawString(NowDate, font, BrushCommon.LabelBrush2, dateRect);
            g.DrawString(week, font, BrushCommon.LabelBrush2, weekRect);
        }

        /// <summary>
        /// This empty override keeps any highlight border from being painted.
        /// </summary>
        public override void PaintHighlightBorder(Graphics g) {
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// StartPosition is Manual, so whoever shows the form must set its Location. ShowInTaskbar
        /// is false, so the form has no taskbar entry.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.MinimizeBox = false;
            this.Name = "FrmTimer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
        }
    }
}
