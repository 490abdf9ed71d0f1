/*
 * Draws the stock account bar and a hover explanation for one item. The constructor styles three
 * items and subscribes to the host control's MouseMove. The handler only sets isShowExpan, which
 * Draw reads to decide whether to paint the explanation box. Draw also resets expanExct, the hit
 * area the handler tests, so both rely on that one rectangle.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using UI.Style.Common;

namespace GALMEZA.Control.Bar
{
    /// <summary>
    /// 港股Bar
    /// </summary>
    public class StockBar : BaseBar
    {
        /// <summary>
        /// 是否显示判断值
        /// </summary>
        private bool isShowExpan = false;
        /// <summary>
        /// 展开区域定位（用于判断鼠标移动时位置区域判断）
        /// </summary>
        private Rectangle expanExct = new Rectangle(74, 240, 20, 19);
        /// <summary>
        /// Bar构造函数
        /// </summary>
        public StockBar(System.Windows.Forms.Control control) : base(control)      //Bar构造函数
        {
            //v1.0.0.2设置指引条值字体（红绿白正小数字体加粗）
            this.displays["今日盈亏"].ValueFont = FontCommon.TextFontMaxBold;
            this.displays["本周盈亏"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);
            this.displays["今日胜率"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);
            //为指引条添加鼠标移动事件 判断深度详细区域鼠标位置
            control.MouseMove += StockBar_MouseMove;
        }
        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">参数</param>
        private void StockBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every move, so the flag turns off as soon as the pointer leaves the area. No
            // repaint is requested here, so the box appears or vanishes only on the control's next
            // paint.
            isShowExpan = expanExct.Contains(e.Location)?true : false;
        }
        /// <summary>
        /// 实现Bar的标题属性
        /// </summary>
        public override string Title { get => "港股"; }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g">画板</param>
        /// <param name="rect">尺寸</param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            //v1.0.0.2设定“今日盈亏”快捷修改坐标，设定“今日胜率”快捷修改坐标
            this.displays["今日盈亏"].Draw(g, new Rectangle(16, 66, 300, 60));
            // 今日胜率 sits at x 147 here, where the futures and simulated layouts place it at 284.
            this.displays["今日胜率"].Draw(g, new Rectangle(147, 66, 300, 60));
            //v.1.0.0.2设定横线快捷修改坐标
            using (Pen pen = new Pen(ColorTranslator.FromHtml("#4D597E")))
            {
                //横线
                g.DrawLine(pen, 8, 120, 354, 120);
            }
            //v.1.0.0.2 设定部分快捷快捷修改坐标
            this.displays["总资金"].Draw(g, new Rectangle(16, 129, 300, 19));
            this.displays["持仓市值"].Draw(g, new Rectangle(16, 156, 300, 19));
            //v1.0.0.3调整“今日盈亏”以下显示项位置
            this.displays["顶部回落"].Draw(g, new Rectangle(16, 191, 300, 60));
            this.displays["今日交易额"].Draw(g, new Rectangle(16, 218, 300, 19));
            // Left column rows sit at y 129, 156, 191, 218 and 245. 顶部回落 gets a 60-pixel-high slot
            // that reaches past the next row's top.
            this.displays["交易笔数"].Draw(g, new Rectangle(16, 245, 300, 19));
            //v1.0.0.3优化指引条深度详细展开按钮的坐标范围（由图的幅度优化到设计图实际展开按钮的矩形范围的坐标）
            expanExct = new Rectangle(76, 194, 14, 14);
            //v1.0.0.2设定指引条深度详细展开按钮（用图片实现）
            g.DrawImage(this.expanImage, expanExct);
            //v.1.0.0.2 设定x坐标，设定部分快捷快捷修改坐标
            int xOfTapCloumns2 = 194;
            // The hover area set above spans x 76 to 89 and y 194 to 207, because Contains
            // excludes the right and bottom edges. The icon is drawn into the same rectangle, so
            // pointer hits match the icon. Before the first Draw, the handler tests the field's
            // initial rectangle at 74,240 instead.
            this.displays["可用资金"].Draw(g, new Rectangle(xOfTapCloumns2, 129, 300, 19));
            this.displays["冻结资金"].Draw(g, new Rectangle(xOfTapCloumns2, 156, 300, 19));
            //v1.0.0.3设定指引条“本周亏盈”坐标
            this.displays["本周盈亏"].Draw(g, new Rectangle(xOfTapCloumns2, 191, 300, 19));
            // The right column keeps the left column's y values, so 本周盈亏 lines up with 顶部回落 and
            // each later row with its neighbour.
            this.displays["多头市值"].Draw(g, new Rectangle(xOfTapCloumns2, 218, 300, 19));
            this.displays["空头市值"].Draw(g, new Rectangle(xOfTapCloumns2, 245, 300, 19));
            //v1.0.0.2根据判断显示展开部分的解释
            if (isShowExpan)
            {
                // The box runs from (83,210) to (263,236) and is painted after every item, so it
                // covers parts of the 今日交易额 and 多头市值 rows at y 218. Its text starts 2 pixels right
                // of and 5 pixels below the box corner.
                Rectangle Exct = new Rectangle(83, 210, 180, 26);
                //v1.0.0.2设置区块画刷
                g.FillRectangle(BrushCommon.ExplanBackBrush, Exct);
                //v.1.0.0.2设置字体
                g.DrawString("当前盈亏到今日盈亏高点的差值", FontCommon.ChartTextFont, BrushCommon.ExplanFontBrush, new Point(85, 215));
            }
        }
    }
}
