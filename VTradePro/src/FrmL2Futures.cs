/*
 * Shows a level-2 futures view for one symbol, with a search bar, a style-picker dropdown, the
 * futures component and a footer, all painted in AddBackground. A search checks the symbol against
 * symbolDataService. Symbols whose type code is below 11000 are handed to a stock form through
 * SwitchAsync and this form closes; any other symbol goes to CmptFuturesMain and is broadcast to
 * forms in the same group. Group-change events from other forms run SearchAsync without
 * broadcasting again. Both the dropdown and the global CfgWholeSet.L2FrmStyleChanged event change
 * the display mode through UpdateShowCmptL2v2.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Control.Bar;
using GALMEZA.Service.Market;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using UI.Style.Common;
using VTradePro.App_Code;
using VTradePro.App_Code.UI.Component.CmptL2.CmptFutures;
using VTradePro.FrmAbstract;
using VTradePro.Global;
using VTradePro.UI.Component;

namespace VTradePro
{
	public class FrmL2Futures : SwitchableFrom, ISearchableFrom
	{
		public override SwitchableFrom.FormSpecies Species
		{
			get
			{
				return SwitchableFrom.FormSpecies.Futures;
			}
		}

		public override SwitchableFrom.FormDomain Domain
		{
			get
			{
				return SwitchableFrom.FormDomain.Level2;
			}
		}

		public override bool CanGroup
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Holds the upper-cased form of the last accepted symbol, and incoming group symbols are
		/// compared against it with case-sensitive Equals.
		/// </summary>
		private string currentSymbol { get; set; }

		/// <summary>
		/// Both sizes are captured in the constructor before ClientSize is set to 264x416, so they
		/// hold the size left by InitializeComponent.
		/// </summary>
		private int initClientHeight;

		private int initClientWidth;

		private DrwListBox<Select> listBox;

		private Bitmap bmpSelectYes = new Bitmap(App_Code.Resources.ProRes.YesSelect);

		private Bitmap bmpSelectNo = new Bitmap(App_Code.Resources.ProRes.NoSelect);

		/// <summary>
		/// Row whose check image is drawn: 0 when the CmptL2v2 view is shown, 1 when it is not;
		/// UpdateShowCmptL2v2 keeps it in step.
		/// </summary>
		private int ShowSelectRow;

		/// <summary>
		/// Arms the dropdown: the list's CellMouseClick applies a row only while this is true, and
		/// clears it after every click.
		/// </summary>
		private bool isCanSelectCts = false;

        /// <summary>
        /// Recomputed on every AddBackground, so mouse hit-tests use the position from the last
        /// paint.
        /// </summary>
        private Rectangle RctClothes;

        private Bitmap bmpSelect;

		private Bitmap BmpClothes { get; set; }

		private CmptSearchBar cmptSearch;

		private CmptFuturesMain cmptFuturesMain;

		private CmptFooter cmptFooter;

		private Rectangle RctListBox;

		public BarFactory.BarType BarType { get; set; }

		private readonly ISymbolDataService symbolDataService;

		private bool isShowL2v2;

		/// <summary>
		/// Last hover state, so MouseMove repaints the icon only when the pointer crosses its edge.
		/// </summary>
		private bool isEnterRctClothes;

		private IContainer components;

		/// <summary>
		/// Init must run after cmptFuturesMain is created, because Init calls UpdateShowCmptL2v2,
		/// which writes to that component.
		/// </summary>
		public FrmL2Futures(IFuturesMarketService FuturesMarketService, ISymbolDataService symbolDataService, IServiceProvider serviceProvider, Func<string, IConditionService> funcFactory, IClock clock) :
            base(serviceProvider)
		{
			this.symbolDataService = symbolDataService;
			this.InitializeComponent();
			this.MinimumSize = new Size(100, 100);
			base.Model.Type = ModelEnum.FormType.L2FutureForm;
			this.cmptSearch = new CmptSearchBar(this);
			this.cmptSearch.DataSource = symbolDataService.SymbolInfos;
			this.cmptSearch.MarginR = 35;
			this.cmptSearch.Search += new EventHandler<StringEventArgs>(this.CmptSearch_SearchAsync);
			// ORs WS_POPUP into the existing window style, keeping the other style bits.
			Win32.SetWindowLong(base.Handle, Win32.GWL_STYLE, Win32.GetWindowLong(base.Handle, Win32.GWL_STYLE) | Win32.WS_POPUP);
			this.initClientHeight = base.ClientSize.Height;
			this.initClientWidth = base.ClientSize.Width;
			base.BackColor = ColorCommon.CrFormBack;
			base.Icon = Icon.FromHandle(App_Code.Resources.ProRes.icon_from_L2.GetHicon());
			base.MaximizeBox = false;
			base.Text = "L2";
			this.FormName = "L2";
			this.MouseClick += this.FrmL2v2_MouseClick;
			// The condition service comes from the factory under the key "Futures".
			this.cmptFuturesMain = new CmptFuturesMain(this, clock, funcFactory("Futures"), serviceProvider);
            this.cmptFuturesMain.futuresMarketService = FuturesMarketService;

            base.FormClosed += this.FrmL2v2_FormClosedAsync;
			base.FormClosing += this.FrmL2Futures_FormClosing;
			AppEvent.GroupStockChange += this.AppEvent_GroupStockChangeAsync;
			this.Init();
			TitleSymbolIcon();
            base.StateSaving += FrmL2Futures_StateSaving;
            base.StateLoaded += FrmL2Futures_StateLoaded;
            MouseLeave += FrmL2Futures_MouseLeave;
            ClientSize = new Size( 264,416);
            MouseMove += FrmL2Futures_MouseMove;
        }

        private void FrmL2Futures_MouseMove(object sender, MouseEventArgs e)
        {
            // Example: moving from outside the icon to inside flips isEnterRctClothes to true and
            // repaints once; further moves inside return early.
            var isCover = RctClothes.Contains(e.Location);
            if (isEnterRctClothes == isCover)
            {
                return;
            }

            isEnterRctClothes = isCover;
            Invalidate(RctClothes);
        }

        private void FrmL2Futures_MouseLeave(object sender, System.EventArgs e)
        {
            // Uses the form's Location with the client size to build a rectangle and tests the
            // screen mouse position against it; focus is dropped only when the pointer is outside.
            Rectangle rct = new Rectangle(this.Location.X, this.Location.Y, ClientRectangle.Width, ClientRectangle.Height);
            if (!rct.Contains(Control.MousePosition))
            {
                this.ActiveControl = null;
            }
        }

        private void FrmL2Futures_StateSaving(object sender, SatateSaveEventsArgs e)
        {
            // Stores the visible column indices under "col_hsv2_buy", the same key
            // FrmL2Futures_StateLoaded reads back.
            base.State["col_hsv2_buy"] = cmptFuturesMain.cmptL2v2Hs.TableL2.Columns.GetVisibleColIdx(false);
        }

        private void FrmL2Futures_StateLoaded(object sender, System.EventArgs e)
        {
            cmptFuturesMain.cmptL2v2Hs.TableL2.Columns.SetVisibleColIdx(State.GetValue<IEnumerable<int>>("col_hsv2_buy"), false);
        }

        private async void AppEvent_GroupStockChangeAsync(object sender, GroupStockChangeEventArgs e)
		{
			// Acts only on an event from another form in the same group, with a non-empty symbol
			// that differs from the current one, which stops a form reacting to its own broadcast.
			if (base.GroupId.Equals(e.GroupId) && !string.IsNullOrEmpty(e.Symbol) && !e.Symbol.Equals(this.currentSymbol) && sender != this)
			{
				// Marshals onto the UI thread, and passes false so the received symbol is not
				// broadcast again.
				if (base.InvokeRequired)
				{
					this.Invoke(new Action(async () =>
					{
						await this.SearchAsync(e.Symbol, false);
					}));
					return;
				}
				else
				{
					await this.SearchAsync(e.Symbol, false);
				}
			}
		}

		private void FrmL2Futures_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Detaches from the static events so the closed form is no longer called by them.
			AppEvent.GroupStockChange -= this.AppEvent_GroupStockChangeAsync;
			CfgWholeSet.L2FrmStyleChanged -= this.L2FrmStyle_Changed;
		}

		private void FrmL2v2_FormClosedAsync(object sender, FormClosedEventArgs e)
		{
			this.cmptFuturesMain.Unsubscribe();
        }
		private void Init()
		{
			base.Model.Type = ModelEnum.FormType.L2FutureForm;
			this.listBox = new DrwListBox<Select>(this);
			this.listBox.Visible = false;
			// Item ids 0 and 1 line up with the row indices the click handler turns into the
			// display mode.
			this.listBox.ListSelect = new List<Select>
			{
				new Select(0, "现代模式"),
				new Select(1, "经典模式")
			};
			this.listBox.StringLeft = 32;
			this.listBox.StringTop = 5;
			this.listBox.RowHeight = 26;
			this.listBox.BackColor = ColorCommon.CrComboBack;
			this.listBox.CellNormalBColor = ColorCommon.CrComboBack;
			this.listBox.CellBorderColor = ColorCommon.CrComboBorder1;
			this.listBox.Font = FontCommon.TextFont;
			this.listBox.ForeColor = FontColorCommon.CrCombox;
			this.listBox.ModalRectangle = new Rectangle(100, 100, 0, 0);
			this.listBox.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
            // For IMAGE cells, draws a 16x16 checked or unchecked image 8px right and 5px down
            // from the cell; no text is returned.
            listBox.CustomDrawCell = (row, col, rctDrw, isSelected, g, CellType) => {
                if (CellType == "IMAGE")
                {
                    if (row == ShowSelectRow)
                    {
                        bmpSelect = bmpSelectYes;
                    }
                    else
                    {
                        bmpSelect = bmpSelectNo;
                    }
                    Rectangle rct = new Rectangle((int)(rctDrw.Left + 8), (int)rctDrw.Top + 5, 16, 16);
                    // The source rectangle uses rct.Height (16) for both sides, so the top-left
                    // 16x16 of the bitmap is drawn.
                    g.DrawImage(bmpSelect, rct, new Rectangle(0, 0, rct.Height, rct.Height), GraphicsUnit.Pixel);
                }
                return string.Empty;
            };
            this.listBox.CellMouseClick += delegate (object s, GALMEZA.UI.Core.ExtendEventArgs.TableCellMouseClickEventArgs<Select> e)
			{
				if (this.isCanSelectCts)
				{
					ShowSelectRow = e.RowIndex;
                    if(ShowSelectRow == 0)
                    {
                        UpdateShowCmptL2v2(true);
                    }
                    else
                    {
                        UpdateShowCmptL2v2(false);
                    }
                }
				this.listBox.Invalidate();
				this.isCanSelectCts = false;
			};
            BmpClothes = App_Code.Resources.ProRes.icon_clothes_white;
			this.cmptFooter = new CmptFooter(this);

			// Mode 0 means show the CmptL2v2 view, the same mapping L2FrmStyle_Changed uses.
			this.isShowL2v2 = CfgWholeSet.Current.L2StyleMode == 0;

            UpdateShowCmptL2v2(isShowL2v2);

			CfgWholeSet.L2FrmStyleChanged += this.L2FrmStyle_Changed;
		}

		private void L2FrmStyle_Changed(int obj)
		{
			this.isShowL2v2 = obj == 0;
			UpdateShowCmptL2v2(isShowL2v2);
		}

        private void FrmTos_FormClosed(object sender, FormClosedEventArgs e)
        {
            cmptFuturesMain.Close();
        }

        /// <summary>
        /// A click on the icon opens the list, arms selection and turns the icon blue. Any other
        /// click hides the list and arms selection only if it lands inside the list rectangle while
        /// the list is visible.
        /// </summary>
        private void FrmL2v2_MouseClick(object sender, MouseEventArgs e)
		{
			if (this.RctClothes.Contains(e.Location))
			{
				this.listBox.Visible = (this.isCanSelectCts = true);
                this.BmpClothes = App_Code.Resources.ProRes.icon_clothes_blue;
			}
			else
			{
				if (this.RctListBox.Contains(e.Location) && this.listBox.Visible)
				{
					this.isCanSelectCts = true;
				}
				else
				{
					this.isCanSelectCts = false;
				}
				this.listBox.Visible = false;
				this.BmpClothes = App_Code.Resources.ProRes.icon_clothes_white;
			}
			Invalidate();
		}

		private void UpdateShowCmptL2v2(bool isShowCmptL2v2Hs)
		{
			this.cmptFuturesMain.IsShowCmptL2v2 = isShowCmptL2v2Hs;
            // Example: true gives row 0 and false gives row 1, so the checkmark follows the mode
            // even when a config event sets it.
            ShowSelectRow = isShowCmptL2v2Hs? 0 : 1;
        }

		/// <summary>
		/// Searches from the bar broadcast to the group (true), then the title icon is refreshed.
		/// </summary>
		private async void CmptSearch_SearchAsync(object sender, StringEventArgs e)
		{
			await this.SearchAsync(e.String, true);
			base.TitleSymbolIcon();
		}

		/// <summary>
		/// Returns true for a null or empty symbol, which changes nothing, and for a completed
		/// search. Returns false for an unknown symbol, a lookup error, a hand-off to a stock form,
		/// or a caught exception.
		/// </summary>
		public async Task<bool> SearchAsync(string symbol, bool groupChange = true)
		{
			bool bRet = false;
			try
			{
				if (!string.IsNullOrEmpty(symbol))
				{
					try
					{

                        // The exact, case-sensitive match rejects unknown symbols before any state
                        // changes.
                        if (symbolDataService.SymbolInfos.FirstOrDefault(x => x.Symbol == symbol) == null)
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Error("搜索合约：" + symbol + "错误.", ex);
                        return false;
                    }
                    // Stored upper-cased, while the search box below shows the raw input.
                    currentSymbol = (Desc = symbol.ToUpper());
					base.Model.Code = currentSymbol;
					base.InvokeControlValue(delegate
					{
						cmptSearch.TextSearch.Text = symbol;
					});
					// The type is taken from the symbol that exactly matches the raw input, as
					// checked above.
					List<SymbolInfo> list = (from s in cmptSearch.DataSource
														 where s.Symbol == symbol
														 select s).ToList();
					if (list != null && list.Count > 0)
					{
						base.SymbolTypeCode = list[0].SymbolType.Code;
						// Example: type code 10500 switches to a stock form, broadcasts when
						// groupChange is set, and closes this form; a code of 11000 stays here.
						if (base.SymbolTypeCode < 11000)
						{
							await SwitchAsync(SwitchableFrom.FormSpecies.Sotck, currentSymbol, false);
							if (groupChange)
							{
								AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(base.GroupId, currentSymbol));
							}
							Close();
							return false;
						}
                    }
					// The symbol must be set before Search is called on the component.
					cmptFuturesMain.currentSymbol = currentSymbol;
					cmptFuturesMain.Search();
					if (groupChange)
					{
						AppEvent.OnGroupStockChange(this, new GroupStockChangeEventArgs(base.GroupId, currentSymbol));
					}
					Invalidate(TitleRect);
					Invalidate();
                }
				bRet = true;
			}
			catch (Exception ex2)
			{
				// Logged at Info; bRet stays false.
				Logger.Singleton.Info("L2搜索异常" + ex2);
			}
			return bRet;
		}

		protected override void AddBackground(Graphics g)
		{
			int num = 4;
			// Example with width 264: the search strip starts at x=4 and is 256 wide with Right at
			// 260, so RctClothes starts at x=232.
			Rectangle rctSearch = new Rectangle(num, RectCommon.ContentY, base.ClientRectangle.Width - 2 * num, 34);
			cmptSearch.Draw(g, new Rectangle(rctSearch.X + 6, rctSearch.Top + 4, ClientRectangle.Right - 17, 18));
            RctClothes = new Rectangle(rctSearch.Right - 28, rctSearch.Top + 9, 16, 16);
			// Shows the hover image only when the list is not armed and the pointer is over the
			// icon.
			Bitmap bitmap = (!isCanSelectCts && RctClothes.Contains(base.PointToClient(Control.MousePosition))) ? App_Code.Resources.ProRes.icon_clothes_mov : BmpClothes;
			g.DrawImage(bitmap, this.RctClothes);
			cmptFuturesMain.Draw(g, base.ClientRectangle);
            // Height 52 fits two 26px rows. With width 264 the list spans x 153 to 249, starting
            // 58px below the top.
            RctListBox = new Rectangle(ClientRectangle.Right - 91 - 20, ClientRectangle.Top + 48 + 10, 96, 52);
            listBox.Draw(g, RctListBox);

            using (SolidBrush sb = new SolidBrush(this.BackColor))
            {
                // Clears the bottom 26px strip before the footer draws, covering whatever the
                // futures component painted there; with height 416 the strip starts at y=389.
                g.FillRectangle(sb, new Rectangle(0, ClientRectangle.Bottom - 27, ClientRectangle.Width, 26));
            }
			cmptFooter.Draw(g, new Rectangle(0, ClientRectangle.Bottom - 27, base.ClientRectangle.Width, 26));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets the form font and a 205x140 minimum size, which the constructor later replaces with
		/// 100x100.
		/// </summary>
		private void InitializeComponent()
		{
			base.SuspendLayout();
			base.AutoScaleDimensions = new SizeF(8f, 19f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.Font = new Font("微软雅黑", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
			base.Margin = new Padding(4, 5, 4, 5);
			this.MinimumSize = new Size(205, 140);
			base.Name = "FrmL2v2";
			this.Text = "L2";
			base.ResumeLayout(false);
		}
	}
}
