/*
 * Turns a plain TextBox into a live search box: typed text is filtered through Finder against
 * DataSource, and the matches are shown in a header-less table hosted by a CmptMenu placed just
 * under the text box on the owner form. Arrow keys move the table's selection, Return or a click
 * picks an item, and OnSearch writes it back into the text box, raises Search and hides the list.
 * isKeyDown records whether a non-arrow key was pressed, and only text changes made while it is
 * set run a search. Every handler does nothing until Enable is set to true, since it starts false.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using UI.Style.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VTradePro.UI.Component;

/// <summary>
/// 搜索框: 实时查询搜索
/// </summary>
public class SearchTextBoxAttacher
{
    private Form _owner;

    /// <summary>
    /// 自己定制的模糊查找
    /// </summary>
    public Func<IEnumerable<object>, string, IEnumerable<object>> Finder = DefautlFinderToString;

    /// <summary>
    /// 默认的股票-模糊查询
    /// </summary>
    public static IEnumerable<object> DefautlFinderSymbolInfo(IEnumerable<object> objs, string txt)
    {
        // Empty text yields null rather than an empty list; otherwise keeps SymbolInfo items whose
        // Name or Symbol contains the text ignoring case, and drops all other item types.
        if (string.IsNullOrEmpty(txt))
        {
            return null;
        }

        var list = new List<SymbolInfo>();
        foreach (var item in objs)
        {
            if (item is SymbolInfo symbolInfo)
            {
                if (symbolInfo.Name.IndexOf(txt, StringComparison.OrdinalIgnoreCase) != -1 ||
                    symbolInfo.Symbol.IndexOf(txt, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    list.Add(symbolInfo);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// 默认的股票-模糊查询
    /// </summary>
    public static IEnumerable<object> DefautlFinderToString(IEnumerable<object> objs, string txt)
    {
        // Unlike the SymbolInfo finder, empty text returns the whole source; otherwise keeps items
        // whose ToString contains the text ignoring case, skipping null items and empty strings.
        if (string.IsNullOrEmpty(txt))
        {
            return objs;
        }

        var list = new List<object>();
        foreach (var item in objs)
        {
            var symbolString = item?.ToString();
            if (!string.IsNullOrEmpty(symbolString) &&
                symbolString.IndexOf(txt, StringComparison.OrdinalIgnoreCase) != -1)
            {
                list.Add(item);
            }
        }

        return list;
    }

    public static string DefaultSymbolInfoToString(object obj)
    {
        // Suited to FuncItemToString: a SymbolInfo shows its Name, null gives null, and anything
        // else uses ToString.
        if (obj is SymbolInfo symbolInfo)
        {
            return symbolInfo.Name;
        }
        else if (obj == null)
        {
            return null;
        }
        else
        {
            return obj.ToString();
        }
    }

    /// <summary>
    /// 查找文本框
    /// </summary>
    public TextBox TextSearch { get; set; }

    /// <summary>
    /// Gate for every handler below; as an auto-property it starts false, so the attacher stays
    /// inactive until it is set.
    /// </summary>
    public bool Enable { get; set; }

    /// <summary>
    /// 数据源
    /// </summary>
    public IEnumerable<object> DataSource { get; set; }

    /// <summary>
    /// 搜索结果列表
    /// </summary>
    public DrwTable<object> TableSearch
    {
        get { return tbSearchStock; }
    }

    public CmptMenu CmptMenu
    {
        get { return cmptCombobox; }
    }

    /// <summary>
    /// 成功选择完成搜索时触发
    /// </summary>
    public event EventHandler<object> Search;

    private StringFormat _stringFormat;

    /// <summary>
    /// 搜索结果显示转换为字符串
    /// </summary>
    public Func<object, string> FuncItemToString;

    private readonly CmptMenu cmptCombobox;
    /// <summary>
    /// Set by any key other than Up, Down and Return, and cleared by OnSearch, by focus loss or by
    /// an empty data source; TextSearch_TextChanged searches only while it is true.
    /// </summary>
    private bool isKeyDown = false;

    /// <summary>
    /// 搜索结果列表
    /// </summary>
    private readonly DrwTable<object> tbSearchStock;

    /// <summary>
    /// 选中的搜索结果
    /// </summary>
    public object SelectedItem;

    /// <summary>
    /// 绑定文本框
    /// </summary>
    /// <param name="control"></param>
    /// <param name="owner"></param>
    public SearchTextBoxAttacher(TextBox control, Form owner)
    {
        _owner                 =  owner;
        _stringFormat          =  new StringFormat();
        _stringFormat.Alignment     = StringAlignment.Near;
        _stringFormat.LineAlignment = StringAlignment.Center;
        _stringFormat.FormatFlags   = StringFormatFlags.NoWrap;
        TextSearch                  =  control;
        TextSearch.LostFocus        += TextSearch_LostFocus;
        TextSearch.SizeChanged      += TextSearch_SizeChanged;
        TextSearch.TextChanged      += TextSearch_TextChanged;
        TextSearch.KeyDown          += TextSearch_KeyDown;
        TextSearch.MouseWheel       += TextSearch_MouseWheel;

        // The list host is added to the owner form rather than to the text box's parent, and
        // brought to the front so it can overlap other controls.
        cmptCombobox = new CmptMenu() { Visible = false };
        owner.Controls.Add(cmptCombobox);
        cmptCombobox.BringToFront();
        // The lambda reads tbSearchStock when it runs, so it works even though the field is
        // assigned below, as long as nothing draws before the constructor finishes; Inflate(-1,
        // -1) leaves a 1 px margin on each side.
        cmptCombobox.CustomDraw = (g, rect) =>
        {
            rect.Inflate(-1, -1);
            tbSearchStock.Draw(g, rect);
        };

        //搜索结果显示
        tbSearchStock = new DrwTable<object>(cmptCombobox)
        {
            IsHaveHeader = false,
            StringFormat = StringFormats.MiddleLeft,
            AllowUserToSelctedRows = true,
        };
        tbSearchStock.Columns.Add(new DrwTable<object>.ColumnHeader("", "", 37) { IsDrawCustom = true });
        tbSearchStock.CustomSelectedRowBg     = GALMEZA.UI.Core.Style.TableCustomSelectedRowBg;
        tbSearchStock.CustomMouseEnterRowBg   = GALMEZA.UI.Core.Style.TableCustomMouseEnterRowBg;
        tbSearchStock.SetScrollBar(true);
        tbSearchStock.ShowScrollBar = true;

        // A click selects and commits the item, moves the caret to the end of the new text and
        // hides the table's host control.
        tbSearchStock.CellMouseClick += (s, e) =>
        {
            SelectedItem = e.Element;
            OnSearch(SelectedItem);
            TextSearch.SelectionStart = TextSearch.TextLength;
            tbSearchStock.Control.Hide();
        };
        tbSearchStock.CustomDrawCell = TableCustomDrawCell;
    }

    /// <summary>
    /// Acts only when the OS major version is at most 6 and the minor version at most 1; elsewhere
    /// wheel events are left alone. With the list visible and the rectangle test passing, the event
    /// is forwarded to the list with Y shifted by the gap between the list's top and the text box's
    /// top.
    /// </summary>
    private void TextSearch_MouseWheel(object sender, MouseEventArgs e)
    {
        if (Enable == false)
            return;
        var c = sender as TextBox;
        if (Environment.OSVersion.Version.Major<=6 && Environment.OSVersion.Version.Minor <= 1)
        {
            if (cmptCombobox.Visible == true)
            {
                var rect = new Rectangle(new Point(e.X, e.Y - (cmptCombobox.Top - c.Top)), cmptCombobox.Size);
                if (rect.Contains(e.Location))
                {
                    cmptCombobox.OnMouseWheelEx(new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y - (cmptCombobox.Top - c.Top), e.Delta));
                    return;
                }
            }
            else
            {
                var point = _owner.PointToScreen(e.Location);
                // WM_MOUSEWHEEL carries the wheel delta in the high word of wParam, and the screen
                // point in lParam with Y in the high word and X in the low word.
                Win32.SendMessage(_owner.Handle, Win32.WM_MOUSEWHEEL, e.Delta << 16, (int)((uint)point.Y << 16 | (uint)point.X));
            }
        }
    }

    /// <summary>
    /// 文本搜索框中，上下按键时搜索列表组件的行动态样式
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextSearch_KeyDown(object sender, KeyEventArgs e)
    {
        // Up and Down open the list and move the selection, Return commits the selected result,
        // and any other key marks the next text change as typed.
        if (Enable == false)
            return;
        TextBox v = sender as TextBox;
        switch (e.KeyCode)
        {
            case Keys.Up:
            case Keys.Down:
                ShowCombobox(v);
                if (tbSearchStock.DataSource != null)
                {
                    int maxCount = tbSearchStock.DataSource.Count() - 1;
                    switch (e.KeyCode)
                    {
                        case Keys.Up://向上
                            tbSearchStock.SingleSelctedIdx = Math.Max(0, tbSearchStock.SingleSelctedIdx - 1);
                            break;
                        case Keys.Down://向下
                            // The index is clamped to the results: with 3 results maxCount is 2,
                            // so Down at 2 stays at 2 and Up at 0 stays at 0.
                            tbSearchStock.SingleSelctedIdx = Math.Min(maxCount, tbSearchStock.SingleSelctedIdx + 1);
                            break;
                    }

                    tbSearchStock.ScrollIntoScreen(tbSearchStock.SingleSelctedIdx);
                }

                break;
            case Keys.Return:
                if (cmptCombobox.Visible == true && tbSearchStock.DataSource != null)
                {
                    // A negative selected index falls back to the first result.
                    var v1 = tbSearchStock.DataSource.ElementAt(Math.Max(0, tbSearchStock.SingleSelctedIdx));
                    if (v1 != null)
                    {
                        v.Text = v1?.ToString();
                        TextSearch.SelectionStart = TextSearch.TextLength;
                        OnSearch(v1);
                    }
                }

                break;
            default:
                isKeyDown = true;
                break;
        }
    }

    /// <summary>
    /// 文本发生改变时，模糊查询可以搜索相关语义的股票
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextSearch_TextChanged(object sender, EventArgs e)
    {
        if (Enable == false)
            return;
        if (!string.IsNullOrEmpty(TextSearch.Text) && isKeyDown == true)
        {
            try
            {
                // A missing or empty DataSource clears isKeyDown, so later changes skip searching
                // until another key is pressed.
                if (DataSource != null && DataSource.Count() > 0)
                {
                    // Results replace the table's data source and reopen the list, while no match
                    // clears it and hides the list; exceptions from Finder are logged, not
                    // rethrown.
                    var v = Finder?.Invoke(DataSource, TextSearch.Text);
                    if (v.Any())
                    {
                        tbSearchStock.DataSource = v;
                        ShowCombobox(TextSearch);
                    }
                    else
                    {
                        tbSearchStock.DataSource = null;
                        cmptCombobox.Hide();
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("搜索组件搜索异常！", ex);
            }
        }
        else
        {
            if (isKeyDown == false)
            {
                // When the text changed without typing, a trailing .HK in any case is removed,
                // e.g. ABC.hk becomes ABC; that assignment raises TextChanged again, which then
                // finds no suffix.
                if (TextSearch.Text.Length > 0 && TextSearch.Text.EndsWith(".HK", StringComparison.OrdinalIgnoreCase))
                {
                    TextSearch.Text = TextSearch.Text.Substring(0, TextSearch.Text.Length - 3);
                }
            }

            cmptCombobox.Hide();
        }
    }

    /// <summary>
    /// 文本丢失焦点时搜索列表组件不可见
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextSearch_LostFocus(object sender, EventArgs e)
    {
        // Losing focus hides the list and clears isKeyDown, so text set while unfocused does not
        // start a search.
        if (Enable == false)
            return;
        cmptCombobox.Hide();
        isKeyDown = false;
    }

    /// <summary>
    /// 文本框尺寸点变动时，搜索列表组件的尺寸随之相应变动
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextSearch_SizeChanged(object sender, EventArgs e)
    {
        if (Enable == false)
            return;
        // Passing false only repositions and resizes the list; it never makes a hidden list
        // visible.
        ShowCombobox(sender as TextBox, false);
    }

    /// <summary>
    /// 是否显示搜索列表组件
    /// </summary>
    /// <param name="txtBox"></param>
    /// <param name="isShow"></param>
    private void ShowCombobox(TextBox txtBox, bool isShow = true)
    {
        if (Enable == false)
            return;
        // Empty text always hides the list, including on Up or Down.
        if (string.IsNullOrEmpty(txtBox.Text))
        {
            cmptCombobox.Hide();
            return;
        }

        // Location is in the text box's parent coordinates, while the list lives on the owner, so
        // the point is mapped through screen coordinates into the owner's client area.
        Point p = new Point(txtBox.Location.X, txtBox.Bottom + 1);
        if (txtBox.Parent != null)
        {
            p = _owner.PointToClient(txtBox.Parent.PointToScreen(p));
        }
        if (cmptCombobox.Location != p)
        {
            cmptCombobox.Location = p;
        }

        // With a null data source the list keeps its current size and visibility.
        if (tbSearchStock.DataSource != null)
        {
            //高度调整为当前列表项目的实际高度
            int height = tbSearchStock.RowHeight * Math.Min(5, tbSearchStock.DataSource.Count());
            // Shows at most five rows plus 2 px for the 1 px margins left by CustomDraw, e.g. 8
            // results with 20 px rows give 20 * 5 + 2 = 102, and no results give 0. The width is
            // the text box's client width minus 1.
            height = height > 0 ? height + 2 : 0;
            Size s = new Size(txtBox.ClientRectangle.Width - 1, height);
            if (cmptCombobox.Size != s)
            {
                cmptCombobox.Size = s;
            }

            if (cmptCombobox.Visible == false & isShow == true)
            {
                cmptCombobox.Visible = true;
            }
        }
    }

    /// <summary>
    /// 搜索列表组件中对搜索结果的绘制
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <param name="item"></param>
    /// <param name="rect"></param>
    /// <param name="b"></param>
    /// <param name="g"></param>
    /// <returns></returns>
    private string TableCustomDrawCell(int row, int col, object item, RectangleF rect, bool b, Graphics g)
    {
        // Text comes from FuncItemToString, falling back to ToString when that delegate is missing
        // or returns null; the cell draws the text itself and returns an empty string.
        string sym = FuncItemToString?.Invoke(item) ?? item?.ToString();
        if (!string.IsNullOrEmpty(sym))
        {
            g.DrawString(sym, tbSearchStock.Font, new SolidBrush(tbSearchStock.ForeColor), rect, _stringFormat);
        }
        return string.Empty;
    }

    /// <summary>
    /// 搜索时触发
    /// </summary>
    /// <param name="item"></param>
    private void OnSearch(object item)
    {
        // Hiding the list and clearing isKeyDown come after the Text assignment, so if that
        // assignment triggers a search and reopens the list, it is closed again; Search
        // subscribers see the text already updated.
        string sym = FuncItemToString?.Invoke(item) ?? item?.ToString();
        TextSearch.Text = sym;
        Search?.Invoke(this, item);
        cmptCombobox.Hide();
        isKeyDown = false;
    }
}
