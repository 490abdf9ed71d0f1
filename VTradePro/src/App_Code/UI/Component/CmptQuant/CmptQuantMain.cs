/*
 * Shows the results in proOmsMiddleDataCacheServer's quant strategy cache as a paged table under a
 * single tab. Clicking one of a row's last three cells opens FrmL2, FrmTos or FrmChart for that
 * row's stock code. The cached list is cut into pages of fourteen rows: updateLastPage works out
 * the page count, and SearchTradeMsg binds one page's slice. Both the Pagination control and
 * HandleQuantStrategy drive these two methods. Draw draws the table only while its tab is focused
 * and stores that table's vertical scroll helper in funScrollY, which the mouse down, move and
 * wheel handlers then act on.
 */
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.MidelModel.MonitSon;
using GALMEZA.Service.ProOmsMiddle.Model.Strategy;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using GALMEZA.UI.Core.Forms;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Control.Mask;
using GALMEZA.Control.Pagination;

namespace VTradePro.App_Code.UI.Component.CmptQuant
{
	public class CmptQuantMain : AModule, IDisposable
	{
		private readonly Control control;
		private readonly IServiceProvider service;

		private DrwTabControl drwTbCtrl;

		public DrwButton btnTabStrategy;

		public DrwTable<StrategyResoult> tbStrategyResoult;

		public DrwButton FocuesdDrawButton;

		/// <summary>
		/// Scroll helper of the table drawn last; it stays null until a Draw reaches TableDraw, so
		/// the mouse handlers test it before use.
		/// </summary>
		FunScrollY funScrollY;

		private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;

		PGMask cmptMask;

		/// <summary>
		/// Distance from the top of the scroll thumb to the point where it was grabbed; zero means
		/// no thumb drag is in progress.
		/// </summary>
		float cyScrollDrag = 0;

		/// <summary>
		/// The page slice currently bound to the table; null until SearchTradeMsg reads a non-empty
		/// cache.
		/// </summary>
		List<StrategyResoult> strategyResoultSource;

		private MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;

		#region 策略列表分页

		/// <summary>
		/// 分页控件
		/// </summary>
		private Pagination _pagination;

		/// <summary>
		/// 每页多少条数据
		/// </summary>
		private int pagSize;

		/// <summary>
		/// 最后一页
		/// </summary>
		private int LastPage;

		/// <summary>
		/// 当前页
		/// </summary>
		private int pagPage;

		#endregion
		public DrwListBox<GALMEZA.UI.Core.Select> listBoxSet;

		public CmptQuantMain(Control control, IServiceProvider service, IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer) : base(control)
		{
			this.control = control;
			this.service = service;
			this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;

			control.MouseLeave += Control_MouseLeave;
			control.MouseEnter += Control_MouseEnter;

			control.MouseClick += Control_MouseClick;
			// FindForm's result is used unchecked, so the control must already sit on a form when
			// this module is built.
			control.FindForm().KeyDown += Control_KeyDown;

			#region 添加tabMonitor
			drwTbCtrl = new DrwTabControl(Control)
			{
				TabHeigth = 28,
			};
			btnTabStrategy = new DrwButton(Control)
			{
				Text = "策略列表",
				Focused = true,
			};
			GALMEZA.UI.Core.Style.SetStyleToButtonTabItemCommon(btnTabStrategy);

			drwTbCtrl.AddTab(btnTabStrategy);
			#endregion

			btnTabStrategy.Click += (s, e) =>//切换tab页为策略页
			{
				TabPositon();
			};
			tbStrategyResoult = new DrwTable<StrategyResoult>(Control);
			InitTable(tbStrategyResoult);
			// Column order fixes indices 4, 5 and 6 for the three open cells, which
			// CustomCellColor and TbStrategyResoult_CellMouseClick both rely on.
			AddPositionCol(tbStrategyResoult);
			tbStrategyResoult.AllowUserToSelctedRows = true;
			// Only columns 4 to 6, the open cells, are tinted; every other column returns
			// Color.Empty.
			tbStrategyResoult.CustomCellColor = (row, col, stock) =>
			{
				Color color = Color.Empty;
				switch (col)
				{
					case 4:
						color = ColorCommon.CrTableSelected;
						break;
					case 5:
						color = ColorCommon.CrTableSelected;
						break;
					case 6:
						color = ColorCommon.CrTableSelected;
						break;
				}
				return color;
			};
			tbStrategyResoult.CellMouseClick += TbStrategyResoult_CellMouseClick;
			tbStrategyResoult.SetScrollBar(true);
			// strategyResoultSource is still null here; rows are bound only when SearchTradeMsg
			// reads a page.
			tbStrategyResoult.DataSource = strategyResoultSource;

			cmptMask = new PGMask();
			Control.FindForm().Controls.Add(cmptMask);

			Control.MouseDown += Control_MouseDown;
			Control.MouseMove += Control_MouseMove;
			Control.MouseWheel += Control_MouseWheel;

			// SearchTradeMsg and updateLastPage both derive offsets and the page count from this
			// size.
			pagSize = 14;
			pagPage = 1;
			_pagination = new Pagination();
			_pagination.Parent = control;
			_pagination.PageChanged += new Pagination.OnPageChanged(_pagination_PageChanged);
			QuantOpenMonit quantOpenMonit = new QuantOpenMonit()
			{
				stockCode = "",
				openTime = DateTime.Now
			};
			// Raises the client-monitoring event for opening this view, with an empty stock code
			// because no row is involved.
			GALMEZA.Common.AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.quantOpen, (int)QuantOpenType.openFrmQuantAh, quantOpenMonit));
			// Only the page count is set here; no page is read, so the table stays empty until a
			// page change or HandleQuantStrategy.
			updateLastPage();
			// Centres the pager horizontally, 35 pixels above the bottom, using the control size
			// at construction time; Draw keeps the bottom 62 pixels clear for it.
			_pagination.Location = new Point(control.ClientRectangle.Width / 2 - _pagination.Width / 2, control.ClientRectangle.Height - 35);

			InitListBoxSet();
		}
		private void InitListBoxSet()
		{
			listBoxSet = new DrwListBox<GALMEZA.UI.Core.Select>(control);
			List<GALMEZA.UI.Core.Select> select = new List<GALMEZA.UI.Core.Select>
			{
				new GALMEZA.UI.Core.Select(0, "编辑设置")
			};
			listBoxSet.ListSelect = select;
			listBoxSet.Visible = false;
			listBoxSet.StringLeft = 6;
			listBoxSet.StringTop = 4;
			listBoxSet.RowHeight = 26;
			listBoxSet.BackColor = listBoxSet.CellNormalBColor = ColorCommon.CrComboBack;
			listBoxSet.CellBorderColor = ColorCommon.CrComboBorder1;
			listBoxSet.Font = FontCommon.TextFont;
			listBoxSet.ForeColor = FontColorCommon.CrCombox;
			listBoxSet.ModalRectangle = new Rectangle(100, 100, 0, 0);
			listBoxSet.MouseEnteredBgColor = ColorCommon.CrComboSelectedBack;
		}

		/// <summary>
		/// For each of the three open columns, this raises a monitoring event with the row's stock
		/// code, shows the form resolved from the service provider and has that form search the
		/// code. Clicks on other columns, or while the strategy tab is unfocused, do nothing.
		/// </summary>
		private async void TbStrategyResoult_CellMouseClick(object sender, TableCellMouseClickEventArgs<StrategyResoult> e)
		{
			QuantOpenMonit quantOpenMonit = new QuantOpenMonit()
			{
				stockCode = e.Element.stockCode,
				openTime = DateTime.Now
			};
			if (btnTabStrategy.Focused && e.ColumnIndex == 4)
			{
				GALMEZA.Common.AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.quantOpen, (int)QuantOpenType.openL2tAh, quantOpenMonit));
				var frm = service.GetService<FrmStock.FrmL2>();
				frm.Show();
				await frm.SearchAsync(e.Element.stockCode, false);
			}
			if (btnTabStrategy.Focused && e.ColumnIndex == 5)
			{
				GALMEZA.Common.AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.quantOpen, (int)QuantOpenType.openTosAh, quantOpenMonit));
				var frm = service.GetService<FrmTos>();
				frm.Show();
				await frm.SearchAsync(e.Element.stockCode, false);
			}
			if (btnTabStrategy.Focused && e.ColumnIndex == 6)
			{
				GALMEZA.Common.AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.quantOpen, (int)QuantOpenType.openKlineAh, quantOpenMonit));
				var frm = service.GetService<FrmCommon.FrmChart>();
				frm.Show();
				await frm.SearchAsync(e.Element.stockCode, false);
			}
		}

		/// <summary>
		/// A press on the thumb records the grab offset for Control_MouseMove. A press elsewhere in
		/// the scroll bar column scrolls one step, upward when it lands above the thumb. Example:
		/// thumb top 100 and a press at Y 130 give cyScrollDrag 30.
		/// </summary>
		private void Control_MouseDown(object sender, MouseEventArgs e)
		{
			if (funScrollY != null)
			{
				cyScrollDrag = 0;
				if (funScrollY.ScrollRect.Contains(e.Location))
				{
					cyScrollDrag = e.Y - funScrollY.ScrollRect.Top;
				}
				else if (funScrollY.ClientRectangle.Contains(e.Location))
				{
					if (e.X >= funScrollY.ClientRectangle.Width - funScrollY.ScrollWidth)
					{
						funScrollY.Scroll(e.Y < funScrollY.ScrollRect.Top);
					}
				}
			}
		}

		private void Control_MouseMove(object sender, MouseEventArgs e)
		{
			if (Control.Capture)
			{
				// funScrollY needs no null check here, because cyScrollDrag only turns positive in
				// Control_MouseDown after funScrollY was tested.
				if (cyScrollDrag > 0)
				{
					if (e.Y > funScrollY.ClientRectangle.Top)
					{
						if (e.Y < funScrollY.ClientRectangle.Bottom)
						{
							// The new thumb top is the pointer Y less the top padding and the grab
							// offset, clamped to 0 through Height minus thumb height. Example: Y
							// 200, padding 0, offset 30, Height 300 and thumb 60 give 170, inside
							// the 240 limit.
							var ny = Math.Min(Math.Max(0, e.Y - funScrollY.Padding.Top - cyScrollDrag), funScrollY.Height - funScrollY.ScrollRect.Height);
							funScrollY.Scroll(ny);
						}
					}
				}
			}
			else
			{
				// Releasing capture ends the drag, so later moves need a fresh press on the thumb.
				cyScrollDrag = 0;
			}
		}

		private void Control_MouseWheel(object sender, MouseEventArgs e)
		{
			if (funScrollY != null)
			{
				// Wheel scrolling applies only when the rows overflow the view and the pointer is
				// over the table; the sign of Delta picks the direction.
				if (funScrollY.TotalHeight > funScrollY.Height)
				{
					if (funScrollY.ClientRectangle.Contains(e.Location))
					{
						funScrollY.Scroll(e.Delta > 0);
					}
				}

				if (btnTabStrategy.Focused)
				{
					btnTabStrategy.Invalidate();
				}
			}
		}

		#region 策略列表分页

		/// <summary>
		/// 查询策略列表，分页
		/// </summary>
		private void SearchTradeMsg(int page)
		{
			// Zero-based offset of the page's first row. Example: 30 rows on page 3 give a start
			// of 28, and since that is the last page remainingNumber becomes 30 - 28 = 2.
			int startReading = pagSize * (page - 1);
			int remainingNumber = pagSize;
			if (page == LastPage)//最后一页未读取数量
			{
				remainingNumber = proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.Count - startReading;
			}

			// Keeps the slice length within the list size, because GetRange requires start plus
			// count to fit inside the list.
			if (remainingNumber > proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.Count) remainingNumber = proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.Count;
			// With an empty cache no slice is taken, and whatever slice was held before, or null,
			// is bound again.
			if (proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.Count > 0)
			{
				strategyResoultSource = proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.GetRange(startReading, remainingNumber).ToList();
			}
			tbStrategyResoult.DataSource = strategyResoultSource;
		}
		/// <summary>
		/// 获取最大页数
		/// </summary>
		private void updateLastPage()
		{
			List<StrategyResoult> strategyResoults = proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas;
			if (strategyResoults != null)
			{
				if (strategyResoults.Count > 0)
				{
					// Ceiling division: 30 rows at 14 per page give 30 / 14 = 2 plus one for the
					// remainder, so 3 pages, while 28 rows give exactly 2. An empty list leaves
					// LastPage and the pager unchanged.
					LastPage = strategyResoults.Count / pagSize;
					LastPage = (strategyResoults.Count) % pagSize == 0 ? LastPage : LastPage + 1;
					_pagination.LastPage = LastPage;
				}
				this.Invalidate();
			}
		}

		private void _pagination_PageChanged(int page)
		{
			pagPage = page;
			SearchTradeMsg(page);
		}

		/// <summary>
		/// Rebuilds the visible page from the current cache; the count shown in the tab title is
		/// updated separately by RefreshStrategy.
		/// </summary>
		public void HandleQuantStrategy()
		{
			// LastPage is recalculated for the new count first, and the current page is kept
			// within it before the page is read.
			updateLastPage();
			if (LastPage > 0 && pagPage > LastPage) pagPage = LastPage;
			SearchTradeMsg(pagPage);
			this.Invalidate();
		}
		#endregion
		private void InitTable<T>(DrwTable<T> table)
		{
			table.CustomScroll = ScrollBars.Vertical;
			table.RowHeight = 26;
			table.IsDrawHGrid = true;
			table.IsDrawVGrid = true;
			table.Columns.IsDragHeaderOrder = true;
			table.Columns.IsHeaderSelectCol = true;
			table.ForeColor = FontColorCommon.CrTableContent;
			table.CustomSelectedRowBg = GALMEZA.UI.Core.Style.TableCustomSelectedRowBgDrawRect;
			table.CustomMouseEnterRowBg = GALMEZA.UI.Core.Style.TableCustomMouseEnterRowBgDrawRect;
			table.SetScrollBar(true);
		}
		private void AddPositionCol<T>(DrwTable<T> table)
		{
			table.Columns.Add(new DrwTable<T>.ColumnHeader("aStockCode", "A股代码", 100f));
			table.Columns.Add(new DrwTable<T>.ColumnHeader("stockCode", "H股代码", 100f));
			table.Columns.Add(new DrwTable<T>.ColumnHeader("stockName", "名称", 100f));
			table.Columns.Add(new DrwTable<T>.ColumnHeader("dateTimeStr", "触发时间", 100f));
			table.Columns.Add(new DrwTable<T>.ColumnHeader("openL2Str", "", 50f) { IsDrawCustom = true }); ;
			table.Columns.Add(new DrwTable<T>.ColumnHeader("openTosStr", "", 50f) { IsDrawCustom = true }); ;
			table.Columns.Add(new DrwTable<T>.ColumnHeader("openKlineStr", "", 50f) { IsDrawCustom = true }); ;
		}
		private void SetTabTxt(int count, string titleText, DrwButton tabDrwButton)
		{
			// Example: 12 results give 策略列表(12), and zero gives the bare title.
			tabDrwButton.Text = count > 0 ? $"{titleText}({count})" : $"{titleText}";
			tabDrwButton.Invalidate();
		}

		private void Control_KeyDown(object sender, KeyEventArgs e)
		{
			// Shortcuts are looked up by this module and the exact key combination; a match runs
			// with this module as argument and the key is marked handled.
			if (ShortCuts.TryGetAction(this, e.KeyData, out Action<object> action))
			{
				action?.Invoke(this);
				e.Handled = true;
			}
		}
		private void Control_MouseClick(object sender, MouseEventArgs e)
		{
		}
		private void Control_MouseEnter(object sender, EventArgs e)
		{
			tbStrategyResoult.ShowScrollBar = true; //切换成选中状态
			tbStrategyResoult.showTableScrollBar();
		}
		private void Control_MouseLeave(object sender, EventArgs e)
		{
			tbStrategyResoult.ShowScrollBar = false;
			tbStrategyResoult.showTableScrollBar();
		}
		/// <summary>
		/// 切换页面
		/// </summary>
		public void TabPositon()
		{
			SetFocusedTable(btnTabStrategy, tbStrategyResoult);
			RefreshStrategy();
			drwTbCtrl.Invalidate();

		}
		private void RefreshStrategy()
		{
			int count = (proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas == null) ? 0 : proOmsMiddleDataCacheServer.quantStrategyDataCache.cacheDatas.Count;
			SetTabTxt(count, "策略列表", btnTabStrategy);
		}

		/// <summary>
		/// 设置表格可见性
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="whoFouced"></param>
		/// <param name="table"></param>
		public void SetFocusedTable<T>(DrwButton whoFouced, DrwTable<T> table)
		{

			tbStrategyResoult.Columns.HadShown = false;
			table.Columns.HadShown = true;

			btnTabStrategy.Focused = false;

			whoFouced.Focused = true;
			FocuesdDrawButton = whoFouced;

			DefForm form = Control as DefForm;
			if (form != null)
			{
				form.Desc = whoFouced.Text;
			}
		}
		public void Dispose()
		{
		}
		public override void Draw(Graphics g, Rectangle rect)
		{
			ClientRectangle = rect;

			// The tab strip starts 26 pixels down with 2-pixel side margins and leaves 62 pixels
			// at the bottom for the pager.
			rect = new Rectangle(2, 26, rect.Width - 4, rect.Height - 60 - 2);
			drwTbCtrl.Draw(g, rect);

			Rectangle rect1 = drwTbCtrl.PageArea;
			// The table is skipped while the page area is 10 pixels or less in either direction;
			// otherwise it is moved down 2 pixels and shortened by 10.
			if (rect1.Width > 10 && rect1.Height > 10)
			{
				rect1.Y += 2;
				rect1.Height -= 10;
				TableDraw(btnTabStrategy, tbStrategyResoult, g, rect1);

			}

			//下拉框区域
			if (listBoxSet.Visible)
			{
				// A 64 by 28 box whose left edge is 32 pixels right of the tab area's centre, 20
				// pixels below its top.
				Rectangle listboxRect = new System.Drawing.Rectangle(rect.X + rect.Width / 2 - 32 + 64, rect.Top + 20, 64, 28);
				listBoxSet.Draw(g, listboxRect);
			}
		}

		/// <summary>
		/// Only the focused tab's table is drawn, and its ScrollY becomes the funScrollY that the
		/// mouse handlers act on.
		/// </summary>
		private void TableDraw<T>(DrwButton btn, DrwTable<T> tab, Graphics g, Rectangle rect)
		{
			if (btn.Focused)
			{
				SetTabelVisiableFalse();
				tab.Columns.Visiable = true;
				tab.Draw(g, rect);
				funScrollY = tab.ScrollY;
			}
		}
		private void SetTabelVisiableFalse()
		{
			tbStrategyResoult.Columns.Visiable = false;
		}
	}
}
