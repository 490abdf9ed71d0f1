/*
 * A text box that suggests stock symbols in a drop-down list drawn beneath it inside the host
 * control. Typing sets a flag so that TextChanged filters DataSource into matches and loads them
 * into a DrwTable painted inside a CmptMenu. ShowCombobox then places and sizes that menu. Up and
 * Down move the highlighted row and scroll it into view. Enter, or a click on a row, goes through
 * OnSearch, which raises Search with the symbol and its matching SymbolInfo, hides the list and
 * clears the flag. Losing focus also hides the list and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GALMEZA.Common.Logs;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using static GALMEZA.UI.Core.Style;

using UI.Style.Common;

using VTradePro.App_Code.Resources;

namespace VTradePro.UI.Component
{
    public class CmptSearchTextBox : DefTextBox
    {
        /// <summary>
        /// ShowCombobox places the menu at this box's Left and Bottom, which are in the coordinates
        /// of the box's parent, so the list lines up under the box only when Control shares that
        /// coordinate space.
        /// </summary>
        public Control Control { get; }

        protected readonly CmptMenu cmptCombobox;
        /// <summary>
        /// Set by any key other than Up, Down and Enter. TextChanged filters only while it is true.
        /// OnSearch, LostFocus and an empty DataSource clear it.
        /// </summary>
        private bool isKeyDown;
        private readonly DrwTable<SymbolInfo> tbSearchStock;

        public IEnumerable<SymbolInfo> DataSource { get; set; } = new List<SymbolInfo>();

        public event EventHandler<App_Code.UI.Component.SearchEventArgs> Search;


        public CmptSearchTextBox(Control control)
        {
            Control = control;
            this.Font = FontProperty.GetValue<Font>(this.GetType());
            PlaceHolder = "00700";

            cmptCombobox = new CmptMenu();
            cmptCombobox.Visible = false; 
            // The menu becomes a sibling inside Control rather than a child of the text box, and
            // BringToFront makes it paint above the other controls there.
            this.Control.Controls.Add(cmptCombobox);
            // 将组件的所有控件移动到前端
            cmptCombobox.BringToFront();
            // The lambda reads tbSearchStock when it draws, not now, so assigning the field a few
            // lines later works; the menu stays hidden until then. Inflating by -1 leaves a 1px
            // border on each side, which the +2 in ShowCombobox's height accounts for.
            cmptCombobox.CustomDraw = (g, rect) =>
            {
                rect.Inflate(-1, -1);
                tbSearchStock.Draw(g, rect);
            };

            tbSearchStock = new DrwTable<SymbolInfo>(cmptCombobox);
            tbSearchStock.Font = FontCommon.TextFont;
            tbSearchStock.IsHaveHeader = false;
            tbSearchStock.StringFormat = StringFormats.MiddleLeft;
            tbSearchStock.AllowUserToSelctedRows = true;

            // Three columns: a 42px icon, a 100px symbol and a 120px name. Only the first two go
            // through CustomDrawCell.
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("", "", 42) { IsDrawCustom = true });
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("Symbol", "", 100) { IsDrawCustom = true });
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("Name", "", 120));
            tbSearchStock.CustomSelectedRowBg = TableCustomMouseEnterRowBg;
            tbSearchStock.CustomMouseEnterRowBg = TableCustomMouseEnterRowBg;
            // Clicking a row searches with that row's symbol, moves the caret to the end of the
            // text and hides the list.
            tbSearchStock.CellMouseClick += (s, e) =>
            {
                this.OnSearch(e.Element.Symbol);
                this.SelectionStart = TextLength;
                this.tbSearchStock.Control.Hide();
            };
            // Column 0 draws its icon itself and returns an empty string. In column 1, a symbol
            // ending in ".HK" whose type code is below 11000 is returned without the suffix; for
            // example, "00700.HK" becomes "00700".
            tbSearchStock.CustomDrawCell = (row, col, model, rect, b, g) =>
            {
                if (col == 0 && model.SymbolType != null)
                {
                    // 画图标
                    var bmp = model.SymbolType.Code < 11000 ? ProRes.icon_title_stock_hk : ProRes.icon_title_future;
                    g.DrawImage(bmp, new RectangleF(rect.X + 2, rect.Y + 6, bmp.Width, bmp.Height));

                }
                if (col == 1)
                {
                    // 文本要裁剪
                    if (model.SymbolType?.Code < 11000
                        && model.Symbol.Length > 3 && model.Symbol.EndsWith(".HK", StringComparison.OrdinalIgnoreCase))
                        return model.Symbol.Substring(0, model.Symbol.Length - 3);
                }
                return string.Empty;
            };
            this.LostFocus += TextSearch_LostFocus;
            this.SizeChanged += TextSearch_SizeChanged;
            this.TextChanged += TextSearch_TextChanged;
            this.KeyDown += TextSearch_KeyDown;
        }


        /// <summary>
        /// The wheel is handled only when the OS version has both Major &lt;= 6 and Minor &lt;= 1,
        /// so 6.0 and 6.1 pass while 6.2 and 6.3 do not. While the list is open, the event goes to
        /// the menu with its Y shifted by the gap between the menu top and the box top.
        /// </summary>
        private void TextSearch_MouseWheel(object sender, MouseEventArgs e)
        {
            var txtBox = sender as TextBox;
            // 判断操作系统版本是否为 win7 及以下 
            if (Environment.OSVersion.Version.Major <= 6 && Environment.OSVersion.Version.Minor <= 1)
            {
                if (cmptCombobox.Visible)
                {
                    Rectangle rect = new Rectangle(new Point(e.X, e.Y - (cmptCombobox.Top - txtBox.Top)), cmptCombobox.Size);
                    if (rect.Contains(e.Location))
                    {
                        cmptCombobox.OnMouseWheelEx(new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y - (cmptCombobox.Top - txtBox.Top), e.Delta));
                    }
                }
                else
                {
                    var form = this.Control.FindForm();

                    Point point = form.PointToScreen(e.Location);
                    // Otherwise the wheel is re-sent to the form as WM_MOUSEWHEEL, with the delta
                    // in the high word of wParam and the screen point packed into lParam as Y high
                    // and X low.
                    Win32.SendMessage(form.Handle, Win32.WM_MOUSEWHEEL, e.Delta << 16, (point.Y << 16) | point.X);

                }
            }
        }

        private void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    {
                        // Opens the list first; this does nothing when the text is empty.
                        this.ShowCombobox(textBox, true);
                        if (tbSearchStock.DataSource != null)
                        {
                            int max = tbSearchStock.DataSource.Count() - 1;

                            switch (e.KeyCode)
                            {
                                case Keys.Up:
                                    // The index is clamped to 0..max. With 3 rows, Down at index 2
                                    // stays at 2, and Up at index 0 stays at 0.
                                    tbSearchStock.SingleSelctedIdx = Math.Max(0, tbSearchStock.SingleSelctedIdx - 1);
                                    break;
                                case Keys.Down:
                                    tbSearchStock.SingleSelctedIdx = Math.Min(max, tbSearchStock.SingleSelctedIdx + 1);
                                    break;
                            }

                            // Scrolls so that the selected row sits at the top. For example, index
                            // 3 with RowHeight 30 gives an offset of 90 and a ScrolledHeight of
                            // -90.
                            int newValue = tbSearchStock.SingleSelctedIdx * this.tbSearchStock.RowHeight;
                            this.tbSearchStock.ScrollY.AutoScrollOffset = new Point(tbSearchStock.ScrollY.AutoScrollOffset.X, newValue);
                            this.tbSearchStock.ScrollY.ScrolledHeight = -newValue;
                            this.tbSearchStock.ScrollY.Invalidate();
                        }
                        break;
                    }
                case Keys.Return:
                    if (this.cmptCombobox.Visible && this.tbSearchStock.DataSource != null)
                    {
                        // The highlighted suggestion (the first when none is highlighted) replaces
                        // the typed text. Enter raises Search with the current text.
                        var item = this.tbSearchStock.DataSource.ElementAt(Math.Max(0, this.tbSearchStock.SingleSelctedIdx));
                        if (item != null)
                        {
                            Text = item.Symbol;
                            SelectionStart = TextLength;
                        }
                    }
                    // Search is raised on Enter even when the list is closed, using whatever text
                    // is in the box.
                    this.OnSearch(Text);
                    break;
                default:
                    this.isKeyDown = true;
                    break;
            }
        }

        /// <summary>
        /// Builds the suggestions only when the text is non-empty and the change came from typing;
        /// otherwise the list is hidden.
        /// </summary>
        private void TextSearch_TextChanged(object sender, EventArgs e)
        {

            if (!string.IsNullOrEmpty(this.Text) && this.isKeyDown)
            {
                try
                {
                    if (this.DataSource.Count() > 0)
                    {
                        List<SymbolInfo> resultFiles = new List<SymbolInfo>();
                        // Symbols are matched against the upper-cased text. Name, PyInitials and
                        // Pinyin are matched against the lower-cased text, and Contains is
                        // case-sensitive.
                        string pattern = this.Text.ToLower();
                        // Each later pass runs only while fewer than 5 results are held, and each
                        // pass adds up to 5 more. With 3 symbol hits and 7 name hits, the list
                        // holds 8 and the initials and pinyin passes are skipped. Only the symbol
                        // matches are sorted.
                        resultFiles.AddRange(this.DataSource.Where(p => p.Symbol.Contains(this.Text.ToUpper())).OrderBy(d => d.Symbol).Take(5));
                        if (resultFiles.Count < 5)
                        {
                            resultFiles.AddRange(this.DataSource.Where(p => p.Name.Contains(pattern)).Take(5));
                        }
                        if (resultFiles.Count < 5)
                        {
                            resultFiles.AddRange(this.DataSource.Where(p => p.PyInitials.Contains(pattern)).Take(5));
                        }
                        if (resultFiles.Count < 5)
                        {
                            resultFiles.AddRange(this.DataSource.Where(p => p.Pinyin.Contains(pattern)).Take(5));
                        }

                        if (resultFiles.Any())
                        {
                            // Distinct drops an item found by more than one pass, so the final
                            // count can be smaller than the sum of the passes.
                            this.tbSearchStock.DataSource = resultFiles.Distinct();
                            this.ShowCombobox(this, true);
                        }
                        else
                        {
                            this.tbSearchStock.DataSource = null;
                            this.cmptCombobox.Hide();
                        }
                    }
                    else
                    {
                        // With nothing to search, the typing flag is cleared and the list is left
                        // as it is.
                        this.isKeyDown = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during filtering is logged, and the list keeps its previous
                    // state.
                    Logger.Singleton.Error("搜索组件搜索异常！", ex);
                }
            }
            else
            {
                this.cmptCombobox.Hide();
            }
        }

        private void TextSearch_LostFocus(object sender, EventArgs e)
        {
            this.cmptCombobox.Hide();
            this.isKeyDown = false;
        }

        private void TextSearch_SizeChanged(object sender, EventArgs e)
        {
            this.ShowCombobox(sender as TextBox, false);
        }


        /// <summary>
        /// The SymbolInfo passed with the event is the first DataSource entry whose Symbol equals
        /// the argument exactly, or null for free text that matches nothing.
        /// </summary>
        public virtual void OnSearch(string symbol)
        {
            this.Search?.Invoke(this, new App_Code.UI.Component.SearchEventArgs(symbol, DataSource.FirstOrDefault(m => m.Symbol == symbol)));
            this.cmptCombobox.Hide();
            this.isKeyDown = false;
        }

        public override bool Focused
        {
            get
            {
                // Also reports focus when it is the drop-down menu, not the box, that holds it.
                return this.cmptCombobox.Focused || base.Focused;
            }
        }

        /// <summary>
        /// 检查combobox的状态
        /// </summary>
        /// <param name="txtBox"></param>
        protected void ShowCombobox(TextBox txtBox, bool isShow = true)
        {
            // With empty text the menu is hidden and neither moved nor resized.
            if (string.IsNullOrEmpty(txtBox.Text))
            {
                this.cmptCombobox.Hide();
                return;
            }

            // Places the menu directly below the box with a 1px gap and makes it as wide as the
            // box.
            Point point = new Point(txtBox.Left, txtBox.Bottom + 1);
            if (cmptCombobox.Location != point)
            {
                this.cmptCombobox.Location = point;
            }

            int height = 0;
            if (this.tbSearchStock.DataSource != null)
            {
                var count = this.tbSearchStock.DataSource.Count();
                // The list shows at most 5 rows, plus 2px for the top and bottom border lines. For
                // example, 8 results with RowHeight 30 give 150 + 2 = 152. With no results the
                // height is 0.
                height = this.tbSearchStock.RowHeight * Math.Min(5, count);
                height = height > 0 ? height + 2 : 0; // 加上 上下的 边线粗细
                Size size = new Size(txtBox.Width, height);
                if (cmptCombobox.Size != size)
                {
                    this.cmptCombobox.Size = size;
                }
                // SizeChanged passes false, so resizing the box only moves and resizes the menu
                // and never opens it. When the table has no data, only the location is updated.
                if (!cmptCombobox.Visible & isShow)
                {
                    this.cmptCombobox.Visible = true;
                }
            }
        }


    }
}
