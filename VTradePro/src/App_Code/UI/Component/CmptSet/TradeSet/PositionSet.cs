/*
 * Edits the list of preset position percentages kept in TradeDataSetCache. A text box takes the
 * number, the 添加 button checks it and appends it, and clicking a row's second column removes that
 * row. Every change rebinds the table to the same list, saves it through SaveStockTradeSet and
 * raises OnCmptSetEvent with null. Init builds the text box, button and table inside one try, so a
 * failure can leave later parts null; AddControls creates the missing button or table, and Draw
 * skips null parts.
 */
using GALMEZA.Service.ClientModel;
using GALMEZA.Service.VTrade;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component.CmptSet.TradeSet
{
	/// <summary>
	/// 交易页面左下角交易设置模块
	/// </summary>
	internal class PositionSet : GALMEZA.UI.Core.AModule, IDisposable
	{
		private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

		private VTradePro.Global.TradeDataSetCache tradeDataSetCache = VTradePro.Global.TradeDataSetCache.Instance;

		private bool HadInjectEventToControl;

		/// <summary>
		/// 股票交易设置列表
		/// </summary>
		private GALMEZA.UI.Core.Controls.DrwTable<StockTradePositonRation> tbStockTradeSet;
		private GALMEZA.UI.Core.Controls.DrwButton addBtn;
		private GALMEZA.UI.Core.Controls.DefTextBox txtStockPositionRation;

		/// <summary>
		/// 从外部设置传入的窗体
		/// </summary>
		private FrmCommon.FrmSetting frm;

		public PositionSet(FrmCommon.FrmSetting frm) : base(frm)
		{
			tradeDataSetCache = VTradePro.Global.TradeDataSetCache.Instance;

			this.frm = frm;

			Init();
		}

		private void Init()
		{
			try
			{
				InitTxt();
				InitAddBtn();
				InitTbTradePositionRation();
			}
			catch (Exception ex)
			{
				GALMEZA.Common.Logs.Logger.Singleton.Error("初始化异常:" + string.Format("{0}", ex));
			}
		}

		private void InitAddBtn()
		{
			addBtn = new GALMEZA.UI.Core.Controls.DrwButton(Control)
			{
				Text = "添加"
			};
			addBtn.Click += AddBtn_Click;

		}

		private void InitTxt()
		{
			// Unlike the drawn button and table, the text box is a real child control: it joins
			// Control's Controls, and Draw hands it its rectangle on each paint.
			txtStockPositionRation = new GALMEZA.UI.Core.Controls.DefTextBox();

			txtStockPositionRation.TextAlign = HorizontalAlignment.Center;
			txtStockPositionRation.Font = FontCommon.DefTextBoxFont;
			txtStockPositionRation.Visible = true;
			txtStockPositionRation.PaddingEx = new Padding(5, 4, 5, 1);
			txtStockPositionRation.BorderPositon = GALMEZA.UI.Core.Controls.DefTextBox.BorderPos.All;
			txtStockPositionRation.BackColor = ColorCommon.CrPanelBack;
			txtStockPositionRation.Width = 40;
			txtStockPositionRation.KeyPress += txtStockPositionRation_KeyPress;
			Control.Controls.Add(txtStockPositionRation);
		}

		private void txtStockPositionRation_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Printable keys that are not digits are rejected; control keys such as backspace pass
			// through.
			if ((!char.IsControl(e.KeyChar))
				&& (!char.IsDigit(e.KeyChar)))
			{
				e.Handled = true;
			}

			// The Handled flag set above stays set, so this block only adds rejections. Text that
			// does not parse as an int adds no rejection here.
			int currentValue;
			if ((!char.IsControl(e.KeyChar))
				&& !string.IsNullOrEmpty(txtStockPositionRation.Text.Trim())
				&& (txtStockPositionRation.SelectionLength == 0)
				&& int.TryParse(txtStockPositionRation.Text.Trim(), out currentValue)
				&& currentValue >= 10)
			{

				// Once the box holds 10 or more with nothing selected, only '0' may be typed, so
				// 10 can become 100 but 10 followed by 5 is refused. The caret position is not
				// considered, and AddBtn_Click still rejects anything above 100.
				var key = e.KeyChar.ToString();
				if (!key.Equals("0"))
				{
					e.Handled = true;
				}
			}
		}

		private void txtStockPositionRation_TextChanged(object sender, EventArgs e)
		{
		}

		private string errorStr = "";

		private void AddBtn_Click(object sender, EventArgs e)
		{
			try
			{
				// Blank input returns without a message. Text that is not a number makes
				// double.Parse throw; the catch logs it and leaves errorStr as it was.
				if (string.IsNullOrEmpty(txtStockPositionRation.Text.Trim()))
				{
					return;
				}
				GALMEZA.Service.ClientModel.StockTradePositonRation tradePositonRation = new GALMEZA.Service.ClientModel.StockTradePositonRation();
				// operate is the text shown in the 操作 column, the cell
				// tbStockTradeSet_CellMouseClick treats as delete.
				tradePositonRation.operate = "删除";

				double positionRation = double.Parse(txtStockPositionRation.Text.Trim());
				tradePositonRation.positionRation = positionRation;
				tradePositonRation.positionRationDesc = $"{positionRation}%";

				// 最多只能添加4条设置
				if (tradeDataSetCache.stockTradeSet.stockTradePositonRations.Count < 4)
				{
					// 判断重复
					if (tradeDataSetCache.stockTradeSet.stockTradePositonRations.Where(a => a.positionRation == positionRation)?.FirstOrDefault() != null)
					{
						// Checks run in order: the four-item limit, then duplicates, then over
						// 100, then zero or below. The first failure sets errorStr, which Draw
						// paints in red, and returns without saving. Example: with four rows,
						// entering 50 reports the limit even if 50 is already listed.
						errorStr = "已经添加仓位:" + tradePositonRation.positionRationDesc;
						Invalidate();
						return;
					}
					if (positionRation > 100)
					{
						errorStr = "仓位不能超过100%";
						Invalidate();
						return;
					}
					if (positionRation <= 0)
					{
						errorStr = "仓位必须大于0";
						Invalidate();
						return;
					}

					// Clearing errorStr here removes any earlier message on the next paint.
					errorStr = "";
					tradeDataSetCache.stockTradeSet.stockTradePositonRations.Add(tradePositonRation);
					tbStockTradeSet.DataSource = tradeDataSetCache.stockTradeSet.stockTradePositonRations;

					tradeDataSetCache.SaveStockTradeSet();
					tbStockTradeSet.Invalidate();

					GALMEZA.Common.AppEvent.OnCmptSetEvent(null);
				}
				else
				{
					errorStr = "最多只能添加4个仓位选项";
					Invalidate();
				}
			}
			catch (Exception ex)
			{
				GALMEZA.Common.Logs.Logger.Singleton.Error("添加仓位设置异常:" + string.Format("{0}", ex));

			}

		}

		/// <summary>
		/// 交易设置列表
		/// </summary>
		private void InitTbTradePositionRation()
		{
			tbStockTradeSet = new GALMEZA.UI.Core.Controls.DrwTable<StockTradePositonRation>(Control);
			tbStockTradeSet.RowHeight = 28;
			tbStockTradeSet.SetScrollBar(true);
			tbStockTradeSet.NeedScrollBar = true;
			tbStockTradeSet.Columns.Add(
				new GALMEZA.UI.Core.Controls.DrwTable<StockTradePositonRation>.ColumnHeader(
					"positionRationDesc"
					, "仓位"
					, 100
				)
				{
					StringFormat = StringFormats.MiddleCenter,
					IsDrawCustom = true
				}
			);
			tbStockTradeSet.Columns.Add(
				new GALMEZA.UI.Core.Controls.DrwTable<StockTradePositonRation>.ColumnHeader(
					"operate"
					, "操作"
					, 100
				)
				{
					StringFormat = StringFormats.MiddleCenter,
					IsDrawCustom = true
				}
			);

			tbStockTradeSet.IsDrawHGrid = true;
			tbStockTradeSet.IsDrawVGrid = true;
			tbStockTradeSet.ShowScrollBar = true;
			tbStockTradeSet.ForeColor = Color.White;
			tbStockTradeSet.CellMouseClick += tbStockTradeSet_CellMouseClick;
			tbStockTradeSet.DataSource = tradeDataSetCache.stockTradeSet.stockTradePositonRations;
		}
		private void tbStockTradeSet_CellMouseClick(object sender, GALMEZA.UI.Core.ExtendEventArgs.TableCellMouseClickEventArgs<StockTradePositonRation> e)
		{
			// Column 1 is the 操作 column. RowIndex indexes straight into the cached list, so the
			// table must stay bound to that list in the same order.
			if (e.ColumnIndex == 1)
			{
				errorStr = "";
				tradeDataSetCache.stockTradeSet.stockTradePositonRations.RemoveAt(e.RowIndex);
				tbStockTradeSet.DataSource = tradeDataSetCache.stockTradeSet.stockTradePositonRations;
				tradeDataSetCache.SaveStockTradeSet();
				tbStockTradeSet.Invalidate();

				GALMEZA.Common.AppEvent.OnCmptSetEvent(null);
			}
		}

		/// <summary>
		/// Adds the text box to Control's controls again and creates the button or table if Init
		/// left either one null.
		/// </summary>
		public void AddControls()
		{
			Control.Controls.Add(txtStockPositionRation);

			if (addBtn == null)
			{
				InitAddBtn();
			}

			#region 交易设置表格
			if (tbStockTradeSet == null)
			{
				InitTbTradePositionRation();
			}
			#endregion
		}
		public override void Draw(Graphics g, Rectangle rect)
		{
			// The add button sits 370 pixels from the right edge and the error text 260 pixels
			// from it, both on the row at Y 34 with the labels and the text box.
			var btnrect = new Rectangle(rect.Right - 370, 34, 100, 26);
			if (addBtn != null)
			{
				addBtn.Draw(g, btnrect);
			}

			btnrect = new Rectangle(rect.Left + 10, 34, 100, 26);
			using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#9FA5BB")))
			{
				g.DrawString("常用平仓设置", new Font("微软雅黑", 14f, FontStyle.Regular, GraphicsUnit.Pixel), brush, btnrect, StringFormats.MiddleCenter);
				// The labels read 常用平仓设置, then 仓位, then the 40-pixel text box at left + 170, then
				// % at left + 210.
				btnrect = new Rectangle(rect.Left + 130, 34, 40, 26);
				g.DrawString("仓位", new Font("微软雅黑", 14f, FontStyle.Regular, GraphicsUnit.Pixel), brush, btnrect, StringFormats.MiddleCenter);
				btnrect = new Rectangle(rect.Left + 130 + 80, 34, 20, 26);
				g.DrawString("%", new Font("微软雅黑", 14f, FontStyle.Regular, GraphicsUnit.Pixel), brush, btnrect, StringFormats.MiddleCenter);
			}
			using (SolidBrush brush = new SolidBrush(Color.Red))
			{
				var font = new Font("微软雅黑", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
				// The error text is measured on every paint, plus one pixel, so its rectangle fits
				// the message; an empty errorStr draws nothing visible.
				var size = g.MeasureString(errorStr, font);
				var w = size.Width + 1;
				btnrect = new Rectangle(rect.Right - 260, 34, (int)w, 26);
				g.DrawString($"{errorStr}", font, brush, btnrect, StringFormats.MiddleCenter);
			}
			btnrect = new Rectangle(rect.Left + 170, 35, 40, 28);
			if (txtStockPositionRation != null)
			{
				txtStockPositionRation.Draw(btnrect);
			}


			// The table starts at Y 74 with a fixed width of 624 pixels, and its height shrinks
			// with the module's height.
			btnrect = new Rectangle(rect.Left + 16, 74, 624, rect.Height - 123);
			if (tbStockTradeSet != null)
			{
				tbStockTradeSet.Draw(g, btnrect);
			}
		}
		private void Control_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void Control_KeyDown(object sender, KeyEventArgs e)
		{
		}

		public void Dispose()
		{
		}
	}
}
