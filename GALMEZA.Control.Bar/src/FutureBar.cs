/*
 * Lays out the futures account bar. The constructor sets the headline profit font and colour
 * brushes on two items, and Draw paints items from displays at fixed pixel positions. Draw ignores
 * the rect argument, so the layout does not follow the size of the control. Every key Draw reads
 * must be present in displays.
 */
using System.Drawing;
using UI.Style.Common;

namespace GALMEZA.Control.Bar
{
    /// <summary>
    /// 期货Bar
    /// </summary>
    public class FutureBar : BaseBar
    {
        /// <summary>
        /// Bar构造函数
        /// </summary>
        public FutureBar(System.Windows.Forms.Control control) : base(control)
        {
            //v1.0.0.2设置指引条值字体（红绿白正小数字体加粗）
            this.displays["今日盈亏"].ValueFont = FontCommon.TextFontMaxBold;
            // Brush gets the rise brush in its first two slots, the fall brush in the third and
            // zero last; both stock bars make the same call.
            this.displays["风险率"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);
            this.displays["今日胜率"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);
        }
        /// <summary>
        /// 实现Baes.bar的标题属性
        /// </summary>
        public override string Title { get => "港期"; }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g">画板</param>
        /// <param name="rect">尺寸</param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            //v1.0.0.2设定“今日盈亏”快捷修改坐标，设定“今日胜率”快捷修改坐标
            this.displays["今日盈亏"].Draw(g, new Rectangle(16, 66, 300, 60));
            // Headline row: two items 60 pixels high at x 16 and 284, above the divider drawn at y
            // 120.
            this.displays["今日胜率"].Draw(g, new Rectangle(284, 66, 300, 60));
            //v.1.0.0.2设定横线快捷修改坐标
            using (Pen pen = new Pen(ColorTranslator.FromHtml("#4D597E")))
            {
                //横线
                g.DrawLine(pen, 8, 120, 354, 120);
            }
            //v.1.0.0.2设定“可用资金”快捷修改坐标，设定“冻结资金”快捷修改坐标，设定“总资金”快捷修改坐标，设定“购买力”快捷修改坐标
            this.displays["可用资金"].Draw(g, new Rectangle(16, 129, 300, 16));
            // Left column rows step 27 pixels from y 129 to 218, then 22 to 240. The right column
            // from x 194 repeats those y values, so each pair of rows lines up.
            this.displays["冻结资金"].Draw(g, new Rectangle(16, 156, 300, 16));
            this.displays["总资金"].Draw(g, new Rectangle(16, 191, 300, 16));
            this.displays["购买力"].Draw(g, new Rectangle(16, 218, 300, 16));
            this.displays["爆仓额"].Draw(g, new Rectangle(16, 240, 300, 16));
            //v.1.0.0.2设定x坐标，并设定“今日交易额”快捷修改坐标，设定“交易笔数”快捷修改坐标，设定“多头市值”快捷修改坐标，设定“空头市值”快捷修改坐标，设定“风险率”快捷修改坐标
            int xOfTapCloumns2 = 194;
            this.displays["今日交易额"].Draw(g, new Rectangle(xOfTapCloumns2, 129, 300, 16));
            this.displays["交易笔数"].Draw(g, new Rectangle(xOfTapCloumns2, 156, 300, 16));
            this.displays["多头市值"].Draw(g, new Rectangle(xOfTapCloumns2, 191, 300, 16));
            this.displays["空头市值"].Draw(g, new Rectangle(xOfTapCloumns2, 218, 300, 16));
            this.displays["风险率"].Draw(g, new Rectangle(xOfTapCloumns2, 240, 300, 16));
        }
    }
}
