/*
 * Keeps trade settings for each account in memory and in TradeDataSet.txt through a lazily created
 * singleton. On creation it reads the whole account-keyed dictionary from the file and takes the
 * entry of the account logged in at that moment as stockTradeSet. It then fills defaults so that
 * neither stockTradeSet nor its position ratio list is null. Callers change stockTradeSet in place
 * and call SaveStockTradeSet, which stores it back under the same account and rewrites the whole
 * file.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.ClientModel;
using GALMEZA.Service.VTrade;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VTradePro.Global
{
    /// <summary>
    /// 交易设置缓存类
    /// </summary>
    public class TradeDataSetCache
    {
        /// <summary>
        /// Created on the first read of Instance, through GetInstance.
        /// </summary>
        private static TradeDataSetCache instance;

        private static readonly object _lock = new object();

        private TradeDataSetCache()
        {
            // Starting with an empty dictionary lets saving work when the file is missing, empty
            // or fails to parse. On a parse failure, this empty dictionary stays in place.
            this.stockTradeSetDic=new ConcurrentDictionary<string, StockTradeSet>();
            //初始化去tradedaeset文件读取信息
            this.InitData();
        }

        public static TradeDataSetCache Instance
        {
            get
            {
                return TradeDataSetCache.GetInstance();
            }
        }

        #region 共享属性
        /// <summary>
        /// The settings object shared by all callers. Its changes reach the file only through
        /// SaveStockTradeSet.
        /// </summary>
        public StockTradeSet stockTradeSet { get; set; }

        #endregion

        #region 单据设置的保存使用,使用单例缓存
        


        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        private ConcurrentDictionary<string,StockTradeSet> stockTradeSetDic;

        private string fileName = "TradeDataSet.txt";

        /// <summary>
        /// The account is captured at load time, so later saves go under this account even if the
        /// login changes.
        /// </summary>
        private string settingsAccount;

        /// <summary>
        /// 从文件中初始化已经缓存的设置信息
        /// </summary>
        private void InitData()
        {
            try
            {
                //从文件中去读取上次缓存的数据
                this.settingsAccount = this.vTradeLogin.Account;

                string fileContent = GALMEZA.Common.FileHelp.TxtFileHelp.GetFile(fileName);

                if (!string.IsNullOrEmpty(fileContent))
                {
                    this.stockTradeSetDic = Newtonsoft.Json.JsonConvert.DeserializeObject<ConcurrentDictionary<string,StockTradeSet>>(fileContent);
                    if (this.stockTradeSetDic == null)
                    {
                        this.stockTradeSetDic = new ConcurrentDictionary<string, StockTradeSet>();
                    }
                    else
                    {
                        StockTradeSet stockTradeSetTemp;
                        // With no entry for this account, stockTradeSet stays null until
                        // InitstockTradeSet creates defaults.
                        if(this.stockTradeSetDic.TryGetValue(this.vTradeLogin.Account,out stockTradeSetTemp))
                        {
                            this.stockTradeSet = stockTradeSetTemp;
                        }
                    }
                }
                //默认赋值
                this.InitstockTradeSet();
            }
            catch (Exception ex)
            {
                // If this is reached, the defaults step is run here so stockTradeSet is not null.
                Logger.Singleton.Error("初始化持仓设置异常:" + string.Format("{0}", ex));
                this.InitstockTradeSet();
            }
        }

        /// <summary>
        /// 初始化样式信息防止空对象
        /// </summary>
        private void InitstockTradeSet()
        {
            if (this.stockTradeSet == null)
            {
                this.stockTradeSet = new StockTradeSet();
            }

            if (this.stockTradeSet.stockTradePositonRations == null)
            {
                this.stockTradeSet.stockTradePositonRations = new List<StockTradePositonRation>();
            }
        }


        /// <summary>
        /// 保存交易设置信息
        /// </summary>
        public void SaveStockTradeSet()
        {
            try
            {
                //更新账户对应的设置信息 
                StockTradeSet stockTradeSetTemp;
                // Only the entry of the account the settings belong to changes. The whole dictionary
                // is then written, so other accounts' settings are kept.
                string account = string.IsNullOrEmpty(this.settingsAccount) ? this.vTradeLogin.Account : this.settingsAccount;
                // TryUpdate replaces the entry only if it still holds the value just read. The
                // first save for an account goes through TryAdd.
                if (this.stockTradeSetDic.TryGetValue(account, out stockTradeSetTemp))
                {
                    this.stockTradeSetDic.TryUpdate(account, this.stockTradeSet, stockTradeSetTemp);
                }
                else
                {
                    this.stockTradeSetDic.TryAdd(account, this.stockTradeSet);
                }
                //保存到文件
                GALMEZA.Common.FileHelp.TxtFileHelp.SaveFile(this.stockTradeSetDic, this.fileName);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("保存交易设置异常:" + string.Format("{0}", ex));
            }
        }

        #endregion


        /// <summary>
        /// Double-checked locking: once created, the outer check skips the lock, and the inner
        /// check stops two threads that both passed the outer one from each constructing an
        /// instance.
        /// </summary>
        private static TradeDataSetCache GetInstance()
        {
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                    {
                        instance = new TradeDataSetCache();
                    }
                }
            }
            return instance;
        }
    }
}
