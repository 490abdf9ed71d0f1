/*
 * Shows a live ticker feed as a four-column table of Ticker items read from a concurrent queue,
 * and owns two hidden drop-down lists that are painted over the table only while they are visible.
 * The constructor builds the table, binds TosSource as its data source and then creates both
 * lists, so producers only need to enqueue items. Each row's text and background colours come from
 * per-row callbacks that check the item's Flag before its Side. Draw gives the table the whole
 * area and centres whichever list is visible, and ResetTBCol hides columns by position.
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
using static GALMEZA.UI.Core.Style;

namespace VTradePro.UI.Component;

public class CmptTicker: AModule
{
    /// <summary>
    /// Table drawn by Draw; its columns are added in the constructor and can later be hidden by
    /// position in ResetTBCol.
    /// </summary>
    public readonly  DrwTable<GALMEZA.Service.Model.Ticker>        DrwTbTos;
    private static readonly Color            OverBuyForeColor  = Style.Color_FFFFFF;
    private static readonly Color            OverBuyBackColor  = ColorTranslator.FromHtml("#FF3D1328");
    /// <summary>
    /// Both flag fore colours are the same style colour, so rows with Flag 1 and Flag 2 share a
    /// text colour and differ only in that Flag 1 also gets OverBuyBackColor.
    /// </summary>
    private static readonly Color            OverSellForeColor = Style.Color_FFFFFF;

    /// <summary>
    /// Created once in the constructor and handed to the table as its data source; assigning
    /// another queue to this field later does not change what the table reads.
    /// </summary>
    public ConcurrentQueue<GALMEZA.Service.Model.Ticker> TosSource;
    public DrwListBox<Select>                    listBox;
    public DrwListBox<Select>                    listBoxSet;
    Control                                      control;
    public Rectangle                             listBoxRectangle;

    public CmptTicker(Control control) : base(control)
    {
        this.control = control;
        this.TosSource = new ConcurrentQueue<GALMEZA.Service.Model.Ticker>();
        // DateTimeFormat HH:mm:ss fff renders a time of 9:30:01.250 as 09:30:01 250; the two
        // colour callbacks are asked for a colour per row.
        this.DrwTbTos=new DrwTable<GALMEZA.Service.Model.Ticker>(control){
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
        // Columns are added in display order, which fixes the positions ResetTBCol uses: 0 Symbol,
        // 1 Price, 2 Size, 3 Time.
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Ticker>.ColumnHeader("Symbol", "代码", 45)
        {
            StringFormat = StringFormats.MiddleLeft,
            IsCellPadding = true,
            CellPadding = new Padding(8, 0, 0, 0)
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Ticker>.ColumnHeader("Price", "价格", 45)
        {
            StringFormat = StringFormats.MiddleLeft,
            IsCellPadding = true,
            CellPadding = new Padding(8, 0, 0, 0)
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Ticker>.ColumnHeader("Size", "数量", 45)
        {
            StringFormat = StringFormats.MiddleCenter
        } );
        this.DrwTbTos.Columns.Add(new DrwTable<GALMEZA.Service.Model.Ticker>.ColumnHeader("Time", "时间", 60)
        {
            StringFormat = StringFormats.MiddleRight,
            IsCellPadding = true,
            CellPadding = new Padding(-8, 0, 0, 0)
        } );
        this.DrwTbTos.ItemBackColor        = Color_161924;
        this.DrwTbTos.Columns.IsHeaderSelectCol = true;
        // The mouse wheel scrolls the table only while its scroll bar is shown, as reported by
        // CanMouseWheel.
        this.DrwTbTos.ScrollY.EnableMouseWheel = CanMouseWheel;
        this.DrwTbTos.DataSource           = this.TosSource;
        InitListBox();
        InitListBoxSet();
    }

    /// <summary>
    /// Builds a hidden four-entry choice list whose rows toggle a check icon when clicked; nothing
    /// in this class makes it visible.
    /// </summary>
    private void InitListBox()
    {
        listBox = new DrwListBox<Select>(control);
        var list = new List<Select>
        {
            new Select(0, "红色"),
            new Select(1, "绿色"),
            new Select(2, "白色"),
            new Select(3, "黄色"),
        };
        listBox.ListSelect          = list;
        listBox.Visible             = false;
        listBox.StringLeft          = 30;
        listBox.StringTop           = 4;
        listBox.RowHeight           = 26;
        listBox.BackColor           = listBox.CellNormalBColor = ColorCommon.CrComboBack;
        listBox.CellBorderColor     = ColorCommon.CrComboBorder1;
        listBox.Font                = FontCommon.TextFont;
        listBox.ForeColor           = FontColorCommon.CrCombox;
        listBox.ModalRectangle      = new Rectangle(100, 100, 0, 0);
        listBox.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
        // For cells of type IMAGE whose item has isShowImage set, draws the check icon in a 16x16
        // box placed 8 px from the cell's left and 6 px from its top, taking the top-left 16x16
        // pixels of the image; an empty string is returned for every cell.
        listBox.CustomDrawCell = (int row, int col, RectangleF rctDrw, bool isSelected, Graphics g, string CellType) =>
        {
            if (CellType == "IMAGE"&&listBox.ListSelect[row].isShowImage)
            {
                Image   img    = GALMEZA.UI.Core.Resources.CoreRes.icon_32_yesselect;
                Rectangle rclip = new Rectangle((int)(rctDrw.Left + 8), (int)rctDrw.Top + 6, 16, 16);
                g.DrawImage(img, rclip, new Rectangle(0, 0, rclip.Height, rclip.Height), GraphicsUnit.Pixel);
            }
            return string.Empty;
        };
        listBox.CellMouseClick += listBox_CellMouseClick;
    }
    /// <summary>
    /// Builds a hidden one-entry list; unlike listBox it gets no click handler or custom cell
    /// drawing here.
    /// </summary>
    private void InitListBoxSet()
    {
        listBoxSet = new DrwListBox<Select>(control);
        var list = new List<Select>
        {
            new Select(0, "编辑设置"),
        };
        listBoxSet.ListSelect          = list;
        listBoxSet.Visible             = false;
        listBoxSet.StringLeft          = 6;
        listBoxSet.StringTop           = 4;
        listBoxSet.RowHeight           = 26;
        listBoxSet.BackColor           = listBoxSet.CellNormalBColor = ColorCommon.CrComboBack;
        listBoxSet.CellBorderColor     = ColorCommon.CrComboBorder1;
        listBoxSet.Font                = FontCommon.TextFont;
        listBoxSet.ForeColor           = FontColorCommon.CrCombox;
        listBoxSet.ModalRectangle      = new Rectangle(100, 100, 0, 0);
        listBoxSet.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
    }
    /// <summary>
    /// Flips the clicked item's isShowImage, so each click alternates the check mark, then
    /// invalidates the list so CustomDrawCell repaints it.
    /// </summary>
    void listBox_CellMouseClick(object sender, GALMEZA.UI.Core.ExtendEventArgs.TableCellMouseClickEventArgs<Select> e)
    {
        e.Element.isShowImage=!e.Element.isShowImage;
        listBox.Invalidate();
    }
    
    private readonly Color MidColor = ColorTranslator.FromHtml("#FFF9AB22");
    
    private bool CanMouseWheel(System.Windows.Forms.MouseEventArgs e)
    {
        return DrwTbTos.ShowScrollBar;
    }

    /// <summary>
    /// Background priority is Flag 1 first, then a Buy side, else the table's ItemBackColor; Flag 2
    /// rows keep the side-based background.
    /// </summary>
    private Color TableCustomItemBackColor(int idx, GALMEZA.Service.Model.Ticker tos)
    {
        if (tos.Flag == 1)
            return OverBuyBackColor;
        if (tos.Side == Side.Buy)
            return Style.Color_272B3D;
        return DrwTbTos.ItemBackColor;
    }
    
    /// <summary>
    /// Flag 1 or 2 overrides the side; otherwise Buy, Sell and Mid get their own colours and any
    /// other side returns an empty Color.
    /// </summary>
    private Color TableCustomItemColor(int idx, GALMEZA.Service.Model.Ticker tos)
    {
        switch (tos.Flag)
        {
            case 1: return OverBuyForeColor;
            case 2: return OverSellForeColor;
            default:
                Color clr = new Color();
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
                }

                return clr;
        }
    }

    /// <summary>
    /// The table fills rect; a visible list is 64 px wide and centred, e.g. rect X 0 and width 300
    /// give X = 300 / 2 - 32 = 118. listBox sits 100 px below the top with 104 px for its four 26
    /// px rows, and listBoxSet sits at the top with 28 px for its one row.
    /// </summary>
    public override void Draw(Graphics g, Rectangle rect)
    {
        base.ClientRectangle = rect;
        DrwTbTos.Draw(g, ClientRectangle);
        if (listBox.Visible)
        {
            listBoxRectangle = new Rectangle(rect.X + rect.Width / 2 - 32, rect.Top + 100, 64, 104);
            listBox.Draw(g, listBoxRectangle);
        }
        // If both lists are visible, listBoxRectangle ends up holding this second list's bounds
        // because this block runs last.
        if (listBoxSet.Visible)
        {
            listBoxRectangle = new Rectangle(rect.X + rect.Width / 2 - 32, rect.Top, 64, 28);
            listBoxSet.Draw(g, listBoxRectangle);
        }
    }
    
    public void ResetAll()
    {
        this.DrwTbTos.ResetAll();
    }

    /// <summary>
    /// Only the TosTable entry is used; each non-empty string is parsed as a column position and
    /// that column is hidden, e.g. ["1", ""] hides Price. A non-numeric entry makes Convert.ToInt32
    /// throw, and nothing here shows a column again.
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
