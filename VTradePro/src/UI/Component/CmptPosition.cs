/*
 * Shows a positions table with five columns bound by property name on Pos: symbol, side, cost
 * price, profit/loss amount and profit/loss ratio. Draw takes position and width from the given
 * rectangle but keeps the module's existing height. Both reset methods clear the table through
 * ResetAll.
 */
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System.Drawing;
using System.Windows.Forms;
using VTradePro.Global;

namespace VTradePro.UI.Component
{
    internal class CmptPosition : AModule
    {
        private DrwTable<Pos> drwPos;

        public CmptPosition(Control control) : base(control)
        {
            drwPos = new DrwTable<Pos>(Control);
            drwPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Symbol", @"股票代码", 50, 40));
            drwPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("Side", @"买卖方向", 50, 30));
            drwPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("CostPrice", @"持仓均价", 60, 50));
            drwPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("AssetBalance", @"盈亏金额", 60, 50));
            drwPos.Columns.Add(new DrwTable<Pos>.ColumnHeader("AssetBalanceRatio", @"盈亏比例", 60, 50));

            drwPos.CellPadding = new Padding(2, 0, 0, 0);
            drwPos.HeaderBackColor = Color.FromArgb(200, 200, 200);
            drwPos.IsSupportShrink = true;
            // Every row gets the same background colour, whatever its index or data.
            drwPos.CustomItemBackColor = (int idx, Pos l2) => { return Color.FromArgb(241, 244, 250); };
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Only the height is taken from the current ClientRectangle. Location and width come
            // from rect.
            Rectangle rect1 = rect;
            rect1.Height = this.ClientRectangle.Height;
            this.ClientRectangle = rect1;

            drwPos.Draw(g, ClientRectangle);
        }

        public void ResetItem(int idx)
        {
            drwPos.ResetAll();
        }

        public void ResetAll()
        {
            drwPos.ResetAll();
        }
    }
}
