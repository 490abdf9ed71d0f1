/*
 * Builds and keeps the client's instrument list and related reference data. The constructor fills
 * price tick bands, strategy-number bindings, the cached symbol list, a short-sell code set and
 * channel rows from Excel and text files, then starts a background refresh. That refresh pulls
 * stock rows over HTTP and futures contracts from IFuturesMarketService, merges them, replaces
 * SymbolInfos, writes the result back to the cache file and rebuilds the numeric code list. Most
 * loaders catch and log their own errors, so a failed read leaves its member empty or null instead
 * of stopping construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using CommonLb;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Common.Export;
using GALMEZA.Service.Market;
using GALMEZA.Service.Storage.Dict;
using GALMEZA.Service.Storage.Model;
using FutureInfo = GALMEZA.FutureMarket.Protubuf.FutureInfo;
using static GALMEZA.Common.ConfigHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GALMEZA.Service.Storage.Remote
{
    public class SymbolDataService : ISymbolDataService
    {
        private readonly IFuturesMarketService service;
        /// <summary>
        /// 股票信息
        /// </summary>
        public IEnumerable<SymbolInfo> SymbolInfos { get; private set; }

        /// <summary>
        /// 价格单位信息
        /// </summary>
        public List<PriceUnitInfo> PriceUnitInfos { get; set; }

        /// <summary>
        /// 价格单位信息
        /// </summary>
        private List<PriceUnitInfo> priceUnitInfoList;

        /// <summary>
        /// 价格单位信息
        /// </summary>
        private PriceUnitInfo priceUnitInfo;

        /// <summary>
        /// 渠道信息
        /// </summary>
        public List<ChannelInfo> channelInfos { get; set; }

        /// <summary>
        /// 沽空列表
        /// </summary>
        public List<int> stockCodeInts { get; set; }

        /// <summary>
        /// 保存策略号账号绑定
        /// </summary>
        public Dictionary<string, StrategyNoAccount> strategyNoAccountDic { get; set; }

        /// <summary>
        /// 沽空列表
        /// </summary>
        public Dictionary<string, string> putStockCodeDic { get; set; }

        /// <summary>
        /// Cache file for the merged symbol list. It is read at startup and rewritten after each
        /// sync that gets far enough to save.
        /// </summary>
        private string fileName = "SymbolsInfo.txt";
        public SymbolDataService(IFuturesMarketService service)
        {
            InitPriceUnitInfos();
            InitStrategyNoAccount();
            this.service = service;
            // Order matters here. putStockCodeDic is set to an empty dictionary before
            // InitPutStockList, so it stays non-null if the Excel read throws. The cached symbols
            // are loaded before the refresh task, so SymbolInfos can be used at once and can serve
            // as the sync's fallback.
            putStockCodeDic = new Dictionary<string, string>();
            InitStockInfoList();
            InitPutStockList();
            InitchannelInfoList();
            // The refresh runs on a thread-pool thread and is not awaited, so the constructor
            // returns with the cached list. SymbolInfos is later replaced from that thread, and
            // the returned bool is discarded here.
            Task.Run(() =>
            {
                return this.SyncSymbolDataAsync();
            });
        }

        private void InitStrategyNoAccount()
        {
            try
            {
                strategyNoAccountDic = new Dictionary<string, StrategyNoAccount>();
                string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\SelvaRiaPro\\");
                DataTable putTable = EncryptedExcelReader.ReadToDataTable($"{directoryPath}pro_strategyno_account.xlsx", "pro_strategyno", 0, true);
                CanvertTableToStrategyNoAccount(putTable);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("初始化沽空列表异常:{0}",ex));
            }
        }

        private void CanvertTableToStrategyNoAccount(DataTable putTable)
        {
            for (int i = 0; i < putTable.Rows.Count; i++)
            {
                try
                {
                    // Columns are read by position: 0 is the account, 1 the strategy number, and 2
                    // and 3 the VPN and IP check flags.
                    string account = putTable.Rows[i][0].ToString().Trim();
                    // A long numeric account can come out of the sheet as text such as
                    // "1.23456789E+9". It is parsed as a double and cast to long, giving
                    // "1234567890". Only strings that IsScientificNotation accepts and that also
                    // parse as numbers are converted.
                    if (IsScientificNotation(account) && double.TryParse(account, out double accountNumber))
                    {
                        account = ((long)accountNumber).ToString();
                    }
                    string strategyno = putTable.Rows[i][1].ToString().Trim();
                    // A blank or non-boolean cell, such as "yes", fails bool.TryParse and sets the
                    // check to true.
                    bool checkvpn = bool.TryParse(putTable.Rows[i][2].ToString().Trim(), out bool checkvpnResult) ? checkvpnResult : true;
                    bool checkip = bool.TryParse(putTable.Rows[i][3].ToString().Trim(), out bool checkIPResult) ? checkIPResult : true;
                    StrategyNoAccount strategyNoAccount = new StrategyNoAccount
                    {
                        account = account,
                        strategyno = strategyno,
                        checkvpn = checkvpn,
                        checkip = checkip
                    };
                    // Keyed by strategy number. The first row for a number wins and later
                    // duplicates are ignored.
                    if (!strategyNoAccountDic.ContainsKey(strategyno))
                    {
                        strategyNoAccountDic.Add(strategyno, strategyNoAccount);
                    }
                }
                catch (Exception ex)
                {
                    // A row that throws is logged with its 1-based position and skipped, and the
                    // remaining rows still load.
                    Logger.Singleton.Error(string.Format("转换策略号和账号信息异常,行数:{0},异常信息:{1}", i + 1, ex));
                }
            }
        }
        /// <summary>
        /// 检查是否为标准的科学计数法（如 "1e9"、"2.3E-5"、"-1.2E+5"）
        /// 简单检查科学计数法（如 "1e9"、"2.3E-5"、"-1.2E+5"）
        /// </summary>
        public static bool IsScientificNotation(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            // The text is trimmed and upper-cased so a lowercase e counts. The test only needs an
            // E somewhere and a leading digit or sign: "1.2E+5" and "-3e2" pass, "E5" fails, and
            // "12ABE" also passes. This is why the caller still requires double.TryParse to
            // succeed.
            str = str.Trim().ToUpper();
            // 标准科学计数法特征：包含 E，前面是数字，后面是指数
            return str.Contains("E") &&
                   (str.StartsWith("0") || str.StartsWith("1") || str.StartsWith("2") ||
                    str.StartsWith("3") || str.StartsWith("4") || str.StartsWith("5") ||
                    str.StartsWith("6") || str.StartsWith("7") || str.StartsWith("8") ||
                    str.StartsWith("9") || str.StartsWith("-") || str.StartsWith("+"));
        }
        private void InitStockInfoList()
        {
            try
            {
                // Only the file name is passed, so TxtFileHelp decides the folder. An empty result
                // falls back to the symbols held in SqliteStorage.
                string filesJson = TxtFileHelp.GetFile(fileName);
                if (string.IsNullOrEmpty(filesJson))
                {
                    SymbolInfos = SqliteStorage.Instance.GetSymbols();
                }
                else
                {
                    SymbolInfos = JsonConvert.DeserializeObject<IEnumerable<SymbolInfo>>(filesJson);
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info(string.Format("初始化股票信息异常:{0}", ex));
            }
        }
        /// <summary>
        /// 初始化沽空股票列表
        /// </summary>
        private void InitPutStockList()
        {
            try
            {
                string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\SelvaRiaPro\\");
                DataTable putTable = ExcelHelper.ExcelToDataTableNpoi($"{directoryPath}putlist.xlsx",null);
                putStockCodeDic = new Dictionary<string, string>();
                for (int i = 0; i < putTable.Rows.Count; i++)
                {
                    // Only the first column is read. Codes are trimmed, duplicates are skipped,
                    // and each code maps to itself, so the dictionary acts as a set.
                    string code = putTable.Rows[i][0].ToString().Trim();
                    if (!putStockCodeDic.ContainsKey(code))
                    {
                        putStockCodeDic.Add(code, code);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("初始化沽空列表异常:{0}", ex));
            }
        }

        /// <summary>
        ///初始化渠道列表
        /// </summary>
        private void InitchannelInfoList()
        {
            try
            {
                string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\SelvaRiaPro\\");
                DataTable channeTable = ExcelHelper.ExcelToDataTableNpoi($"{directoryPath}channellist.xlsx", null);
                // Rows are converted to ChannelInfo by the ToList extension. If reading fails,
                // channelInfos is left null.
                channelInfos = channeTable.ToList<ChannelInfo>();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("初始化沽空列表异常:{0}", ex));
            }
        }

        /// <summary>
        /// 初始化价格单位信息
        /// </summary>
        private void InitPriceUnitInfos()
        {
            // Builds three tick tables, one per CodeType, each a run of price bands with a tick
            // size. Example: a stock at 15.00 lies in the 10.00–20.00 band and moves in steps of
            // 0.02, while a fund at the same price moves in steps of 0.01. Band edges are shared,
            // with 10.00 ending one band and starting the next, so which tick applies at an edge
            // is left to the code that searches the list.
            priceUnitInfoList = new List<PriceUnitInfo>();
            AddPriceUnitInfo(0.01m, 0.25m, 0.001m, CodeType.stock);
            AddPriceUnitInfo(0.25m, 0.50m, 0.005m, CodeType.stock);
            AddPriceUnitInfo(0.50m, 10.00m, 0.010m, CodeType.stock);
            AddPriceUnitInfo(10.00m, 20.00m, 0.020m, CodeType.stock);
            AddPriceUnitInfo(20.00m, 100.00m, 0.050m, CodeType.stock);
            AddPriceUnitInfo(100.00m, 200.00m, 0.100m, CodeType.stock);
            AddPriceUnitInfo(200.00m, 500.00m, 0.200m, CodeType.stock);
            AddPriceUnitInfo(500.00m, 1000.00m, 0.500m, CodeType.stock);
            AddPriceUnitInfo(1000.00m, 2000.00m, 1.000m, CodeType.stock);
            AddPriceUnitInfo(2000.00m, 5000.00m, 2.000m, CodeType.stock);
            AddPriceUnitInfo(5000.00m, 9995.00m, 5.000m, CodeType.stock);

            AddPriceUnitInfo(0.01m, 1.00m, 0.001m, CodeType.fund);
            AddPriceUnitInfo(1.00m, 5.00m, 0.002m, CodeType.fund);
            AddPriceUnitInfo(5.00m, 10.00m, 0.005m, CodeType.fund);
            AddPriceUnitInfo(10.00m, 20.00m, 0.010m, CodeType.fund);
            AddPriceUnitInfo(20.00m, 100.00m, 0.020m, CodeType.fund);
            AddPriceUnitInfo(100.00m, 200.00m, 0.050m, CodeType.fund);
            AddPriceUnitInfo(200.00m, 500.00m, 0.100m, CodeType.fund);
            AddPriceUnitInfo(500.00m, 1000.00m, 0.200m, CodeType.fund);
            AddPriceUnitInfo(1000.00m, 2000.00m, 0.500m, CodeType.fund);
            AddPriceUnitInfo(2000.00m, 9999.00m, 1.000m, CodeType.fund);

            AddPriceUnitInfo(0.01m, 0.25m, 0.001m, CodeType.warrant);
            AddPriceUnitInfo(0.25m, 0.50m, 0.005m, CodeType.warrant);
            AddPriceUnitInfo(0.50m, 10.00m, 0.010m, CodeType.warrant);
            AddPriceUnitInfo(10.00m, 20.00m, 0.020m, CodeType.warrant);
            AddPriceUnitInfo(20.00m, 100.00m, 0.050m, CodeType.warrant);
            AddPriceUnitInfo(100.00m, 200.00m, 0.100m, CodeType.warrant);
            AddPriceUnitInfo(200.00m, 500.00m, 0.200m, CodeType.warrant);
            AddPriceUnitInfo(500.00m, 1000.00m, 0.500m, CodeType.warrant);
            AddPriceUnitInfo(1000.00m, 2000.00m, 1.000m, CodeType.warrant);
            AddPriceUnitInfo(2000.00m, 5000.00m, 2.000m, CodeType.warrant);
            AddPriceUnitInfo(5000.00m, 9995.00m, 5.000m, CodeType.warrant);

            // A non-empty priceUnitInfos.txt replaces the whole built-in table rather than adding
            // to it. There is no try block here, so malformed JSON makes the constructor throw.
            string filesJson = TxtFileHelp.GetFile("priceUnitInfos.txt");
            if (!string.IsNullOrEmpty(filesJson))
            {
                priceUnitInfoList = JsonConvert.DeserializeObject<List<PriceUnitInfo>>(filesJson);
            }
            // PriceUnitInfos and the private list now refer to the same List, so a change made
            // through either one is seen by both.
            PriceUnitInfos = priceUnitInfoList;
        }

        private void AddPriceUnitInfo(decimal lowPrice, decimal hightPrice, decimal unitPrice, CodeType codeType)
        {
            // priceUnitInfo is only scratch space. Each call creates a new object, so the list
            // entries are distinct, and the field ends up holding the last band added.
            priceUnitInfo = new PriceUnitInfo();
            priceUnitInfo.LowPrice = lowPrice;
            priceUnitInfo.HightPrice = hightPrice;
            priceUnitInfo.UnitPrice = unitPrice;
            priceUnitInfo.codeType = codeType;
            priceUnitInfoList.Add(priceUnitInfo);
        }
        /// <summary>
        /// 同步股票和期货信息到本地数据库
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SyncSymbolDataAsync()
        {
            try
            {
                // An empty or failed HTTP fetch falls back to the current SymbolInfos, so the
                // earlier cached list keeps stock entries available.
                List<SymbolInfo> renvaVanStockInfos = GetHKStockInfo();
                if (renvaVanStockInfos == null || renvaVanStockInfos.Count == 0)
                {
                    renvaVanStockInfos = SymbolInfos.ToList();//可能第一次网络获取异常
                }
                List<SymbolInfo> futuFutures = await GetHKFuturesInfoAsync();
                if (renvaVanStockInfos!=null)
                {
                    // Drops rows of type 11000 and 10009 from the stock side, including entries
                    // that came from the cached fallback, so futures come only from the futures
                    // service.
                    renvaVanStockInfos = renvaVanStockInfos.Where(a => a.SymbolType.Code != 11000 && a.SymbolType.Code != 10009).ToList();
                }

                List<SymbolInfo> standardSymbols = new List<SymbolInfo>();//标准产品列表
                if (renvaVanStockInfos == null && futuFutures != null)
                {
                    standardSymbols = futuFutures;
                }
                else if (futuFutures == null && renvaVanStockInfos != null)
                {
                    standardSymbols = renvaVanStockInfos;
                }
                else if (futuFutures != null && renvaVanStockInfos != null)
                {
                    // Union removes duplicates using SymbolInfo's equality and keeps the stocks
                    // ahead of the futures.
                    standardSymbols = standardSymbols.Union(renvaVanStockInfos).Union(futuFutures).ToList();
                }
                // SymbolInfos is swapped for a new list, and the cache file and code list are
                // rewritten from it each time a sync gets this far.
                SymbolInfos = standardSymbols;
                TxtFileHelp.SaveFile(SymbolInfos, fileName);
                UpdateSFStockCode();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("同步股票和期货信息到本地数据库错误!", ex);
                // Any exception, including one from the file writes, is logged and reported as
                // false. SymbolInfos may already have been replaced by then.
                return false;
            }
        }
        /// <summary>
        /// 更新沽空股票列表
        /// </summary>
        private void UpdateSFStockCode()
        {
            if (SymbolInfos == null)
            {
                return;
            }
            // Only type 10000 symbols feed the list. The first five characters are parsed, so
            // "00700" becomes 700 and "123456" becomes 12345, and codes that are not numeric are
            // skipped.
            var sfcodes = (from p in SymbolInfos where p.SymbolType.Code == 10000 select p).ToList();
            stockCodeInts = new List<int>();
            foreach (var p in sfcodes)
            {
                if (int.TryParse(p.Symbol.Length > 5 ? p.Symbol.Substring(0, 5) : p.Symbol, out int sfcode))
                {
                    stockCodeInts.Add(sfcode);
                }
            }
            TxtFileHelp.SaveFile(stockCodeInts, "StockCodeInts.txt");
        }

        /// <summary>
        /// Each row of the "data" array is read by position: 0 is the symbol, 1 the market or type
        /// code, 2 the name, 3 the lot size, 5 the pinyin and 6 the initials. Rows whose type code is not in
        /// SymbolDict are dropped. Returns an empty list when the response is empty, and null on
        /// any error.
        /// </summary>
        private List<SymbolInfo> GetHKStockInfo()
        {
            try
            {
                string url = GetConfig("RenvaVan", "Renvavan_HQR_URL");
                var stocks = new List<SymbolInfo>();
                string res = HttpHelper.HttpGet(url);
                if (!string.IsNullOrEmpty(res))
                {
                    var result = JObject.Parse(res);
                    var stocksData = (JArray)result["data"];
                    foreach (var itemStock in stocksData)
                    {
                        // The row's type code is compared as text against the SymbolDict keys.
                        // Only after that check is it parsed with int.Parse for MarketCode.
                        if (SymbolDict.DictSymbolType.ContainsKey(itemStock[1].ToString()))
                        {
                            var item = new SymbolInfo
                            {
                                Symbol = itemStock[0].ToString(),
                                MarketCode = int.Parse(itemStock[1].ToString()),
                                Name = itemStock[2].ToString(),
                                Pinyin = itemStock[5].ToString(),
                                PyInitials = itemStock[6].ToString(),
                                SymbolType = SymbolDict.DictSymbolType[itemStock[1].ToString()],
                                LotSize = (int)itemStock[3],
                            };
                            var json = JsonConvert.SerializeObject(itemStock, Formatting.None);
                            stocks.Add(item);
                        }
                    }
                    // Called whenever the response is non-empty, even if no row matched, so the
                    // database receives the same list that is returned.
                    SqliteStorage.Instance.AddSymbols(stocks);
                }
                return stocks;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有港股股票信息异常：" + ex.Message);
                // Returning null here, rather than an empty list, lets the caller tell a failed
                // fetch from an empty one. Both cases make SyncSymbolDataAsync use the cached
                // list.
                return null;
            }
        }

        private async Task<List<SymbolInfo>> GetHKFuturesInfoAsync()
        {
            try
            {
                IEnumerable<FutureInfo> futureInfos = await service.RequestFutureInfoAsync();
                if (futureInfos != null)
                {
                    List<SymbolInfo> infoList = new List<SymbolInfo>();
                    foreach (var info in futureInfos)
                    {
                        // Every future is tagged with type 11000. Pinyin and PyInitials reuse the
                        // symbol so searches by code still match, and LotSize is 0.
                        var model = new SymbolInfo
                        {
                            Symbol = info.Symbol,
                            Name = info.Alias,
                            Pinyin = info.Symbol,
                            PyInitials = info.Symbol,
                            SymbolType = SymbolDict.DictSymbolType["11000"],
                            LotSize = 0,
                            LastTradingDay = !string.IsNullOrEmpty(info.ExpirationDate)?DateTime.ParseExact(info.ExpirationDate, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture):default
                        };
                        // ExpirationDate is parsed as yyyyMMdd. A missing date leaves DateTime's
                        // default, which is earlier than today, so that contract is dropped. A
                        // contract expiring today is kept because the comparison is against
                        // today's date at midnight.
                        if (model.LastTradingDay>=DateTime.Now.Date)//过滤过期合约
                        {
                            infoList.Add(model);
                        }
                    }
                    SqliteStorage.Instance.AddSymbols(infoList);
                    return infoList;
                   
                }
                // A null response returns null. So does any exception, such as an ExpirationDate
                // not in yyyyMMdd form, which discards the whole batch.
                return null;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有港股期货信息异常：" + ex.Message);
                return null;
            }

        }
    }
}
