/*
 * Draws a caption and a formatted decimal onto a control's surface: the caption at the rectangle's
 * top-left, the number either offset to its right or placed below it. Setting Data rebuilds the
 * text, optionally picks a brush by the value's sign, and calls Invalidate. Draw only renders the
 * strings and brush already stored. The constructor sets style, fonts and brushes before assigning
 * Data, because formatting reads Digit, ValueType and the three brushes.
 */
using GALMEZA.UI.Core;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.Control.ValueDisplay
{
    public class DecimalDisplay : AModule
    {
        /// <summary>
        /// 显示的类型
        /// </summary>
        public enum DisplayValueType
        {
            NORMAL,
            /// <summary>
            /// Multiplies by 100 and appends a percent sign, so 0.125 with Digit 2 becomes 12.50%.
            /// </summary>
            RADIO //数据按1.0显示为100%
        }
        /// <summary>
        /// 显示的方向
        /// </summary>
        public enum DisplayDirection
        {
            HORIZON,
            VERTICAL
        }
        private decimal _data;
        /// <summary>
        ///  显示的数据
        /// </summary>
        public decimal Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // The text is rebuilt on every assignment, even when the value has not changed.
                UpdateData(_data);
            }
        }
        /// <summary>
        /// 显示的字符串
        /// </summary>
        public string DisplayValue = default;
        public string DisplayNote = default;
        public bool IsChangeColor = default;
        /// <summary>
        /// In HORIZON mode this is measured from the caption's left edge, not its end; in VERTICAL
        /// mode it is the gap below the caption's measured height.
        /// </summary>
        public float Distance = default;
        public int Digit = default;
        public Font NoteFont = default;
        public Font ValueFont = default;
        public Brush RiseBrush = default, FairBrush = default, FallBrush = default;
        public DisplayValueType ValueType = default;
        private Brush ValueBrush { get; set; }
        public DisplayDirection ValueDirection { get; set; }
        public DecimalDisplay(decimal value, string note, System.Windows.Forms.Control control, bool isChangeColor = false, float distance = 66, int digit = 2, DisplayValueType valueType = DisplayValueType.NORMAL, DisplayDirection direction = DisplayDirection.HORIZON, Font noteFont = null, Font valueFont = null) : base(control)
        {
            Style(isChangeColor, distance, digit, valueType, direction);
            Font(noteFont ?? FontCommon.TextFontBig, valueFont ?? FontCommon.TextFontBig);
            // Brush formats a zero at once; the Data assignment two lines below then replaces that
            // text with the real value.
            Brush(BrushCommon.RiseBrush, BrushCommon.LabelValueBrush, BrushCommon.FallBrush);
            DisplayNote = note;
            Data = value;
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            int x = rect.X;
            int y = rect.Y;
            //note
            g.DrawString(DisplayNote, NoteFont, BrushCommon.LabelBrush1, new PointF(x, y));
            SizeF noteSize = g.MeasureString(DisplayNote, NoteFont);
            if (ValueDirection.Equals(DisplayDirection.HORIZON))
            {
                // A caption wider than Distance overlaps the value, because the caption's width is
                // not used here.
                g.DrawString(DisplayValue, ValueFont, ValueBrush, new PointF(x + Distance, y));
            }
            else if (ValueDirection.Equals(DisplayDirection.VERTICAL))
            {
                g.DrawString(DisplayValue, ValueFont, ValueBrush, new PointF(x, y + noteSize.Height + Distance));
            }
        }
        private void UpdateData(decimal data)
        {
            //颜色
            if (IsChangeColor)
            {
                // Only the sign matters. With IsChangeColor false, the brush stays as Style left
                // it.
                if (data > 0)
                {
                    ValueBrush = RiseBrush;
                }
                else if (data == 0)
                {
                    ValueBrush = FairBrush;
                }
                else
                {
                    ValueBrush = FallBrush;
                }
            }
            //值
            if (ValueType.Equals(DisplayValueType.NORMAL))
            {
                // decimal.MinValue is treated as "no value" and shown as a dash, but only in
                // NORMAL mode.
                if (data.Equals(decimal.MinValue)) { DisplayValue = "—"; }
                else { DisplayValue = data.ToString(string.Format("N{0}", Digit)); }
            }
            else
            {
                DisplayValue = (100 * data).ToString(string.Format("N{0}", Digit)) + "%";
            }
            Invalidate();
        }
        #region

        public void Style(bool isChangeColor = false, float distance = 0, int digit = 2, DisplayValueType valueType = DisplayValueType.NORMAL, DisplayDirection direction = DisplayDirection.HORIZON)
        {
            IsChangeColor = isChangeColor;
            Distance = distance;
            Digit = digit;
            ValueType = valueType;
            ValueDirection = direction;

            // Resets the colour without reformatting, so new Digit or ValueType settings show only
            // after Data is assigned again.
            ValueBrush = BrushCommon.LabelValueBrush;
        }
        public void Font(Font noteFont, Font valueFont)
        {
            NoteFont = noteFont;
            ValueFont = valueFont;
        }
        public void Brush(Brush riseBrush, Brush fairBrush, Brush fallBrush, decimal initData = 0)
        {
            RiseBrush = riseBrush;
            FairBrush = fairBrush;
            FallBrush = fallBrush;
            // Formats initData, not the current Data, so a later call replaces the shown value
            // with 0 unless one is passed.
            UpdateData(initData);
        }
        #endregion
    }
}
