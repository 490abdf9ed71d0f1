/*
 * A symbol search box with a drop-down suggestion list. Typing filters DataSource into matches
 * that a hidden CmptMenu shows by drawing a DrwTable. Up and Down move the highlighted row, and
 * Enter or a row click passes a symbol to OnSearch, which raises Search and hides the list. The
 * isKeyDown flag is set by ordinary key presses and cleared by OnSearch, focus loss or an empty
 * DataSource; TextChanged filters only while it is set, so text that OnSearch writes does not
 * refilter. Subclasses supply Draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.Core.Resources;
using static GALMEZA.UI.Core.Style;
using UI.Style;
using UI.Style.Common;
using VTradePro.App_Code.Resources;

namespace VTradePro.UI.IComponent
{
    public abstract class CmptSearchBase : AModule
    {
        /// <summary>
        /// Popup holding the suggestion table; it starts hidden, and its CustomDraw hands painting
        /// to tbSearchStock.
        /// </summary>
        protected readonly CmptMenu cmptCombobox;
        /// <summary>
        /// True after a non-navigation key press; TextChanged filters suggestions only while this
        /// is set.
        /// </summary>
        private bool isKeyDown;
        /// <summary>
        /// Suggestion table; its DataSource is null when the last filter found nothing.
        /// </summary>
        private readonly DrwTable<SymbolInfo> tbSearchStock;

        public CmptSearchBase(Control control) : base(control)
        {
            BackColor = BackColorProperty.GetValue<Color>(typeof(Control));
            var textSearch = new InnerTextbox()
            {
                PlaceHolder = "00700",
                AutoSize = false
            };
            textSearch.ForeColor = Color_BBBFCF;
            textSearch.Height = 23;
            textSearch.Font = Font12;
            textSearch.BorderPositon = DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            // The 35-pixel left padding keeps text clear of the 14-pixel search icon that
            // InnerTextbox draws 10 pixels from the left edge.
            textSearch.PaddingEx = new Padding(35, 5, 1, 1);
            textSearch.LostFocus += TextSearch_LostFocus;
            textSearch.SizeChanged += TextSearch_SizeChanged;
            textSearch.TextChanged += TextSearch_TextChanged;
            textSearch.KeyDown += TextSearch_KeyDown;
            textSearch.MouseWheel += TextSearch_MouseWheel;
            TextSearch = textSearch;
            Control.Controls.Add(TextSearch);

            cmptCombobox = new CmptMenu()
            {
                Visible = false
            };
            Control.Controls.Add(cmptCombobox);
            // Keeps the popup above sibling controls that lie below the text box.
            cmptCombobox.BringToFront();
            // The closure reads tbSearchStock, which is assigned further down; this works because
            // it runs only at paint time, after construction. Inflate(-1, -1) leaves a one-pixel
            // border around the table.
            cmptCombobox.CustomDraw = (g, rect) =>
            {
                rect.Inflate(-1, -1);
                tbSearchStock.Draw(g, rect);
            };

            tbSearchStock = new DrwTable<SymbolInfo>(cmptCombobox)
            {
                IsHaveHeader = false,
                StringFormat = StringFormats.MiddleLeft,
                AllowUserToSelctedRows = true
            };
            // Columns are a 37-pixel icon column, an 85-pixel symbol column with custom text, and
            // a 115-pixel name column.
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("", "", 37)
            {
                IsDrawCustom = true
            });
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("Symbol", "", 85)
            {
                IsDrawCustom = true
            });
            tbSearchStock.Columns.Add(new DrwTable<SymbolInfo>.ColumnHeader("Name", "", 115));
            tbSearchStock.CustomSelectedRowBg = Style.TableCustomMouseEnterRowBg;
            tbSearchStock.CustomMouseEnterRowBg = Style.TableCustomMouseEnterRowBg;
            tbSearchStock.CellMouseClick += (s, e) =>
            {
                // Searches with the clicked row's symbol, moves the caret to the end, and then
                // hides the popup.
                OnSearch(new StringEventArgs(e.Element.Symbol));
                TextSearch.SelectionStart = TextSearch.TextLength;
                tbSearchStock.Control.Hide();
            };
            tbSearchStock.CustomDrawCell = (row, col, model, rect, b, g) =>
            {
                if (col == 0 && model.SymbolType != null)
                {
                    // Codes below 11000 get the stock icon and all others get the futures icon;
                    // rows without a SymbolType get no icon.
                    var bmpIcon = model.SymbolType.Code < 11000 ? ProRes.icon_title_stock_hk : ProRes.icon_title_future;
                    g.DrawImage(bmpIcon, new RectangleF(rect.X + 2, rect.Y + 6, 22, 12));
                }

                // A null SymbolType makes the lifted comparison false. For such codes, "00700.HK"
                // is shown as "00700"; the length check keeps a bare ".HK" from turning into an
                // empty string.
                if (col == 1 && model.SymbolType?.Code < 11000 && model.Symbol.Length > 3 && model.Symbol.EndsWith(".HK", System.StringComparison.OrdinalIgnoreCase))
                {
                    return model.Symbol.Substring(0, model.Symbol.Length - 3);
                }
                return string.Empty;
            };
        }

        /// <summary>
        /// 搜索事件
        /// </summary>
        public event System.EventHandler<StringEventArgs> Search;

        public DefTextBox TextSearch { get; set; }

        public Image SearchIcon { get; set; }

        public int SearchIconWidth { get; set; } = 10;

        public abstract override void Draw(Graphics g, Rectangle rect);

        public IEnumerable<SymbolInfo> DataSource { get; set; } = new List<SymbolInfo>();

        void TextSearch_MouseWheel(object sender, MouseEventArgs e)
        {
            var txtBox = sender as TextBox;
            // Covers OS versions whose major is at most 6 and minor at most 1, e.g. 6.1 or 6.0,
            // but not 6.2 or 10.0.
            if (Environment.OSVersion.Version.Major <= 6 && Environment.OSVersion.Version.Minor <= 1)
            {
                if (cmptCombobox.Visible)
                {
                    //判断鼠标是否在联想搜索列表上
                    var cmbRect = new Rectangle(new Point(e.X, e.Y - (cmptCombobox.Top - txtBox.Top)), cmptCombobox.Size);
                    if (cmbRect.Contains(e.Location))
                    {
                        // Shifts the wheel point up by the vertical gap between the list and the
                        // box, so the list gets coordinates relative to itself.
                        cmptCombobox.OnMouseWheelEx(new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y - (cmptCombobox.Top - txtBox.Top), e.Delta));
                        return;
                    }
                }
                else
                {
                    var form = Control.FindForm();
                    var point = form.PointToScreen(e.Location);
                    // With the list closed, the wheel is re-sent to the form. The wParam high word
                    // carries the delta, and lParam packs Y in the high word and X in the low
                    // word.
                    Win32.SendMessage(form.Handle, Win32.WM_MOUSEWHEEL, e.Delta << 16, (point.Y << 16) | point.X);
                }
            }
        }
        void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            var txtBox = sender as TextBox;

            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                // Opens or repositions the list first; it stays hidden if the box is empty.
                ShowCombobox(txtBox);
                if (tbSearchStock.DataSource != null)
                {
                    // Last valid index. Up stops at 0 and Down stops at count, e.g. three rows at
                    // index 2 stay at 2.
                    var count = tbSearchStock.DataSource.Count() - 1;
                    switch (e.KeyCode)
                    {
                        case Keys.Up:
                            tbSearchStock.SingleSelctedIdx = Math.Max(0, tbSearchStock.SingleSelctedIdx - 1);
                            break;
                        case Keys.Down:
                            tbSearchStock.SingleSelctedIdx = Math.Min(count, tbSearchStock.SingleSelctedIdx + 1);
                            break;
                    }

                    // Scrolls so the selected row sits at the top, e.g. index 3 with 24-pixel rows
                    // gives an offset of 72 and ScrolledHeight -72.
                    var y = tbSearchStock.SingleSelctedIdx * tbSearchStock.RowHeight;
                    tbSearchStock.ScrollY.AutoScrollOffset = new Point(tbSearchStock.ScrollY.AutoScrollOffset.X, y);
                    tbSearchStock.ScrollY.ScrolledHeight = -y;
                    tbSearchStock.ScrollY.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.Enter)
            {
                // Enter copies the highlighted row's symbol (the first row when none is
                // highlighted) into the box only while the list is open; otherwise the typed text
                // is searched as is.
                if (cmptCombobox.Visible)
                {
                    if (tbSearchStock.DataSource != null)
                    {
                        // A negative index (no highlight) falls back to the first row.
                        var stock = tbSearchStock.DataSource.ElementAt(Math.Max(0, tbSearchStock.SingleSelctedIdx));
                        if (stock != null)
                        {
                            txtBox.Text = stock.Symbol;
                            TextSearch.SelectionStart = TextSearch.TextLength;
                        }
                    }
                }
                // Raised even when the list is closed, using the text as typed.
                OnSearch(new StringEventArgs(TextSearch.Text));
            }
            else
                isKeyDown = true;
        }

        /// <summary>
        /// Invokes the Search event with the given e.
        /// </summary>
        /// <param name="e">The e.</param>
        public virtual void OnSearch(StringEventArgs e)
        {
            // Handlers still get the full string, but the box shows it without ".HK", e.g.
            // "00700.HK" becomes "00700". The flag is cleared before Text is set, so the resulting
            // TextChanged only hides the list.
            if (e.String.EndsWith(".HK", System.StringComparison.OrdinalIgnoreCase))
            {
                isKeyDown = false;
                TextSearch.Text = e.String.Substring(0, e.String.Length - 3);
                TextSearch.SelectionStart = TextSearch.TextLength;
            }
            Search?.Invoke(this, e);
            cmptCombobox.Hide();
            // Cleared again so that later programmatic text changes do not reopen suggestions.
            isKeyDown = false;
        }

        /// <summary>
        /// 设置搜索提示框可见
        /// </summary>
        /// <param name="txtBox"></param>
        /// <param name="isShow">是否显示</param>
        protected void ShowCombobox(TextBox txtBox, bool isShow = true)
        {
            // Empty text always hides the list, so Up and Down on an empty box show nothing.
            if (string.IsNullOrEmpty(txtBox.Text))
            {
                cmptCombobox.Hide();
                return;
            }

            // Places the list one pixel under the box at the left edge; the properties are
            // assigned only when they change, to avoid needless relayout.
            var location = new Point(ClientRectangle.Left, txtBox.Bottom + 1);
            if (cmptCombobox.Location != location)
            {
                cmptCombobox.Location = location;
            }

            if (tbSearchStock.DataSource != null)
            {
                // Shows at most five rows plus a 2-pixel border, e.g. 8 matches with 24-pixel rows
                // gives 122; no matches gives height 0.
                var height = tbSearchStock.RowHeight * Math.Min(5, tbSearchStock.DataSource.Count());
                height = height > 0 ? height + 2 : 0;
                var size = new Size(TextSearch.Width - 1, height);
                if (cmptCombobox.Size != size)
                {
                    cmptCombobox.Size = size;
                }

                // SizeChanged passes isShow false, so resizing adjusts the bounds without opening
                // the list.
                if (!cmptCombobox.Visible & isShow)
                {
                    cmptCombobox.Visible = true;
                }
            }
        }

        void TextSearch_TextChanged(object sender, System.EventArgs e)
        {
            // Runs only for non-empty text entered by a key press.
            if (!string.IsNullOrEmpty(TextSearch.Text) && isKeyDown)
            {
                try
                {
                    if (DataSource.Count() > 0)
                    {
                        var lis = new List<SymbolInfo>();
                        var pattern = TextSearch.Text.ToLower();
                        // Symbols are matched against the uppercased text, and names and pinyin
                        // fields against the lowercased text. Each tier adds up to five results
                        // sorted by symbol, and later tiers run only while fewer than five have
                        // been found, so the list can exceed five (e.g. 3 + 5) and repeat entries.
                        lis.AddRange(DataSource.Where(p => p.Symbol.Contains(TextSearch.Text.ToUpper())).OrderBy(a => a.Symbol).Take(5));

                        if (lis.Count < 5)
                            lis.AddRange(DataSource.Where(p => p.Name.Contains(pattern)).OrderBy(a => a.Symbol).Take(5));

                        if (lis.Count < 5)
                            lis.AddRange(DataSource.Where(p => p.PyInitials.Contains(pattern)).OrderBy(a => a.Symbol).Take(5));

                        if (lis.Count < 5)
                            lis.AddRange(DataSource.Where(p => p.Pinyin.Contains(pattern)).OrderBy(a => a.Symbol).Take(5));

                        if (lis.Any())
                        {
                            // Distinct drops entries that several tiers found; anything past the
                            // fifth row is reached by scrolling.
                            tbSearchStock.DataSource = lis.Distinct();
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
                        // With nothing to search, the flag is dropped until the next key press.
                        isKeyDown = false;
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors are logged and swallowed, and the list keeps its previous contents.
                    Logger.Singleton.Error("搜索组件搜索异常！", ex);
                }
            }
            else
            {
                // Text that was not typed loses a trailing ".HK". The assignment re-enters this
                // handler, which then takes this branch again and hides the list.
                if (!isKeyDown && TextSearch.Text.Length > 0 && TextSearch.Text.EndsWith(".HK", System.StringComparison.OrdinalIgnoreCase))
                    TextSearch.Text = TextSearch.Text.Substring(0, TextSearch.Text.Length - 3);
                cmptCombobox.Hide();
            }
        }

        void TextSearch_LostFocus(object sender, System.EventArgs e)
        {
            cmptCombobox.Hide();
            // Losing focus ends the typing session, so refocusing alone does not filter.
            isKeyDown = false;
        }

        void TextSearch_SizeChanged(object sender, System.EventArgs e)
        {
            // Keeps the popup aligned and sized with the box without showing it.
            ShowCombobox(sender as TextBox, false);
        }

        private class InnerTextbox : DefTextBox
        {
            public InnerTextbox()
            {

            }

            protected override void AddLeftDraw(Graphics g)
            {
                var height = 14;
                // Centres the icon vertically, e.g. a client height of 23 gives a top offset of
                // (23 - 14) / 2 = 4.
                g.DrawImage(CoreRes.icon_Search, new Rectangle(ClientRectangle.Left + 10, ClientRectangle.Top + (ClientRectangle.Height - height) / 2, height, height));
            }
        }
    }
}
