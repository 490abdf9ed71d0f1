/*
 * Describes one chart tab, which is either a period tab or an indicator tab. A period tab holds
 * the raw 1-minute, daily or minute-share series taken from the chart's ChartDataManager. An
 * indicator tab builds a minor chart component, or only a TechCollection for MA and BOLL. Reading
 * KPts re-aggregates the raw bars on every access: CalcMin merges 1-minute bars into
 * 3/5/15/30/60-minute bars, and the week, month and year methods merge daily bars. Name gives the
 * tab label from techType or Process.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Control.Charts.CandleSticks.Component;
using GALMEZA.StockLibrary;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
	/// <summary>
	/// K线图中主图 类型 
	/// </summary>
	internal class Tab
	{
		#region
		/// <summary>
		/// 处理数据类型枚举
		/// </summary>
		public enum ChartDataType
		{
			Minute,
			Kline
		}

		/// <summary>
		/// K线数据处理类型枚举
		/// </summary>
		public enum DataProcess
		{
			/// <summary>
			/// Values count up from 1, so a Tab made by the indicator constructor, which never sets
			/// Process, holds 0, and 0 matches none of these members.
			/// </summary>
			MinShare = 1,
			MultiMinShare,
			MinK1,
			MinK3,
			MinK5,
			MinK15,
			MinK30,
			MinK60,
			DayK,
			WeekK,
			MonthK,
			SeasonK,
			YearK
		}
        #endregion

        /// <summary>
        /// 父级
        /// </summary>
        private ModTab ModTab { get; set; }

		/// <summary>
		/// K线数据
		/// </summary>
		private ChartData<KPt> kPts;
		public ChartData<KPt> KPts
		{ 
			get
			{
				// Every read rebuilds the series. MinK1 and DayK return the stored object itself,
				// while the aggregated periods return a new ChartData on each read, so changes
				// made to one returned object are not seen by the next read.
				calculatedData = true;
				return ProcessKPts();
			}
			set
			{
				// The constructor fills the raw series through this setter; later reads never
				// return this value directly unless Process is MinK1 or DayK.
				kPts = value;
			}
		}
		/// <summary>
		/// 分时数据
		/// </summary>
		private ChartData<MinPt> minPts;
		public ChartData<MinPt> MinPts
		{ 
			get
			{
				// Gives the stored minute-share data only for MinShare and MultiMinShare; any
				// other Process yields null.
				return ProcessMinPts();
			}
			private set
			{
				minPts = value;
			}
		}

		/// <summary>
		/// 小图 主图只有vol，macd
		/// </summary>
		public CmptChartMinor CurrentCmptChartMinor { get; private set; }
		
		/// <summary>
		/// 数据的类型 分时
		/// </summary>
		public ChartDataType Type { get; private set; }
	   
		/// <summary>
		/// K 线的数据处理方式 如：1min k 3min k 等 
		/// </summary>
		public DataProcess Process { get; private set; }
		/// <summary>
		/// 已计算数据的标识
		/// </summary>
		private bool calculatedData;

        /// <summary>
        /// Tab类型
        /// </summary>
        private TabType tabType;

        /// <summary>
        /// 指标类型
        /// </summary>
        public ModTechIndex.TechType techType;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
		{ 
			get
			{
                string techName = string.Empty;

                // tabType is assigned only in the indicator constructor; the period constructor
                // leaves it at its default.
                if (tabType == TabType.TechIndex)
                {
                    switch (techType)
                    {
                        case ModTechIndex.TechType.VOL:
                            techName = "VOL";
                            break;
                        case ModTechIndex.TechType.MA:
                            techName = "MA";
                            break;
                        case ModTechIndex.TechType.MACD:
                            techName = "MACD";
                            break;
                        case ModTechIndex.TechType.ARBR:
                            techName = "ARBR";
                            break;
                        case ModTechIndex.TechType.BOLL:
                            techName = "BOLL";
                            break;
                        case ModTechIndex.TechType.KDJ:
                            techName = "KDJ";
                            break;
                        case ModTechIndex.TechType.RSI:
                            techName = "RSI";
                            break;
                        case ModTechIndex.TechType.DMA:
                            techName = "DMA";
                            break;
                    }
                }
                else
                {
                    switch (Process)
                    {
                        case DataProcess.MinK1:
                            techName = "1min";
                            break;
                        case DataProcess.MinK3:
                            techName = "3min";
                            break;
                        case DataProcess.MinK5:
                            techName = "5min";
                            break;
                        case DataProcess.MinK15:
                            techName = "15min";
                            break;
                        case DataProcess.MinK30:
                            techName = "30min";
                            break;
                        case DataProcess.MinK60:
                            techName = "1h";
                            break;
                        case DataProcess.DayK:
                            techName = "日K";
                            break;
                        case DataProcess.WeekK:
                            techName = "周K";
                            break;
                        case DataProcess.MonthK:
                            techName = "月K";
                            break;
                        case DataProcess.SeasonK:
                            techName = "季K";
                            break;
                        case DataProcess.YearK:
                            techName = "年K";
                            break;
                        case DataProcess.MinShare:
                            techName = "分时";
                            break;
                        case DataProcess.MultiMinShare:
                            techName = "多日";
                            break;
                    }
                }
                // Any techType or Process value without a case returns an empty string.
                return techName;
			}
		}

		/// <summary>
		/// 构造函数 主图指标
		/// </summary>
		/// <param name="type"></param>
		/// <param name="dataProcess"></param>
		public Tab(ModTab modTab,ChartDataType type, DataProcess dataProcess)
		{
            this.ModTab = modTab;
			Type = type;
			Process = dataProcess;
			// Every minute-K process stores the 1-minute series and every day-based process stores
			// the daily series. The conversion to the selected period happens later, in the KPts
			// getter. The reference is captured once here, so if the manager later assigns a new
			// object, this tab keeps the old one.
			switch (Process)
			{
				case DataProcess.MinK1:
				case DataProcess.MinK3:
				case DataProcess.MinK5:
				case DataProcess.MinK15:
				case DataProcess.MinK30:
				case DataProcess.MinK60:
					KPts = this.ModTab.Chart.ChartDataManager.MinKLine;
					break;
				case DataProcess.DayK:
				case DataProcess.WeekK:
				case DataProcess.MonthK:
				case DataProcess.SeasonK:
				case DataProcess.YearK:
					KPts = this.ModTab.Chart.ChartDataManager.DayKLine;
					break;
				// Share tabs fill only minPts and leave kPts null.
				case DataProcess.MinShare:
				case DataProcess.MultiMinShare:
					MinPts = this.ModTab.Chart.ChartDataManager.MinuteShare;
					break;

			}
		}

        /// <summary>
        /// 构造函数 主图指标
        /// </summary>
        /// <param name="modTab"></param>
        /// <param name="techType"></param>
        public Tab(ModTab modTab, ModTechIndex.TechType techType)
        {
            // Type, Process, kPts and minPts stay at their defaults; only tabType and techType
            // decide this tab's behaviour.
            this.ModTab = modTab;
            tabType = TabType.TechIndex;
            this.techType = techType;
            switch (techType)
            {
                case ModTechIndex.TechType.VOL:
                    {
                        // VOL, MACD, ARBR, KDJ, RSI and DMA each wrap a one-entry TechCollection
                        // in a ModChartMinor tied to the chart's major module, then build a
                        // CmptChartMinor for it.
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.VOL, 1) };
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection("VOL", "", techs),false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.VOL);
                    }
                    break;

                case ModTechIndex.TechType.MA:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.MA, 1) };
                        // MA and BOLL set only techCollection, so CurrentCmptChartMinor stays null
                        // for them.
                        techCollection = new TechCollection("MA", "", techs);
                    }
                    break;

                case ModTechIndex.TechType.BOLL:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.BOLL, 1) };
                        techCollection = new TechCollection("BOLL", "", techs);
                    }
                    break;

                case ModTechIndex.TechType.MACD:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.MACD, 1)  };
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection("MACD", "", techs), false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.MACD);
                    }
                    break;

                case ModTechIndex.TechType.ARBR:
                    {
                        // ARBR, KDJ, RSI and DMA also set ModChart on their index to the major
                        // module; VOL and MACD leave it unset.
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.ARBR, 1) { ModChart = modTab.Chart.modChartMajor } };
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection("ARBR", "", techs), false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.ARBR);
                    }
                    break;


                case ModTechIndex.TechType.KDJ:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.KDJ, 1) { ModChart = modTab.Chart.modChartMajor } };
                        // techType.ToString() gives the enum member name, so these collection
                        // names match the literal names in the other branches and the case labels
                        // in AModChart.RefreshDataSource.
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection(techType.ToString(), "", techs), false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.KDJ);
                    }
                    break;

                case ModTechIndex.TechType.RSI:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.RSI, 1) { ModChart = modTab.Chart.modChartMajor } };
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection(techType.ToString(), "", techs), false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.RSI);
                    }
                    break;

                case ModTechIndex.TechType.DMA:
                    {
                        List<ModTechIndex> techs = new List<ModTechIndex>() { new ModTechIndex(modTab.Chart, ModTechIndex.TechType.DMA, 1) { ModChart = modTab.Chart.modChartMajor } };
                        ModChartMinor modChartMinor = new ModChartMinor(modTab.Chart, modTab.Chart.modChartMajor, new TechCollection(techType.ToString(), "", techs), false);
                        CurrentCmptChartMinor = new CmptChartMinor(modTab.Chart, modChartMinor, ModTechIndex.TechType.DMA);
                    }
                    break;
            }
        }


        /// <summary>
        /// Assigned inside this class only by the MA and BOLL branches; it stays null for other
        /// tabs unless it is set from outside.
        /// </summary>
        public TechCollection techCollection{ get; set;}

        #region method
		/// <summary>
		/// 根据按钮状态 处理K线数据
		/// </summary>
		/// <returns></returns>
		public ChartData<KPt> ProcessKPts()
		{
			ChartData<KPt> result = null;
			// SeasonK, MinShare, MultiMinShare and the unset value 0 have no case here and return
			// null.
			switch (Process)
			{
				case DataProcess.MinK1:
				case DataProcess.DayK:
					result = kPts;
					break;
				case DataProcess.MinK3:
					result = CalcMin(3);
					break;
				case DataProcess.MinK5:
					result = CalcMin(5);
					break;
			   case DataProcess.MinK15:
					result = CalcMin(15);
					break;
				case DataProcess.MinK30:
					result = CalcMin(30);
					break;
				case DataProcess.MinK60:
					result = CalcMin(60);
					break;
				case DataProcess.WeekK:
					result = CalcWeekKPt();
					break;
				case DataProcess.MonthK:
					result = CalcMonthKPt();
					break;
				case DataProcess.YearK:
					result = CalcYearKPt();
					break;
			}
			return result;
		}
		/// <summary>
		/// 根据按钮状态 处理分时数据
		/// </summary>
		/// <returns></returns>
		public ChartData<MinPt> ProcessMinPts()
		{
			ChartData<MinPt> result = null;
			switch (Process)
			{
				case DataProcess.MinShare:
				case DataProcess.MultiMinShare:
					result = minPts;
					break;
			}
		   return result;
		}

		/// <summary>
		/// 处理周k
		/// </summary>
		/// <returns></returns>
		private ChartData<KPt> CalcWeekKPt()
		{
			// Null or empty data returns the raw object unchanged. Like the month and year
			// methods, the result sets only Data, so its LIndex/RIndex are not mapped from the raw
			// window.
			if(kPts.Data==null || kPts.Data.Count==0)
			{
				return kPts;
			}
			ChartData<KPt> chartData=new ChartData<KPt>((List<KPt>)null);
			List<KPt> list = new List<KPt>();
			KPt preKPt =new KPt();
			for (int i = 0; i < kPts.Data.Count; i++)
			{
				KPt kpt = kPts.Data[i];
				//如果超过1周
				if ((preKPt.Time.DayOfWeek >= kpt.Time.DayOfWeek) || (kpt.Time.Ticks - preKPt.Time.Ticks > 7 * 24 * 3600 * 1000 * 10000L))
				{
					// A new week starts when the weekday does not increase over the group's first
					// bar, or when more than 7 days of ticks (10,000 per millisecond, kept in long
					// range by the trailing L) separate them. The group's Time is never advanced.
					// Example: Mon 3rd, Tue 4th and Fri 7th group together; Mon 10th has weekday
					// Monday ≤ Monday and starts the next group.
					list.Add(preKPt);
					preKPt = kpt;
				}
				else
				{
					// Fields not assigned here, such as Time, keep the group's first bar's values;
					// High and Low widen, Close takes the latest bar, and Vol and TurnOver are
					// summed.
					preKPt.High = Math.Max(preKPt.High, kpt.High);
					preKPt.Low = Math.Min(preKPt.Low, kpt.Low);
					preKPt.Close = kpt.Close;
					preKPt.Vol += kpt.Vol;
					preKPt.TurnOver += kpt.TurnOver;
				}
			}
			// This drops the empty seed. An empty Data list returns before the loop and never
			// reaches here.
			list.RemoveAt(0);
			// The last group is never closed by a following bar, so it is appended after the loop.
			list.Add(preKPt);
			chartData.Data = list;
			return chartData;
		}

		/// <summary>
		/// 处理月K
		/// </summary>
		/// <returns></returns>
		private ChartData<KPt> CalcMonthKPt()
		{
			if(kPts.Data==null || kPts.Data.Count==0)
			{
				return kPts;
			}
			ChartData<KPt> chartData=new ChartData<KPt>((List<KPt>)null);
			List<KPt> list = new List<KPt>();
			KPt preKPt =new KPt();
			for (int i = 0; i < kPts.Data.Count; i++)
			{
				KPt kpt = kPts.Data[i];
				//如果超过1月
				if ((preKPt.Time.Day >= kpt.Time.Day) || (kpt.Time.Ticks - preKPt.Time.Ticks > 31 * 24 * 3600 * (long)(1000 * 10000)))
				{
					// A new month starts when the day of month does not increase over the group's
					// first bar, or when more than 31 days have passed; the multiplier is cast to
					// long before it is used. Example: bars on the 3rd, 15th and 28th group
					// together; the 2nd of the next month has 2 ≤ 3 and opens a new group.
					list.Add(preKPt);
					preKPt = kpt;
				}
				else
				{
					preKPt.High = Math.Max(preKPt.High, kpt.High);
					preKPt.Low = Math.Min(preKPt.Low, kpt.Low);
					preKPt.Close = kpt.Close;
					preKPt.Vol += kpt.Vol;
					preKPt.TurnOver += kpt.TurnOver;
				}
			}
			list.RemoveAt(0);
			list.Add(preKPt);
			chartData.Data = list;
			return chartData;
		}
		/// <summary>
		/// 处理年k
		/// </summary>
		/// <returns></returns>
		private ChartData<KPt> CalcYearKPt()
		{
			if(kPts.Data==null || kPts.Data.Count==0)
			{
				return kPts;
			}
			ChartData<KPt> chartData=new ChartData<KPt>((List<KPt>)null);
			List<KPt> list = new List<KPt>();
			KPt preKPt =new KPt();
			for (int i = 0; i < kPts.Data.Count; i++)
			{
				KPt kpt = kPts.Data[i];
				//如果跨年
				if (preKPt.Time.Year != kpt.Time.Year)
				{
					// Groups consecutive bars of the same calendar year; unlike week and month
					// there is no gap test, so a sparse year still forms one bar.
					list.Add(preKPt);
					preKPt = kpt;
				}
				else
				{
					preKPt.High = Math.Max(preKPt.High, kpt.High);
					preKPt.Low = Math.Min(preKPt.Low, kpt.Low);
					preKPt.Close = kpt.Close;
					preKPt.Vol += kpt.Vol;
					preKPt.TurnOver += kpt.TurnOver;
				}
			}
			list.RemoveAt(0);
			list.Add(preKPt);
			chartData.Data = list;
			return chartData;
		}
		/// <summary>
		/// 处理k线按分钟 合并
		/// </summary>
		/// <param name="minUnit"></param>
		/// <returns></returns>
		private ChartData<KPt> CalcMin(int minUnit)
		{
			// Null data returns the raw object. Otherwise, 1-minute bars are merged either aligned
			// by the chart's TimeShareType or, when that is null, by fixed clock-minute buckets.
			if (kPts.Data == null)
			{
				return kPts;
			}
			else
			{
				List<KPt> list = new List<KPt>();

				KPt kPt = new KPt();
				DateTime time = DateTime.MinValue;
                //初始化数组
                if (ModTab.Chart.TimeShareType != null)
                {
                    try
                    {
                        for (int i = 0; i < kPts.Data.Count; i++)
                        {
                            kPt = kPts.Data[i];

							// Bars for which TimeStartMin returns −1 are skipped. Otherwise its
							// value is added to the bar's minute to place the bar within the
							// minUnit cycle.
							int timeStartMin = ModTab.Chart.TimeShareType.TimeStartMin(kPt.Time);
                            if (timeStartMin == -1)
                            {
                                continue;
                            }
                            // minOfUnit is the bar's position within its minUnit bucket. A value
                            // of 0 means the bar already ends a bucket and is added alone.
                            // Example: minUnit 5, offset 0, minute 32 → 2, so up to 3 following
                            // bars are merged.
                            int minOfUnit = (kPts.Data[i].Time.Minute + timeStartMin) % minUnit;
                            //如果正好凑数
                            if (minOfUnit == 0)
                            {
                                list.Add(kPts.Data[i]);
                            }
                            else
                            {
                                int j = 1;
                                // Up to minUnit − minOfUnit following bars are folded in. The loop
                                // stops early at the end of the data, or at a bar lying more than
                                // that many minutes after the starting bar, which is treated as a
                                // gap.
                                for (; j <= minUnit - minOfUnit; j++)
                                {
                                    //如果超出数据范围
                                    if (i + j >= kPts.Data.Count)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        //如果超过合并周期 认为非连续的数据 
                                        if ((kPts.Data[i + j].Time - kPts.Data[i].Time).TotalMinutes > minUnit - minOfUnit)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            kPt.High = Math.Max(kPt.High, kPts.Data[i + j].High);
                                            kPt.Low = Math.Min(kPt.Low, kPts.Data[i + j].Low);
                                            kPt.Vol += kPts.Data[i + j].Vol;
                                            kPt.TurnOver += kPts.Data[i + j].TurnOver;
                                        }
                                    }
                                }

                                // The bar's time is moved to the bucket end, e.g. 10:32 with
                                // minUnit 5 becomes 10:35.
                                kPt.Time = kPt.Time.AddMinutes(minUnit - minOfUnit);
                                //如果不是最后一个值
                                if (i < kPts.Data.Count - 1)
                                {
                                    // Close comes from the last merged bar (i+j−1); when i is the
                                    // final row there is no later bar and Close is left as is.
                                    kPt.Close = kPts.Data[i + j - 1].Close;
                                }
                                list.Add(kPt);
                                // i jumps to the last merged bar, so the loop's i++ continues at
                                // the first bar not merged. Example: i 10, j 4 → i 13, next 14.
                                i = i + j - 1;
                            }
                        }  // for (int i = 0; i < kPts.Data.Count; i++) end
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    for (int i = 0; i < kPts.Data.Count; i++)
                    {
                        KPt currentKPt = kPts.Data[i];
                        // A bar starts a new group when it is past the bucket boundary in time, or
                        // when it lies more than minUnit minutes (600,000,000 ticks per minute)
                        // after the group's Time. The else branch advances that Time to each
                        // merged bar.
                        if ((currentKPt.Time > time) || (currentKPt.Time.Ticks - kPt.Time.Ticks > 600000000L * minUnit))
                        {
                            list.Add(kPt);
                            kPt = currentKPt;
                            // minute is the next multiple of minUnit above the bar's minute, plus
                            // 1, and time becomes that multiple. Example: minUnit 5 at 10:32 →
                            // minute 36 → AddMinutes(3) → 10:35. At 10:55 it gives 11:00, because
                            // AddMinutes carries into the hour.
                            int minute = (currentKPt.Time.Minute / minUnit + 1) * minUnit + 1;
                            time = currentKPt.Time.AddMinutes(minute - currentKPt.Time.Minute - 1);
                        }
                        else
                        {
                            //处理的，可能不是交易时段的数据，而是停牌时，气氛的数据
                            kPt.High = Math.Max(kPt.High, currentKPt.High);
                            kPt.Low = Math.Min(kPt.Low, currentKPt.Low);

							kPt.Close = currentKPt.Close;
							kPt.Vol += currentKPt.Vol;
							kPt.TurnOver += currentKPt.TurnOver;

							kPt.Time = currentKPt.Time;
						}
                    }
                    // The first bar always pushes the initial empty kPt, which is removed here.
                    // With no rows the list stays empty, and the default kPt appended below
                    // becomes its only entry.
                    if (list.Count > 0)
                    {
                        list.RemoveAt(0);
                    }
                    list.Add(kPt);
                }

                ChartData<KPt> chartData = new ChartData<KPt>();
				chartData.Data = list;
				// The visible window is carried over by time. LIndex becomes the first merged bar
				// at or after the old left time, and RIndex the last one at or before the old
				// right time. FindIndex and FindLastIndex return −1 when nothing matches.
				if (kPts.LIndex >= 0 && kPts.RIndex >= 0)
				{
					DateTime leftTime = kPts.Data[kPts.LIndex].Time;
					DateTime rightTime = kPts.Data[kPts.RIndex].Time;
					chartData.LIndex = list.FindIndex(item => item.Time >= leftTime);
					chartData.RIndex = list.FindLastIndex(item => item.Time <= rightTime);
				}
				// Unlike the week, month and year paths, this result also carries Count,
				// PreClosePrice and the mapped window.
				chartData.Count = list.Count;
				chartData.PreClosePrice = kPts.PreClosePrice;
				return chartData;
			}
		}
        #endregion
    }
}
