/*
 * Draws a footer strip of icon buttons and, when a button is clicked, pops up a small menu window
 * just above it. For the TOS, L2 and K-line buttons the menu is a one-column table: a first
 * "create" row, then the open windows of the matching form type. The self-select button shows a
 * separate tool inside the same menu window instead. The three tables and the self-select tool all
 * share one FrmMenu. SetMenu fills a table, SetFrmToolCustomDrw points the menu's CustomDraw at
 * it, and ShowMenu places the menu on screen. A row click goes through CellMouseClickAsync, which
 * opens or raises a window, runs a search on it when it supports one, and hides the menu. SetMenu
 * and the click handler both do nothing while
 * tradeDataSetCache.stockTradeSet.haveSetPositionRation is true.
 */
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.Core.Forms;
using static GALMEZA.UI.ViewModel.ModelEnum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.FrmAbstract;
using VTradePro.FrmCommon;
using VTradePro.FrmStock;
using VTradePro.Global;

namespace VTradePro.UI.Component
{
    public class CmptFooter : AModule
    {
        /// <summary>
        /// Each value is stored as a button's Tag. SetFrmToolCustomDrw turns it back into a
        /// FooterButtonType by parsing the Tag's string name.
        /// </summary>
        private enum FooterButtonType
        {
            TOS = 0,
            L2 = 1,
            KLINE = 2,
            SELF = 3,
            TRADE = 4,
        }

        private Font Font = FontCommon.ComboxTextFont;
        /// <summary>
        /// One popup window is shared by all menus, so its content is whichever CustomDraw was
        /// assigned last.
        /// </summary>
        private FrmMenu frmTool = new FrmMenu();
        private DrwTable<TableFormName> tbL2List;
        private DrwTable<TableFormName> tbTosList;
        private DrwTable<TableFormName> tbChartList;
        /// <summary>
        /// This list is read only by SetFrmToolCustomDrw, which empties each table's rectangle
        /// before a menu is switched.
        /// </summary>
        private List<DrwTable<TableFormName>> tbList = new List<DrwTable<TableFormName>>();
        /// <summary>
        /// Each menu row is counted as 24 pixels when the popup height is worked out, which matches
        /// the RowHeight that InitTb sets.
        /// </summary>
        private const int OptionHeight = 24;
        private CmptSelfSelectTool cmptSelfSelectTool;
        private DrwButton btnTos;
        private DrwButton btnL2;
        private DrwButton btnChart;
        private DrwButton btnSelfSelected;
        private DrwButton btnTrade;
        /// <summary>
        /// These are the buttons Draw lays out, in list order. InitFooterBtn fills the list once,
        /// from the parent's form type.
        /// </summary>
        private List<DrwButton> ButtonVisible = new List<DrwButton>();

        /// <summary>
        /// Parent stays null when the hosting control is not a BaseForm. In that case no button
        /// becomes visible, and row clicks open nothing.
        /// </summary>
        private BaseForm Parent { get; set; }

        /// <summary>
        /// 需要使用的变量
        /// </summary>
        private VTradePro.Global.TradeDataSetCache tradeDataSetCache = VTradePro.Global.TradeDataSetCache.Instance;

        /// <summary>
        /// The buttons must exist before InitFooterBtn runs, because it adds them by reference. The
        /// tables must be built before the CellMouseClick handlers are attached.
        /// </summary>
        public CmptFooter(Control control) : base(control)
        {
            if (control is BaseForm form)
            {
                Parent = form;
            }

            BackColor = Style.BackColorProperty.GetValue<Color>(this.GetType());
            btnTos = new DrwButton(this.Control)
            {
                Text = $"TOS",
                Tag = FooterButtonType.TOS,
                Icon = ProRes.icon_32_tos,
                MouseEnterIcon = ProRes.icon_32_tos_mov,
            };
            btnTos.PicRepair = PicRepair;
            // The width passed here (61 for TOS, 54 for L2, 60 for K-line and self-select) is the
            // button's fixed width. Draw advances by this width.
            InitBtn(btnTos, 61, (_, __) => SetMenu(FooterButtonType.TOS));

            btnL2 = new DrwButton(this.Control)
            {
                Text = $"L2",
                Tag = FooterButtonType.L2,
                Icon = ProRes.icon_32_l2,
                MouseEnterIcon = ProRes.icon_32_l2_mov,
            };
            InitBtn(btnL2, 54, (_, __) => SetMenu(FooterButtonType.L2));
            btnL2.PicRepair = PicRepair;

            btnChart = new DrwButton(this.Control)
            {
                Text = $"K线",
                Tag = FooterButtonType.KLINE,
                Icon = ProRes.icon_40_kline,
                MouseEnterIcon = ProRes.icon_40_kline_mov
            };
            btnChart.PicRepair = PicRepair;

            InitBtn(btnChart, 60, (_, __) => SetMenu(FooterButtonType.KLINE));

            btnSelfSelected = new DrwButton(this.Control)
            {
                Text = $"自选",
                Tag = FooterButtonType.SELF,
                Icon = ProRes.icon_32_selfsel,
                MouseEnterIcon = ProRes.icon_selfstock_mov,
            };
            btnSelfSelected.PicRepair = PicRepair;
            InitBtn(btnSelfSelected, 60, (_, __) => SetMenu(FooterButtonType.SELF));

            // The self-select tool is hosted on the same popup as the tables. SetMenu toggles its
            // Enable flag.
            cmptSelfSelectTool = new CmptSelfSelectTool(frmTool);

            // The table is passed by ref because InitTb constructs the instance and assigns it
            // back to the field.
            InitTb(ref tbTosList);
            InitTb(ref tbL2List);
            InitTb(ref tbChartList);
            tbList.AddRange(new List<DrwTable<TableFormName>> { tbTosList, tbL2List, tbChartList });

            this.tbTosList.CellMouseClick += async (_, e) => await CellMouseClickAsync(e, FooterButtonType.TOS);
            this.tbL2List.CellMouseClick += async (_, e) => await CellMouseClickAsync(e, FooterButtonType.L2);
            this.tbChartList.CellMouseClick += async (_, e) => await CellMouseClickAsync(e, FooterButtonType.KLINE);

            InitFooterBtn();
        }

        /// <summary>
        /// 图片修复居中显示
        /// </summary>
        /// <param name="img"></param>
        /// <param name="rct"></param>
        /// <returns></returns>
        private
            RectangleF PicRepair(Image img, RectangleF rct)
        {
            // Centres the image in rct at its natural size. Example: a 32x32 icon in a 61x30
            // rectangle at the origin lands at X = (61-32)/2 = 14.5 and Y = (30-32)/2 = -1, so it
            // overhangs the height by one pixel at each edge.
            return new RectangleF(rct.X + (rct.Width - img.Width) / 2, rct.Y + (rct.Height - img.Height) / 2, img.Width, img.Height);
        }

        /// <summary>
        /// Builds a header-less, single "Name" column table on the shared popup, with 24-pixel
        /// selectable rows. The rows are filled later by SetMenu, and CustomFirstRow decorates the
        /// first row.
        /// </summary>
        private void InitTb<T>(ref DrwTable<T> table)
        {
            table = new DrwTable<T>(frmTool);
            table.Columns.Add(new DrwTable<T>.ColumnHeader("Name", 100));
            table.IsHaveHeader = false;
            table.RowHeight = 24;
            table.AllowUserToSelctedRows = true;
            table.CustomMouseEnterRowBg = Style.TableCustomMouseEnterRowBgDrawRect;
            table.CustomDrawRow = this.CustomFirstRow;
        }

        private void InitBtn(DrwButton btn, int btnWidth, EventHandler<EventArgs> click)
        {
            // Background, hover and focus colours all equal the footer colour, so hovering changes
            // only the text colour.
            btn.MouseEnteredBgColor = btn.FocusedBgColor = btn.BackColor = BackColor;
            btn.PicAlign = ContentAlignment.MiddleLeft;
            btn.ForeColor = Style.Color_9FA5BB;
            btn.MouseEnteredFrColor = Style.Color_3379F3;
            // Height is left at 0. Draw reads only the width and supplies the footer's full height
            // at draw time.
            btn.ClientRectangle = new Rectangle(Point.Empty, new Size(btnWidth, 0));
            btn.Click += click;
        }

        private void InitFooterBtn()
        {
            if (Parent != null)
            {
                // TosForm parents get L2 and chart buttons, L2Form parents get TOS and chart, and
                // KLine parents get TOS and chart. Any other type gets only the self-select
                // button, which is added after the switch.
                switch (Parent.Model.Type)
                {
                    case FormType.TosForm:
                        ButtonVisible.Add(btnL2);
                        ButtonVisible.Add(btnChart);
                        break;

                    case FormType.L2Form:
                        ButtonVisible.Add(btnTos);
                        ButtonVisible.Add(btnChart);
                        break;

                    case FormType.KLine:
                        ButtonVisible.Add(btnTos);
                        ButtonVisible.Add(btnChart);
                        break;

                    default:
                        break;
                }
                ButtonVisible.Add(btnSelfSelected);
            }
        }

        /// <summary>
        /// Only row 0, the "create" entry, gets the add icon. It is a square 0.6 of the row height,
        /// placed 15% down the row. Example: a 0,0,100,24 row gives y = 3.6, size 14.4 and x = 50 -
        /// 24 + 2 = 28. The method returns false for every row.
        /// </summary>
        private bool CustomFirstRow<T>(int index, T formName, bool isSelected, bool isMouseEnter, RectangleF rect, Graphics g)
        {
            if (index == 0)
            {
                var y = rect.Top + rect.Height * 0.15f;
                var height = rect.Height * 0.6f;
                float x = rect.Left + rect.Width / 2 - rect.Height + 2;
                g.DrawImage(VTradePro.App_Code.Resources.ProRes.icon_form_add, x, y, height, height);
            }
            return false;
        }

        private void SetFrmToolCustomDrw(DrwButton btn)
        {
            // Every table's rectangle is emptied before one is picked, so none keeps the area it
            // had when last shown.
            void InitTableFrmRect()
            {
                foreach (var tb in tbList)
                {
                    tb.ClientRectangle = new Rectangle(0, 0, 0, 0);
                }
            }

            InitTableFrmRect();
            // If the Tag's text is not a FooterButtonType name, CustomDraw keeps its previous
            // value.
            if (Enum.TryParse(btn.Tag.ToString(), out FooterButtonType ft))
            {
                switch (ft)
                {
                    case FooterButtonType.TOS:
                        frmTool.CustomDraw = (g, rect) => tbTosList.Draw(g, rect);
                        break;

                    case FooterButtonType.L2:
                        frmTool.CustomDraw = (g, rect) => tbL2List.Draw(g, rect);
                        break;

                    case FooterButtonType.KLINE:
                        frmTool.CustomDraw = (g, rect) => tbChartList.Draw(g, rect);
                        break;

                    case FooterButtonType.SELF:
                        frmTool.CustomDraw = (g, rect) => { cmptSelfSelectTool.Draw(g, rect); };
                        break;

                    default:
                        break;
                }
            }
        }

        private async Task CellMouseClickAsync(TableCellMouseClickEventArgs<TableFormName> e, FooterButtonType ft)
        {
            if (tradeDataSetCache.stockTradeSet.haveSetPositionRation)
            {
                return;
            }
            if (Parent != null)
            {
                // The click counts only if the rounded cell rectangle lies inside the popup's
                // client area. Otherwise the method returns early and the popup stays open.
                if (!frmTool.ClientRectangle.Contains(Rectangle.Round(e.CellRectangle)))
                {
                    return;
                }
                Form form = null;
                var RowIndex = e.RowIndex;
                // Row 0 is the "create" entry that SetMenu always puts first, so a new window of
                // the menu's type is requested from the service container. Any other row is an
                // already open window.
                if (RowIndex == 0)
                {
                    switch (ft)
                    {
                        case FooterButtonType.TOS:
                            form = this.GetRequiredService<FrmTos>();
                            break;

                        case FooterButtonType.L2:
                            form = this.GetRequiredService<FrmL2>();
                            break;

                        case FooterButtonType.KLINE:
                            form = this.GetRequiredService<FrmChart>();
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    switch (ft)
                    {
                        case FooterButtonType.TOS:
                            // The row index lines up with the list SetMenu built: 0 is "create",
                            // and 1 onward are the matching open forms in Application.OpenForms
                            // order.
                            form = tbTosList.DataSource.ElementAt(RowIndex).RelateFrom;
                            break;

                        case FooterButtonType.L2:
                            form = tbL2List.DataSource.ElementAt(RowIndex).RelateFrom;
                            break;

                        case FooterButtonType.KLINE:
                            form = tbChartList.DataSource.ElementAt(RowIndex).RelateFrom;
                            break;

                        case FooterButtonType.SELF:
                            form = tbChartList.DataSource.ElementAt(RowIndex).RelateFrom;
                            break;

                        default:
                            break;
                    }
                }
                // Restoring the window state first brings a minimised window back before it is
                // shown and raised.
                form.WindowState = FormWindowState.Normal;
                form.Show();
                form.BringToFront();
                // Windows that support searching are told to search for the parent's Desc. The
                // true flag is passed straight through to SearchAsync.
                if (form is ISearchableFrom Search)
                {
                    await Search.SearchAsync(Parent.Desc, true);
                }
            }

            // The popup is hidden after a handled click, and also when Parent is null. The early
            // returns above skip this step.
            frmTool.Hide();
        }

        /// <summary>
        /// Each call starts a fresh list holding only the "create" row. For TOS, L2 and K-line,
        /// open BaseForms whose Model.Type matches are then appended. Self-select instead sizes and
        /// shows its own tool and returns early.
        /// </summary>
        private void SetMenu(FooterButtonType fbt)
        {
            if (tradeDataSetCache.stockTradeSet.haveSetPositionRation)
            {
                return;
            }
            var tableNames = new List<TableFormName> { new TableFormName { Name = "    创建" } };
            // NULL acts as a sentinel: if no case replaces this list, no window menu is shown.
            IEnumerable<FormType> frmType = new List<FormType> { FormType.NULL };
            Point point = new Point(0, 0);
            Size formSize = new Size(0, 0);
            // The self-select tool is switched off first and switched back on only in the SELF
            // branch.
            cmptSelfSelectTool.Enable = false;
            switch (fbt)
            {
                case FooterButtonType.TOS:
                    frmType = new List<FormType> { FormType.TosForm };
                    SetFrmToolCustomDrw(btnTos);
                    tbTosList.DataSource = tableNames;
                    point = btnTos.ClientRectangle.Location;
                    break;

                case FooterButtonType.L2:
                    frmType = new List<FormType> { FormType.L2Form };
                    frmType.ToString();
                    SetFrmToolCustomDrw(btnL2);
                    tbL2List.DataSource = tableNames;
                    point = btnL2.ClientRectangle.Location;
                    break;

                case FooterButtonType.KLINE:
                    frmType = new List<FormType> { FormType.KLine };
                    SetFrmToolCustomDrw(btnChart);
                    tbChartList.DataSource = tableNames;
                    point = btnChart.ClientRectangle.Location;
                    break;

                case FooterButtonType.SELF:
                    // With no self-select entries, no menu is shown at all.
                    if (cmptSelfSelectTool == null || cmptSelfSelectTool.Count == 0)
                    {
                        return;
                    }
                    cmptSelfSelectTool.Enable = true;
                    SetFrmToolCustomDrw(btnSelfSelected);
                    // The menu is 184 pixels wide and shows at most four rows. Example: 2 entries
                    // give 2 × StaticRowHeigth, and 10 entries give 4 × StaticRowHeigth.
                    formSize = new Size(184, Math.Min(CmptSelfSelectTool.StaticRowHeigth * 4, cmptSelfSelectTool.Count * CmptSelfSelectTool.StaticRowHeigth));
                    point = btnSelfSelected.ClientRectangle.Location;
                    ShowMenu(point, formSize);
                    return;

                default:

                    break;
            }
            if (!frmType.Contains(FormType.NULL))
            {
                tableNames.AddRange(Application.OpenForms.OfType<BaseForm>()
                .Where(f => frmType.Contains(f.Model.Type))
                .Select(f => new TableFormName(f)));

                // Height is rows × 24 + 1, capped at 150. Example: "create" plus 2 windows gives 3
                // × 24 + 1 = 73, while 7 entries give 169, which is capped to 150.
                int tableRowCount = tableNames.Count() * OptionHeight + 1;
                formSize = new Size(55, Math.Min(150, tableRowCount));
                ShowMenu(point, formSize);
            }
        }

        /// <summary>
        /// Moves the point up by the menu height so the menu's bottom edge meets the button's top.
        /// The point is then converted from footer coordinates to screen coordinates, and the menu
        /// is shown owned by the footer's control. Point is a struct, so the caller's value is
        /// unchanged.
        /// </summary>
        private void ShowMenu(Point btnPoint, Size s)
        {
            btnPoint.Y -= s.Height;
            frmTool.Location = Control.PointToScreen(btnPoint);
            frmTool.Size = s;
            frmTool.Show(Control);
        }

        /// <summary>
        /// Fills the footer background, then places the visible buttons side by side from 4 pixels
        /// in, each at full footer height. Example for a TosForm parent at left 0: L2 spans 4–58,
        /// chart 58–118 and self-select 118–178.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            int left = ClientRectangle.Left + 4;
            int top = ClientRectangle.Top;
            int height = ClientRectangle.Height;
            using (SolidBrush sb = new SolidBrush(BackColor))
            {
                g.FillRectangle(sb, ClientRectangle);
            }

            //画按钮
            ButtonVisible.ForEach(btn =>
            {
                btn.Draw(g, new Rectangle(left, top, btn.ClientRectangle.Width, height));
                left += btn.ClientRectangle.Width;
            });
        }
    }

    /// <summary>
    /// This is one menu row. The parameterless constructor makes the "create" row, whose RelateFrom
    /// stays null. The other constructor shows the form's Desc, or its Text when Desc is empty.
    /// </summary>
    internal class TableFormName
    {
        public string Name { get; set; }
        public Form RelateFrom { get; set; }

        public TableFormName()
        {

        }

        public TableFormName(BaseForm defForm)
        {
            Name = string.IsNullOrEmpty(defForm.Desc) ? defForm.Text : defForm.Desc;
            RelateFrom = defForm;
        }
    }
}
