/*
 * Keeps per-account settings for quant warning windows, one QuantWarnSet per QuantType, in a
 * concurrent dictionary mirrored to a JSON text file. InitData must run before any save, because
 * it sets the account's file name and folder, reloads the dictionary from that file and fixes
 * today's 09:30 start time. Each AddOrUpdateQuantWarnSet call writes the whole dictionary back to
 * disk. CheckShowQuantWarnFrmByQuantType uses the stored minutes threshold to decide whether a
 * warning window may appear yet.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Service.QuantModel;
using Newtonsoft.Json;

namespace GALMEZA.Service.Storage.Quant
{
    public class QuantFrmSetService : IQuantFrmSetService
    {
        /// <summary>
        /// 量化预警窗口设置字典
        /// </summary>
        public ConcurrentDictionary<QuantType, QuantWarnSet> quantWarnSetDic { get; set; }

        /// <summary>
        /// 开盘时间
        /// </summary>
        private DateTime startMarketTime;

        /// <summary>
        /// 文件名
        /// </summary>
        private string fileName = "";

        /// <summary>
        /// 文件路径
        /// </summary>
        private string fullPath = "";

        private string filePath = "QuantWarnSet";

        public QuantFrmSetService()
        {
            this.quantWarnSetDic = new ConcurrentDictionary<QuantType, QuantWarnSet>();
        }

        /// <summary>
        /// Calling this again for another account switches the file and replaces the in-memory
        /// settings with that account's saved ones, or with an empty dictionary when its file is
        /// empty.
        /// </summary>
        public void InitData(string account)
        {
           string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\SelvaRiaPro\\");
            fullPath = $"{directoryPath}//{filePath}";
            this.fileName = account + ".txt";
            InitStartMarketTime();
            InitQuantWarnSets();
        }

        private void InitStartMarketTime()
        {
            // Builds today's date plus 09:30 as text and parses it back, giving the market-open
            // reference point.
            string strTime = DateTime.Now.ToString("yyyy-MM-dd") + " 09:30";
            this.startMarketTime = DateTime.Parse(strTime);
        }
        /// <summary>
        /// 初始化推送表信息
        /// </summary>
        private void InitQuantWarnSets()
        {
            try
            {
                string path =fullPath;
                string filesJson = TxtFileHelp.GetFile(fileName, path);
                if (!string.IsNullOrEmpty(filesJson))
                {
                    // The whole dictionary is replaced, not merged. If reading or parsing throws,
                    // the previous dictionary is kept and the error is logged.
                    this.quantWarnSetDic =JsonConvert.DeserializeObject<ConcurrentDictionary<QuantType, QuantWarnSet>>(filesJson);
                }
                else
                {
                    this.quantWarnSetDic = new ConcurrentDictionary<QuantType, QuantWarnSet>();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("初始化量化窗体设置数据异常:{0}", ex));
            }
        }

        public void AddOrUpdateQuantWarnSet(QuantWarnSet quantWarnSet)
        {
            QuantWarnSet quantWarnSetResult;
            if (this.quantWarnSetDic.TryGetValue(quantWarnSet.quantType, out quantWarnSetResult))
            {
                // TryUpdate replaces the entry only if it still holds the value that was just
                // read.
                this.quantWarnSetDic.TryUpdate(quantWarnSet.quantType, quantWarnSet, quantWarnSetResult);
            }
            else
            {
                this.quantWarnSetDic.TryAdd(quantWarnSet.quantType, quantWarnSet);
            }
            TxtFileHelp.SaveFile(this.quantWarnSetDic, this.fileName,fullPath);
        }

        /// <summary>
        /// 检查是否显示预警窗体
        /// </summary>
        /// <param name="quantType"></param>
        /// <returns></returns>
        public bool CheckShowQuantWarnFrmByQuantType(QuantType quantType)
        {
            QuantWarnSet quantWarnSet;
            if (this.quantWarnSetDic.TryGetValue(quantType, out quantWarnSet))
            {
                if (quantWarnSet.isShowQuantWarn)
                {
                    // Recomputed on each call so the reference time follows the current day.
                    InitStartMarketTime();
                    double timeMinutes = (DateTime.Now - this.startMarketTime).TotalMinutes;
                    // Example: at 10:15 the elapsed time is 45 minutes, so a threshold of 30 shows
                    // the window and a threshold of 60 does not. Before 09:30 the elapsed value is
                    // negative.
                    if (quantWarnSet.startShowQuantWarnMin <= timeMinutes)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 根据量化类型获取 量化窗口设置
        /// </summary>
        /// <param name="quantType"></param>
        /// <returns></returns>
        public bool GetQuantWarnSetByQuantType(QuantType quantType, out QuantWarnSet quantWarnSet)
        {
            return this.quantWarnSetDic.TryGetValue(quantType, out  quantWarnSet);

        }
    }
}
