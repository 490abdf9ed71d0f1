using GALMEZA.UI.Core;
using System.Drawing;
using System.Drawing.Drawing2D;

//命名空间 子component 的父类 客户端针对各个组件的展示的基类 2023年4月10日 
namespace GALMEZA.Control.Charts.CandleSticks.Model
{
	internal abstract class AModule : IModule
	{
		#region  字段和属性

		/// <summary>
		/// 客户端区域
		/// </summary>
		public Rectangle ClientRectangle;
		/// <summary>
		/// 父级
		/// </summary>
		public CandleSticksChart Chart { get; set; }

		/// <summary>
		/// Chart中的显示名称
		/// </summary>
		public string Title { get; set; }

		#endregion

		#region method

		/// <summary>
		/// 绘图逻辑
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		public abstract void Draw(Graphics g, Rectangle rect);

		/// <summary>
		/// 减少闪烁的绘图
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		public void DoubleBufferDraw(Graphics g, Rectangle rect)
		{
			// A zero width or height is still allowed through. Only negative sizes are skipped.
			if (rect.Width < 0 || rect.Height < 0)
			{
				return ;
			}
			using (SolidBrush brush = new SolidBrush(Chart.BackColor))
			{
				// Drawing goes to an off-screen buffer filled with the chart background and is
				// copied to g in one step to avoid flicker. The buffer must be disposed after
				// Render.
				BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(g, rect);
				Graphics xg = bufferedGraphics.Graphics;
				xg.FillRectangle(brush, rect);
				Draw(xg, rect);
				bufferedGraphics.Render(g);
				bufferedGraphics.Dispose();
			}
		
		}

		/// <summary>
		/// 刷新整个component
		/// </summary>
		public virtual void Invalidate()
		{
			// Only this module's rectangle is repainted, not the whole chart.
			Chart.Invalidate(ClientRectangle);
		}

		/// <summary>
		/// 刷新局部区域
		/// </summary>
		/// <param name="rect"></param>
		public virtual void Invalidate(Rectangle rect)
		{
			Chart.Invalidate(rect);
		}
		#endregion
	}
}
