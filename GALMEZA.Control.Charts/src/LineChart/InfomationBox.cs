/*
 * Paints the hover tooltip for the line chart from its InfoBoxModel. It draws a white box with a
 * 26-pixel dark title band holding the weekday and date, and below that the title and value. The
 * value is red unless it parses as a negative number, in which case it is green. ChartPanel owns
 * one instance, updates BoxModel and calls Draw with a 170 by 60 rectangle.
 */
using GALMEZA.Control.Charts.CandleSticks.Model;
using System.Drawing;

namespace GALMEZA.Control.Charts.LineChart
{
    /// <summary>
    /// 信息框
    /// </summary>
    class InfomationBox : AModule
    {

        /// <summary>
        /// 信息框数据
        /// </summary>
        public InfoBoxModel BoxModel { get; set; }

        #region 字体
        /// <summary>
        /// 字体属性
        /// </summary>
        private Font FontTxt { get; set; }
        /// <summary>
        /// 字体属性(加粗)
        /// </summary>
        private Font FontTxtBold { get; set; }
        #endregion

        #region 文本颜色块
        /// <summary>
        /// 标题文字颜色
        /// </summary>
        private Brush BrTitle { get; set; }
        /// <summary>
        /// 普通文本颜色  
        /// </summary>
        private Brush BrTxt { get; set; }

        /// <summary>
        /// 价格上涨文字颜色
        /// </summary>
        private Brush BrProfit { get; set; }

        /// <summary>
        /// 价格下跌文字颜色
        /// </summary>
        private Brush BrLoss { get; set; }
        #endregion

        #region 绘制
        /// <summary>
        /// 实例化
        /// </summary>
        public InfomationBox()
        {
           
            // Fonts and brushes are created once here and kept for the life of the box, so each
            // Draw only reads them.
            BoxModel = new InfoBoxModel();
            FontTxt = new Font("微软雅黑", 12, FontStyle.Regular, GraphicsUnit.Pixel);
            FontTxtBold = new Font("微软雅黑", 12, FontStyle.Bold, GraphicsUnit.Pixel);
            BrTitle = new SolidBrush(Color.White);
            BrTxt = new SolidBrush(Color.FromArgb(85, 85, 85));
            BrProfit = new SolidBrush(Color.FromArgb(231, 0, 0));
            BrLoss = new SolidBrush(Color.FromArgb(18, 189, 33));

        }

        /// <summary>
        /// 绘制
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {

            int Left = rect.Left;
            int Top = rect.Top;
            g.DrawRectangle(Pens.Black, rect);

            using (SolidBrush backBrush = new SolidBrush(Color.FromArgb(255, 255, 255)))
            {
                using (SolidBrush titleBrush = new SolidBrush(Color.FromArgb(30, 47, 65)))
                {
                    g.FillRectangle(backBrush, rect);
                    // The dark band covers the top 26 pixels of the white fill and holds the white
                    // weekday and date text.
                    g.FillRectangle(titleBrush, rect.X, rect.Y, rect.Width, 26);
                }
            }
            //标题日期部分
            g.DrawString(BoxModel.DateWeek, FontTxt, BrTitle, new Point(Left + 8, Top + 6));
            // Text positions are fixed pixel offsets from the box corner, sized for the 170-pixel
            // width ChartPanel passes.
            g.DrawString("|", FontTxt, BrTitle, new Point(Left + 40, Top + 6));
            g.DrawString(BoxModel.DateStr, FontTxt, BrTitle, new Point(Left + 49, Top + 6));
            //标题值部分
            g.DrawString(BoxModel.TitleStr, FontTxt, BrTxt, new Point(Left + 8, Top + 36));
            Brush BrTemp = BrProfit;
            decimal TempValue = 0;
            // The color is chosen by parsing the formatted string back. Grouped N2 and N0 text
            // parses under the current culture, but a percent string does not, so ratio values
            // always use the profit brush.
            if (decimal.TryParse(BoxModel.BoxValueStr, out TempValue) && TempValue < 0)
            {
                BrTemp = BrLoss;
            }
            g.DrawString(BoxModel.BoxValueStr, FontTxtBold, BrTemp, new Point(Left + 60, Top + 36));

        }
        #endregion


    }
}
