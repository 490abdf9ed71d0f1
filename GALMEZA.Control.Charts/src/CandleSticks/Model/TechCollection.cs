using GALMEZA.StockLibrary;
using System.Collections.Generic;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
	/// <summary>
	/// K线图中某一指标实体类
	/// </summary>
	internal class TechCollection
	{
		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 描述
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// 所有指标
		/// </summary>
		public List<ModTechIndex> Techs { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="techs"></param>
		public TechCollection(string name, string description, List<ModTechIndex> techs)
		{
			Name = name;
			Description = description;
			Techs = techs;
		}
	}
}
