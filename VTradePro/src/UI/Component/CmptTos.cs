/*
 * Shows time-and-sales trades as a Tos table with Price, Size, Mmid and Time columns, bound to
 * whatever queue is assigned to TosSource. The nested TosOverSBUnit compares each trade's price
 * with the previous trade on the same side and writes a Flag onto the item. The row colour
 * callbacks read that flag only while the ShowTosOver setting is on. Flags therefore appear only
 * for items that callers pass through OverSBUnit.Enqueue before they are drawn.
 */
using GALMEZA.Service.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.UI.Component;

public class CmptTos: AModule
{
    public readonly  DrwTable<GALMEZA.Service.Model.Tos> DrwTbTos;
    /// <summary>
    /// Keeps the last buy and last sell price separately; both start at 0, which Enqueue treats as
    /// having no previous price.
    /// </summary>
    public class TosOverSBUnit
    {
        /// <summary>
        /// 最近一次卖单价格
        /// </summary>
        private float LastPriceSell;
        /// <summary>
        /// 最近一次买单价格
        /// </summary>
        private float LastPriceBuy;

        /// <summary>
        /// Non-numeric or non-positive prices are ignored and leave the stored prices unchanged. A
        /// buy priced above the previous buy gets Flag 1, e.g. buys at 10.0 then 10.5 flag the
        /// second; a sell below the previous sell gets Flag 2. The previous price must be above 0,
        /// so the first trade on each side is never flagged, and Mid or other sides are not
        /// tracked. A flag is only ever set here, never cleared.
        /// </summary>
        public void Enqueue(Tos tos)
        {
            if (!float.TryParse(tos.Price, out var TRJPrice)||TRJPrice<=0)
                return;
            if (tos.Side == Side.Buy)//买单，正常买卖单价格应该依次增高
            {
                if (LastPriceBuy > 0 && TRJPrice > LastPriceBuy)
                    tos.Flag = 1;
                LastPriceBuy = TRJPrice;
            }
            else if (tos.Side == Side.Sell)//卖单，正常买卖单价格应该依次降低
            {
                if (LastPriceSell > 0 && TRJPrice < LastPriceSell)
                    tos.Flag = 2;
                LastPriceSell = TRJPrice;
            }
        }
        // #FFFC61AF
        private static readonly Color   OverBuyForeColor  = ColorTranslator.FromHtml("#FFFC61AF");
        private static readonly Color   OverBuyBackColor  = ColorTranslator.FromHtml("#FF3D1328");
        private static readonly Color   OverSellForeColor = Style.Color_3379F3;

        /// <summary>
        /// Returns false with a default colour for any Flag other than 1 or 2, so the caller falls
        /// back to side colours.
        /// </summary>
        public bool TryGetColor(Tos tos, out Color color)
        {
            if (tos.Flag == 1)
            {
                color = OverBuyForeColor;
                return true;
            }
            if (tos.Flag == 2)
            {
                color = OverSellForeColor;
                return true;
            }
            color = default;
            return false;
        }
        /// <summary>
        /// Only Flag 1 has a special background; Flag 2 rows keep the normal background.
        /// </summary>
        public bool TryGetBackColor(Tos tos, out Color color)
        {
            if (tos.Flag == 1)
            {
                color = OverBuyBackColor;
                return true;
            }
            color = default;
            return false;
        }
        /// <summary>
        /// float.MinValue is negative, so after Clear the &gt; 0 checks in Enqueue treat the next
        /// buy and the next sell as first trades and do not flag them.
        /// </summary>
        public void Clear()
        {
            LastPriceBuy  = float.MinValue;
            LastPriceSell = float.MinValue;
        }
    }

    public readonly  TosOverSBUnit                         OverSBUnit = new TosOverSBUnit();
    private          ConcurrentQueue<GALMEZA.Service.Model.Tos> _tosSource;

    /// <summary>
    /// The setter rebinds the table each time; until it is first set, _tosSource is null and the
    /// constructor gives the table no data source.
    /// </summary>
    public ConcurrentQueue<GALMEZA.Service.Model.Tos> TosSource
    {
        get { return _tosSource; }
        set
        {
            _tosSource                = value;
            DrwTbTos.DataSource = _tosSource;
        }
    }
    
    private readonly Color MidColor = ColorTranslator.FromHtml("#FFF9AB22");

    public CmptTos(Control control) : base(control)
    {
        this.DrwTbTos=new DrwTable<GALMEZA.Service.Model.Tos>(control){
            Columns ={IsHeaderSelectCol = true},
            RowHeight = 20,
            DateTimeFormat = "HH:mm:ss fff",
            OrderBy = "DESC",
            StringFormat=StringFormats.MiddleCenter,
            NeedScrollBar = true,
            CustomItemColor = TableCustomItemColor,
            CustomItemBackColor = TableCustomItemBackColor,
        };
        this.DrwTbTos.SetScrollBar(    true);
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Tos>.ColumnHeader("Price", "价格", 45)
        {
            StringFormat = StringFormats.MiddleLeft,
            IsCellPadding = true,
            CellPadding = new Padding(8, 0, 0, 0)
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Tos>.ColumnHeader("Size", "数量", 45)
        {
            StringFormat = StringFormats.MiddleCenter
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Tos>.ColumnHeader("Mmid", "通道", 30)
        {
            StringFormat = StringFormats.MiddleCenter
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Tos>.ColumnHeader("Time", "时间", 60)
        {
            StringFormat = StringFormats.MiddleRight,
            IsCellPadding = true,
            CellPadding = new Padding(-8, 0, 0, 0)
        } );
        this.DrwTbTos.ItemBackColor        = Style.Color_161924;
        this.DrwTbTos.Columns.IsHeaderSelectCol = true;
        this.DrwTbTos.ScrollY.EnableMouseWheel = CanMouseWheel;
    }
    
    private bool CanMouseWheel(System.Windows.Forms.MouseEventArgs e)
    {
        return DrwTbTos.ShowScrollBar;
    }

    /// <summary>
    /// Over-colouring needs both the ShowTosOver setting and Flag 1; otherwise Buy rows get a fixed
    /// colour and all others the table's ItemBackColor. Because the flag stays on the item,
    /// toggling the setting recolours existing rows without running Enqueue again.
    /// </summary>
    private Color TableCustomItemBackColor(int idx, GALMEZA.Service.Model.Tos tos)
    {
        if(CfgWholeSet.Current.Trade.ShowTosOver&&OverSBUnit.TryGetBackColor(tos, out var clr))
            return clr;
        else if (tos.Side == Side.Buy)
            clr = Style.Color_272B3D;
        else
            clr = DrwTbTos.ItemBackColor;
        return clr;
    }
    
    /// <summary>
    /// A flag colour wins while ShowTosOver is on; otherwise the colour follows the side, and an
    /// unknown side gives an empty Color.
    /// </summary>
    private Color TableCustomItemColor(int idx, GALMEZA.Service.Model.Tos tos)
    {
        if(CfgWholeSet.Current.Trade.ShowTosOver&&OverSBUnit.TryGetColor(tos, out var clr))
            return clr;
        switch (tos.Side)
        {
            case Side.Buy:
                clr = Style.ColorRedZhang;
                break;
            case Side.Sell:
                clr = Style.ColorGreenDie;
                break;
            case Side.Mid:
                clr = MidColor;
                break;
            default:
                clr = new Color();
                break;
        }
        return clr;
    }

    public override void Draw(Graphics g, Rectangle rect)
    {
        base.ClientRectangle = rect;
        DrwTbTos.Draw(g, ClientRectangle);
    }

    public void ResetAll()
    {
        this.DrwTbTos.ResetAll();
    }

    /// <summary>
    /// Uses the same TosTable key as CmptTicker, but positions here are 0 Price, 1 Size, 2 Mmid, 3
    /// Time, so one index hides different columns in the two tables. A non-numeric entry makes
    /// Convert.ToInt32 throw.
    /// </summary>
    public void ResetTBCol(Dictionary<string, List<string>> keyValuePairs)
    {
        foreach (var item in keyValuePairs)
        {
            if (item.Key == "TosTable")
            {
                foreach (var colIndex in item.Value)
                {
                    if (!string.IsNullOrEmpty(colIndex))
                    {
                        DrwTbTos.Columns[Convert.ToInt32(colIndex)].IsVisiable=false;
                    }
                }
            }
        }
    }
}
