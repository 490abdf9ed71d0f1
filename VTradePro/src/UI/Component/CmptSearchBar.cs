/*
 * Lays out a search text box and a self-selected toggle button on each draw, and keeps the button
 * icon and the host form's description color in step with whether the form's Desc is in
 * CurrentInfo's self-selected set. Clicking the button toggles Desc's membership only when Desc
 * matches a Symbol in DataSource. The set's change event repaints the button so its icon is
 * refreshed on the next Draw.
 */
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.ViewModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using VTradePro.UI.IComponent;

namespace VTradePro.UI.Component
{
    public class CmptSearchBar : CmptSearchBase
    {
        /// <summary>
        /// Pixel gap between the text box and the button, used both when sizing the text box and
        /// when placing the button.
        /// </summary>
        private static int spaceX = 12;
        private readonly DrwButton btnAddSelfSelected;
        public int MarginR { get; set; }

        /// <summary>
        /// When false, Draw still updates the icons and the form color but does not paint the
        /// button.
        /// </summary>
        public bool isShowBtnSelfSelected = true;

        public CmptSearchBar(Control control) : base(control)
        {
            TextSearch.BackColor = Style.CmptBack;
            btnAddSelfSelected = new DrwButton(Control)
            {
                Icon = ProRes.icon_search_star_disable,
                PicAlign = ContentAlignment.MiddleCenter,
                MouseEnteredBgColor = Color.Transparent,
                BackColor = Color.Transparent
            };
            // If the form is not a DefForm, Desc is empty or no DataSource symbol matches, the set
            // is left unchanged, yet the button area is still invalidated.
            btnAddSelfSelected.Click += (s, e) =>
            {
                Form form = Control.FindForm();
                string desc = string.Empty;
                if (form is DefForm defform)
                {
                    desc = defform.Desc;
                }

                var stock = DataSource.Where(a => a.Symbol == desc).ToArray();
                if (!string.IsNullOrEmpty(desc) && stock.Length > 0)
                {
                    CurrentInfo.Instance.ToggleSelfSelctedStock(desc);
                }
                Invalidate(btnAddSelfSelected.ClientRectangle);
            };
            CurrentInfo.SelfSelectedStockChange += (s, e) =>
            {
                btnAddSelfSelected.Invalidate();
            };
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            // Uses the icon currently set, before it may be swapped below. Example: rect from 0 to
            // 300, MarginR 10, icon width 20 gives a text box width of 300-10-20-12 = 258.
            Size sz = btnAddSelfSelected.Icon.Size;

            // A zero or negative width skips all layout and drawing.
            if (ClientRectangle.Right > ClientRectangle.Left)
            {
                if (TextSearch != null)
                {
                    TextSearch.Location = new Point(ClientRectangle.Left, ClientRectangle.Top);
                    TextSearch.Width = ClientRectangle.Right - MarginR - sz.Width - spaceX - ClientRectangle.Left;
                }

                if (cmptCombobox.Visible)
                {
                    ShowCombobox(TextSearch, false);
                }

                if (Control.FindForm() is DefForm form)
                {
                    string desc = form.Desc;
                    Color originalColor = form.DescForeColor;

                    // With no Desc or no search text, the plain icon is shown and the form color
                    // is left unchanged.
                    if (string.IsNullOrEmpty(desc) || string.IsNullOrEmpty(TextSearch.Text))
                    {
                        btnAddSelfSelected.Icon = ProRes.icon_selfstock;
                        btnAddSelfSelected.MouseEnterIcon = ProRes.icon_selfstock_mov;
                    } else
                    {
                        if (!string.IsNullOrEmpty(desc) &&
                            CurrentInfo.Instance.SelfSelectedStock.ContainsKey(desc))
                        {
                            btnAddSelfSelected.Icon = ProRes.icon_selfstock_add;
                            btnAddSelfSelected.MouseEnterIcon = ProRes.icon_selfstock_add_mov;
                            form.DescForeColor = ColorTranslator.FromHtml("#F9AB22");
                        } else
                        {
                            btnAddSelfSelected.Icon = ProRes.icon_selfstock;
                            btnAddSelfSelected.MouseEnterIcon = ProRes.icon_selfstock_mov;
                            form.DescForeColor = Color.White;
                        }
                    }
                    // Requests a form repaint only when the color actually changed, not on every
                    // draw.
                    if (form.DescForeColor != originalColor)
                    {
                        form.Invalidate();
                    }
                }

                // Re-read because the icon may have been replaced above.
                sz = btnAddSelfSelected.Icon.Size;
                if (isShowBtnSelfSelected)
                {
                    // The button sits spaceX to the right of the text box, vertically centered on
                    // it.
                    btnAddSelfSelected.Draw(g, new Rectangle(TextSearch.Right + spaceX,
                       DrawUtil.DrawMidY(TextSearch.Top,
                         TextSearch.Bottom, sz.Height),
                       sz.Width,
                       sz.Height));
                }

            }


        }
    }


}
