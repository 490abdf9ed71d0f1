/*
 * Hosts a condition-order panel whose drawing, mouse presses, searches and stock events are all
 * handed to one CmptCondOrder. The constructor applies designer settings first and then runs Init.
 * Init creates that component and gives it a callback that switches this window to the futures
 * species for a symbol. Paint, mouse, search and event handlers all dereference the component, so
 * Init must run before any of them can fire.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Service.Storage;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using GALMEZA.UI.Core.Forms;
using VTradePro.FrmAbstract;
using VTradePro.Global;
using VTradePro.UI.Component;
using GALMEZA.Common;
using global::UI.Style.Common;
using System.Threading.Tasks;

namespace VTradePro
{
    /// <summary>
    /// 条件单
    /// </summary>
    public class FrmCondition : SwitchableFrom, ISearchableFrom
	{
		/// <summary>
		/// 条件单组件
		/// </summary>
		private CmptCondOrder cmptCondOrder;
		private ISymbolDataService _symbolDataService;
		private readonly IClock clock;
		private IServiceProvider serviceProvider;
		private System.ComponentModel.IContainer components;

		public override FormSpecies Species => FormSpecies.Sotck;

		public override FormDomain Domain => FormDomain.OrderPanle;

		#region Constructor
		public FrmCondition(ISymbolDataService symbolDataService, IClock clock, IServiceProvider serviceProvider) : base(serviceProvider)
		{
			_symbolDataService = symbolDataService;
			this.clock = clock;
			this.serviceProvider = serviceProvider;
			// Init runs after InitializeComponent so its 300 by 350 size and minimum replace the
			// designer's 152 by 202 client size and 150 by 200 minimum.
			InitializeComponent();
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.MaximizeBox = false;
			Init();
		}
		#endregion

		/// <summary>
		/// 初始化设置
		/// </summary>
		private void Init()
		{
			this.Desc = "股票下单板";
			this.BackColor = Color.FromArgb(31, 40, 56);

			this.Icon = Icon.FromHandle(ProRes.icon_bar_condition.GetHicon());
			// The callback returns the task from SwitchAsync, passing false as its third argument,
			// so the component can move a symbol to the futures window and await the switch.
			this.cmptCondOrder = new CmptCondOrder(this, serviceProvider, _symbolDataService, clock, (symbol) => { return this.SwitchAsync(FormSpecies.Futures, symbol, false); });

			this.MinimumSize = new Size(300, 350);
			this.Size = new Size(300, 350);
			this.GroupId = '*';
			this.Model.Type = GALMEZA.UI.ViewModel.ModelEnum.FormType.ConditionForm;
		}

		/// <summary>
		/// 绘制背景
		/// </summary>
		/// <param name="g"></param>
		protected override void AddBackground(Graphics g)
		{
			// The component area starts at the ContentX, ContentY offset and still reaches the
			// right and bottom client edges, because width and height are reduced by those same
			// offsets.
			Rectangle clientRectangle = new Rectangle(
				RectCommon.ContentX,
				RectCommon.ContentY,
				this.ClientRectangle.Width - RectCommon.ContentX,
				this.ClientRectangle.Height - RectCommon.ContentY);
			//绘制条件单组件
			this.cmptCondOrder.Draw(g, clientRectangle);
		}

		/// <summary>
		/// 鼠标按下
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			//判断是否可以拖动
			if (this.cmptCondOrder.OnMouseDown(e))
				base.OnMouseDown(e);
		}

		/// <summary>
		/// 查找相关数据
		/// </summary>
		/// <param name="symbol"></param>
		public void Search(string symbol)
		{
			this.cmptCondOrder.OnSearch(symbol);
		}

		/// <summary>
		/// groupChange is ignored and the result is a completed true whatever the component does
		/// with the symbol, so callers cannot learn here whether the search matched anything.
		/// </summary>
		public Task<bool> SearchAsync(string symbol, bool groupChange = true)
		{
			this.cmptCondOrder.OnSearch(symbol);

			return Task.FromResult(true);
		}

		public void AppEvent_Lv2StockSelected(object sender, StockTradeEventArgs e)
		{
			this.cmptCondOrder.AppEvent_Lv2StockSelected(sender, e);
		}

		public void AppEvent_StockChange(object sender, StringEventArgs e)
		{
			this.cmptCondOrder.AppEvent_StockChange(sender, e);
		}

		/// <summary>
		///  释放任何正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源， 为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要修改
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FrmCondition
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(152, 202);
			this.MinimumSize = new System.Drawing.Size(150, 200);
			this.Name = "FrmCondition";
			this.Text = "条件单";
			this.ResumeLayout(false);
		}
		#endregion

	}


}
