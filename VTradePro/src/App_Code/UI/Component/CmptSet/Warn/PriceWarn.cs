/*
 * Provides the price-alert settings panel. A symbol search bar, a price text box and an add label
 * feed new alerts into frm.marketMonitorService, and a four-column table lists the service's
 * alerts with an on/off radio and a delete icon in each row. The constructor builds the add label
 * and the table and binds it once. Show then creates the text box and search bar, subscribes to
 * the service's events and sets isShowControl, which Draw needs before it paints anything. Each
 * rebind re-sorts the service's list and reuses one radio per alert id held in priceWarnDrwRadios,
 * while selectPriceReachWarn is written by cell clicks and cell drawing and read by the radio
 * click handler.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code.Resources;
using VTradePro.FrmCommon;
using VTradePro.UI.Component;

namespace VTradePro.App_Code.UI.Component.CmptSet.Warn
{
    internal class PriceWarn : AModule, IDisposable
    {
        private FrmSetting frm;

        private CmptSearchBar cmptSearch;

        private DefTextBox textBox;
        private DrwLabel drwLabel;
        private DrwTable<PriceReachWarn> priceReachWarnTable;
        private List<PriceWarnDrwRadio> priceWarnDrwRadios;
        /// <summary>
        /// Set only by SearchAsync when the searched code matches a known symbol, and null until
        /// then; DrwLabel_Click refuses to add an alert while it is null or empty.
        /// </summary>
        private string symbol;
        /// <summary>
        /// The alert that a radio click updates. It is written by a click in column 2 and by every
        /// custom-drawn cell, so it holds whichever alert was touched last.
        /// </summary>
        private PriceReachWarn selectPriceReachWarn;

        /// <summary>
        /// Guards Draw, because the search bar and text box only exist after Show; Dispose clears
        /// it again.
        /// </summary>
        public bool isShowControl;

        public PriceWarn(FrmSetting frm) : base(frm)
        {
            this.frm = frm;

            drwLabel = CreateAddLable();
            priceWarnDrwRadios = new List<PriceWarnDrwRadio>();
            // Binds the table straight away, so alerts already held by the service get rows and
            // radios before Show is called.
            InitPriceReachWarnTable();

        }

        /// <summary>
        /// Attached to the service's initEvent in Show; rebinds so the table picks up the service's
        /// current list.
        /// </summary>
        private void marketMonitorService_initEvent(object sender, EventArgs e)
        {
            BindPriceReachWarnTable();
        }

        private void InitTextBox(DefTextBox txt)
        {
            txt.TextAlign = HorizontalAlignment.Center;
            txt.Font = FontCommon.DefTextBoxFont;
            txt.Visible = true;
            txt.PaddingEx = new Padding(5, 4, 5, 1);
            txt.BorderPositon = DefTextBox.BorderPos.Left | DefTextBox.BorderPos.Top | DefTextBox.BorderPos.Right | DefTextBox.BorderPos.Bottom;
            txt.BackColor = ColorCommon.CrPanelBack;
            txt.Width = 60;
        }

        private DrwLabel CreateAddLable()
        {
            DrwLabel addLb = new DrwLabel(Control)
            {
                Font = FontCommon.TextFont,
                ForeColor = FontColorCommon.SelectedTabbarColor,
                EnterColor = FontColorCommon.SelectedTabbarColor,
                Text = "添加"
            };
            addLb.Click += DrwLabel_Click;


            return addLb;
        }


        private void InitPriceReachWarnTable()
        {
            priceReachWarnTable = new DrwTable<PriceReachWarn>(Control);
            priceReachWarnTable.RowHeight = 28;
            priceReachWarnTable.SetScrollBar(true);
            // The column order fixes the indices used elsewhere: 0 is symbol, 1 is warnPrice, 2 is
            // isOpen (the custom-drawn radio) and 3 is operate (the custom-drawn delete icon).
            priceReachWarnTable.Columns.Add(new DrwTable<PriceReachWarn>.ColumnHeader("symbol", "股票代码", 100, 10)
            {
                StringFormat = StringFormats.MiddleLeft
            });
            priceReachWarnTable.Columns.Add(new DrwTable<PriceReachWarn>.ColumnHeader("warnPrice", "提醒价格条件", 100, 10)
            {
                StringFormat = StringFormats.MiddleLeft
            });

            priceReachWarnTable.Columns.Add(new DrwTable<PriceReachWarn>.ColumnHeader("isOpen", "状态", 100, 10) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
            priceReachWarnTable.Columns.Add(new DrwTable<PriceReachWarn>.ColumnHeader("operate", "操作", 100, 10) { IsDrawCustom = true });

            priceReachWarnTable.IsDrawHGrid =
            priceReachWarnTable.IsDrawVGrid = true;
            priceReachWarnTable.ShowScrollBar = true;
            priceReachWarnTable.showTableScrollBar();
            GALMEZA.UI.Core.Style.TableSetCellPaddingIfFormatLeft(priceReachWarnTable);
            priceReachWarnTable.ForeColor = Color.White;
            priceReachWarnTable.CellMouseClick += PriceReachWarnTable_CellMouseClick;
            priceReachWarnTable.CustomDrawCell = PriceReachWarnTable_CustomDrawCell;

            BindPriceReachWarnTable();

        }

        /// <summary>
        /// Index 3 is the delete-icon column and index 2 the status-radio column, per the column
        /// order set in InitPriceReachWarnTable.
        /// </summary>
        private void PriceReachWarnTable_CellMouseClick(object sender, TableCellMouseClickEventArgs<PriceReachWarn> e)
        {
            if(e.ColumnIndex == 3)
            {
                // Deletes through the service; this handler does not rebind the table itself.
                frm.marketMonitorService.DeletePriceReachWarns(e.Element);
            }
            else if(e.ColumnIndex == 2)
            {
                selectPriceReachWarn = e.Element;
                
            }
        }

        /// <summary>
        /// Paints the two custom columns and returns an empty string for every cell. The radio is
        /// centred at 26x16 and the delete icon at 15x15: for a 100x28 cell at X=200, the radio
        /// starts at X 237, Y+6 and the icon at X 243, Y+7.
        /// </summary>
        private string PriceReachWarnTable_CustomDrawCell(int row, int col, PriceReachWarn item, RectangleF rct, bool isSelected, Graphics g)
        {
            selectPriceReachWarn = item;
            if (col == 2)
            {
                float w = 26;
                RectangleF rect = new RectangleF(rct.X + (rct.Width - w) / 2f, rct.Y + (rct.Height - 16) / 2f, w, 16);
                var priceWarnDrwRadio =  priceWarnDrwRadios.Where(a=>a.id == item.id)?.FirstOrDefault();
                // A row whose id has no cached radio gets nothing drawn in this column.
                if(priceWarnDrwRadio != null)
                {
                    // Checked is re-synced from the alert on every paint, so the radio shows the
                    // service's isOpen value.
                    priceWarnDrwRadio.drwRadio.Checked = item.isOpen;
                    priceWarnDrwRadio.drwRadio.Draw(g, Rectangle.Truncate(rect));
                }
                
            }
            else if (col == 3)
            {

                int iconResW = 14;
                RectangleF rect = new RectangleF(rct.X + (rct.Width - iconResW) / 2f, rct.Y + (rct.Height - iconResW) / 2f, iconResW + 1, iconResW + 1);
                // The mouse position is converted to frm client coordinates and tested against the
                // icon rectangle to choose between the two delete images.
                g.DrawImage(rect.Contains(frm.PointToClient(Control.MousePosition)) ? ProRes.icon_32_del_mov : ProRes.icon_32_del, rect);
            }

            return string.Empty;
        }

        /// <summary>
        /// The isOpen argument only sets the initial state. A click flips Checked, copies it into
        /// selectPriceReachWarn and sends that alert to the service's UpdatePriceReachWarns.
        /// </summary>
        private DrwRadio CreateRadioButton(bool isOpen)
        {
            var radioButton = GALMEZA.UI.Core.Style.CreateRadioButton(Control);
            radioButton.Checked = isOpen;
            radioButton.Click += (s, e) =>
            {
                var drwRadio = s as DrwRadio;
                drwRadio.Checked = !(drwRadio.Checked);
                selectPriceReachWarn.isOpen = drwRadio.Checked;
                frm.marketMonitorService.UpdatePriceReachWarns(selectPriceReachWarn);

            };
            return radioButton;
        }

        /// <summary>
        /// Adds an alert only when a search has set a symbol and the text parses as a decimal; any
        /// other input returns silently with nothing changed. For example, the text " 12.50 " trims
        /// and parses to 12.50. decimal.TryParse uses the current culture's separators.
        /// </summary>
        private void DrwLabel_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(symbol) || string.IsNullOrEmpty(textBox.Text.ToString()))
            {
                return;
            }

            decimal warnPrice;
            if (!decimal.TryParse(textBox.Text.ToString().Trim(), out warnPrice))
            {
                return;
            }

            PriceReachWarn priceReachWarn = new PriceReachWarn();
            priceReachWarn.symbol = symbol;
            priceReachWarn.warnPrice = warnPrice;
            priceReachWarn.status = 1;
            frm.marketMonitorService.AddPriceReachWarns(priceReachWarn);

            // Rebinds so the new alert gets its cached radio and the list is re-sorted.
            BindPriceReachWarnTable();
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against the symbol list. On no match, this.symbol
        /// keeps its earlier value, so a failed search does not clear an earlier choice. The Search
        /// handler in Show ignores the returned bool.
        /// </summary>
        private async Task<bool> SearchAsync(string symbol)
        {
            var entity = frm.symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol);
            if (entity == null) return false;

            this.symbol = symbol;

            return true;
        }

        /// <summary>
        /// Unhooks the two service events, hides the panel through isShowControl and removes all
        /// child controls, including the text box that Show added.
        /// </summary>
        public void Dispose()
        {
            frm.marketMonitorService.priceWarnReachEvent -= PriceWarnMonitorService_PriceWarnReachEvent;
            if (cmptSearch != null)
            {
                cmptSearch.Search -= async (s, e) => { await SearchAsync(e.@String); };
            }
            isShowControl = false;
            frm.marketMonitorService.initEvent -= marketMonitorService_initEvent;
            Control.Controls.Clear();
        }

        private void PriceWarnMonitorService_PriceWarnReachEvent(object sender, EventArgs e)
        {
            BindPriceReachWarnTable();
        }

        /// <summary>
        /// Must run before the panel draws, because it creates the text box and search bar that
        /// Draw uses and sets isShowControl. It also attaches the two service events that trigger
        /// rebinds.
        /// </summary>
        public void Show()
        {
            frm.marketMonitorService.initEvent += marketMonitorService_initEvent;
            frm.marketMonitorService.priceWarnReachEvent += PriceWarnMonitorService_PriceWarnReachEvent;

            textBox = new DefTextBox();
            InitTextBox(textBox);
            Control.Controls.Add(textBox);
            cmptSearch = new CmptSearchBar(frm) { isShowBtnSelfSelected = false };
            cmptSearch.DataSource = frm.symbolDataService.SymbolInfos;
            cmptSearch.Search += async (s, e) => { await SearchAsync(e.@String); };
            isShowControl = true;

            BindPriceReachWarnTable();
            Invalidate();
        }

        /// <summary>
        /// Creates one radio per alert id that is not yet cached, so each radio keeps its object
        /// across rebinds. The service's list is then replaced by a copy sorted by id descending,
        /// so ids 3, 7, 5 become 7, 5, 3, and that copy becomes the table's data source. A null
        /// list leaves the table bound to null.
        /// </summary>
        private void BindPriceReachWarnTable()
        {
            if (frm.marketMonitorService.priceReachWarns != null)
            {
                foreach (var priceReachWarn in frm.marketMonitorService.priceReachWarns)
                {
                    var priceWarnDrwRadio = priceWarnDrwRadios.Where(a => a.id == priceReachWarn.id)?.FirstOrDefault();
                    if (priceWarnDrwRadio == null)
                    {
                        var radioButton = CreateRadioButton(priceReachWarn.isOpen);
                        priceWarnDrwRadio = new PriceWarnDrwRadio();
                        priceWarnDrwRadio.drwRadio = radioButton;
                        priceWarnDrwRadio.id = priceReachWarn.id;
                        priceWarnDrwRadios.Add(priceWarnDrwRadio);

                    }

                }
                frm.marketMonitorService.priceReachWarns = frm.marketMonitorService.priceReachWarns.OrderByDescending(a => a.id).ToList();
            }
            priceReachWarnTable.DataSource = frm.marketMonitorService.priceReachWarns;
            priceReachWarnTable.Invalidate();
        }

        /// <summary>
        /// Nothing is painted until Show has set isShowControl. The search bar, captions, band and
        /// table are placed relative to rect, while the text box and add label use fixed y
        /// positions (70 and 75) and the text box a fixed x of 310.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            if (isShowControl)
            {
                cmptSearch.BackColor = Color.White;
                cmptSearch.Draw(g, new Rectangle(rect.X + 4, rect.Top + 7, 180, 34));


                Rectangle strRect = new Rectangle(
                    rect.X + 160,
                    rect.Top + 14,
                    100,
                    24);
                g.DrawString("提醒价格条件", FontCommon.CaptionTitleFont, BrushCommon.LabelBrush3, strRect);

                textBox.Draw(new Rectangle(310, 70, 62, 24));

                drwLabel.Draw(g, new Rectangle(rect.Right - 50, 75, 50, 24));

                // Background band behind the second caption, 600x28 from rect.Top+37.
                Rectangle rect2 = new Rectangle(
                  rect.X + 6,
                  rect.Top + 37,
                  600,
                  28);
                using (var brush = new SolidBrush(ColorCommon.CrPanelBack))
                {
                    g.FillRectangle(brush, rect2);
                }


                strRect = new Rectangle(
                    rect.X + 16,
                    rect.Top + 42,
                    100,
                    24);
                g.DrawString("已设置提醒", FontCommon.CaptionTitleFont, BrushCommon.LabelBrush3, strRect);
                Rectangle rect3 = new Rectangle(
                    rect.X + 6,
                    rect.Top + 76,
                    600,
                    160);
                // The table area is 600x160, starting at rect.Top+76.
                priceReachWarnTable.Draw(g, rect3);
            }
        }
    }

    /// <summary>
    /// Pairs an alert id with the radio drawn in its status cell, so BindPriceReachWarnTable and
    /// the custom cell drawing can find the radio by id.
    /// </summary>
    public class PriceWarnDrwRadio 
    {
        public int id { get; set; }
        public DrwRadio drwRadio { get; set; }
    }
}
