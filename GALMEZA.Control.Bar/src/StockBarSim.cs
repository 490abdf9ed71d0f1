/*
 * Builds the simulated stock bar, which uses the futures layout positions plus one extra headline
 * item. The constructor styles three items, then replaces any "持仓市值" display the base set up with
 * a vertical DecimalDisplay in larger fonts. Draw places that display in the headline row between
 * 今日盈亏 and 今日胜率 and ignores its rect argument. Title matches StockBar's, so callers cannot tell
 * the two apart by title.
 */
using GALMEZA.Control.ValueDisplay;
using UI.Style.Common;
using static GALMEZA.UI.Core.Style;
using static GALMEZA.Control.ValueDisplay.DecimalDisplay;

namespace GALMEZA.Control.Bar
{
    /// <summary>
    /// 港股Bar
    /// </summary>
    public class StockBarSim : BaseBar
    {
        /// <summary>
        /// Bar构造函数
        /// </summary>
        public StockBarSim(System.Windows.Forms.Control control) : base(control)      //Bar构造函数
        {
            //v1.0.0.2设置指引条值字体（红绿白正小数字体加粗）
            this.displays["今日盈亏"].ValueFont = FontCommon.TextFontMaxBold;
            // Same brush arguments as FutureBar: the rise brush twice, then the fall brush and
            // zero.
            this.displays["风险率"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);
            this.displays["今日胜率"].Brush(BrushCommon.RiseBrush, BrushCommon.RiseBrush, BrushCommon.FallBrush, decimal.Zero);

            // delete the item
            if (displays.ContainsKey("持仓市值"))
            {
                // Removed first so the Add below never meets an existing key, whether or not the
                // base created this item.
                displays.Remove("持仓市值");
            }
            // add the display item
            displays.Add("持仓市值", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "持仓市值",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 3,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.VERTICAL,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font18Bold));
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
        public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
        {
            //v1.0.0.2设定“今日盈亏”快捷修改坐标，设定“今日胜率”快捷修改坐标
            this.displays["今日盈亏"].Draw(g, new System.Drawing.Rectangle(16, 66, 300, 60));
            // The replacement display goes into the 60-pixel headline slot at x 147, the slot
            // StockBar gives to 今日胜率; here 今日胜率 moves to x 284.
            this.displays["持仓市值"].Draw(g, new System.Drawing.Rectangle(147, 66, 300, 60));
            this.displays["今日胜率"].Draw(g, new System.Drawing.Rectangle(284, 66, 300, 60));
            //v.1.0.0.2设定横线快捷修改坐标
            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.ColorTranslator.FromHtml("#4D597E")))
            {
                //横线
                g.DrawLine(pen, 8, 120, 354, 120);
            }
            //v.1.0.0.2设定“可用资金”快捷修改坐标，设定“冻结资金”快捷修改坐标，设定“总资金”快捷修改坐标，设定“购买力”快捷修改坐标
            this.displays["可用资金"].Draw(g, new System.Drawing.Rectangle(16, 129, 300, 19));
            // Rows are 19 pixels high here versus 16 in FutureBar, at the same x and y positions.
            // The two layouts differ only in row height and the extra headline item.
            this.displays["冻结资金"].Draw(g, new System.Drawing.Rectangle(16, 156, 300, 19));
            this.displays["总资金"].Draw(g, new System.Drawing.Rectangle(16, 191, 300, 19));
            this.displays["购买力"].Draw(g, new System.Drawing.Rectangle(16, 218, 300, 19));
            this.displays["爆仓额"].Draw(g, new System.Drawing.Rectangle(16, 240, 300, 19));
            //v.1.0.0.2设定x坐标，并设定“今日交易额”快捷修改坐标，设定“交易笔数”快捷修改坐标，设定“多头市值”快捷修改坐标，设定“空头市值”快捷修改坐标，设定“风险率”快捷修改坐标
            int xOfTapCloumns2 = 194;
            this.displays["今日交易额"].Draw(g, new System.Drawing.Rectangle(xOfTapCloumns2, 129, 300, 19));
            this.displays["交易笔数"].Draw(g, new System.Drawing.Rectangle(xOfTapCloumns2, 156, 300, 19));
            this.displays["多头市值"].Draw(g, new System.Drawing.Rectangle(xOfTapCloumns2, 191, 300, 19));
            this.displays["空头市值"].Draw(g, new System.Drawing.Rectangle(xOfTapCloumns2, 218, 300, 19));
            // 风险率 ends the right column at y 240, only 22 pixels below the previous row, level
            // with 爆仓额 on the left.
            this.displays["风险率"].Draw(g, new System.Drawing.Rectangle(xOfTapCloumns2, 240, 300, 19));
        }
    }
}
