using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Dict;
using GALMEZA.Service.Storage.Model;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// SqliteStorage on a database file in a temporary application data folder.
    /// </summary>
    public class SqliteStorageTests
    {
        private static readonly SqliteStorage storage;

        static SqliteStorageTests()
        {
            TempAppData.Use();
            storage = SqliteStorage.Instance;
        }

        [Fact]
        public void DatabaseFileAndTablesAreCreatedAtStart()
        {
            string dbFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", "OrderInfoTest.db");
            Assert.True(storage.IsExistsDB("OrderInfoTest.db"));
            Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), dbFile);
            foreach (string table in new[] { "OpenedStopOrder", "StockOrder", "Symbol", "ErrorMsg" })
            {
                Assert.True(storage.IsExistsTable(table), table);
            }
            Assert.True(storage.IsExistsTableColumn("ErrorMsg", "Platform"));
        }

        [Fact]
        public void StockOrderGetsDatedOrderNoAndIsMarkedOrderedThenDeleted()
        {
            var order = new StockOrder { StockCode = "00700", OrderType = "1", BuyOrSell = "B", Price = 350.2m, Ratio = 0.5, CostPrice = 340m, StockNum = 200, Level = 1, ConditionStockNum = 100 };
            Assert.True(storage.AddStockOrder(order, "ACC-ORDER"));

            StockOrder stored = storage.GetStockOrders("ACC-ORDER").Single();
            Assert.Equal(order.OrderNo, stored.OrderNo);
            Assert.StartsWith(DateTime.UtcNow.AddHours(8).ToString("yyyyMMdd") + "000", stored.OrderNo);
            Assert.True(stored.IsCreate);
            Assert.False(stored.IsOrder);
            Assert.Equal(350.2m, stored.Price);

            storage.EditStockOrder(stored);
            Assert.True(storage.GetStockOrders("ACC-ORDER").Single().IsOrder);

            storage.DelStockOrder(stored.OrderNo);
            Assert.Empty(storage.GetStockOrders("ACC-ORDER"));
        }

        /// <summary>
        /// Two orders added in the same second each get their own OrderNo, on the object and on its row.
        /// </summary>
        [Fact]
        public void StockOrdersAddedBackToBackGetTheirOwnOrderNo()
        {
            var first = new StockOrder { StockCode = "00700", OrderType = "1", BuyOrSell = "B", Price = 350m, StockNum = 100, Level = 1 };
            var second = new StockOrder { StockCode = "00005", OrderType = "1", BuyOrSell = "S", Price = 60m, StockNum = 400, Level = 1 };
            Assert.True(storage.AddStockOrder(first, "ACC-TWO"));
            Assert.True(storage.AddStockOrder(second, "ACC-TWO"));

            Assert.NotEqual(first.OrderNo, second.OrderNo);
            List<string> stored = storage.GetStockOrders("ACC-TWO").Select(o => o.OrderNo).OrderBy(n => n).ToList();
            Assert.Equal(new[] { first.OrderNo, second.OrderNo }.OrderBy(n => n), stored);
        }

        [Fact]
        public void ErrorMessagesArePagedNewestFirstWithTotalCount()
        {
            for (int i = 1; i <= 3; i++)
            {
                storage.AddErrorMsg(new ErrorMsg { Account = "ACC-ERR", Symbol = "0070" + i, OperateType = "7", ErrorCode = i, Msg = "rejected " + i, Platform = "0" });
            }
            storage.AddErrorMsg(new ErrorMsg { Account = "ACC-ERR", Symbol = "00005", OperateType = "7", ErrorCode = 9, Msg = "sim", Platform = "1" });

            IList<ErrorMsg> page = storage.GetErrorMsg("ACC-ERR", "0", 1, 2);
            Assert.Equal(2, page.Count);
            Assert.All(page, m => Assert.Equal(3, m.TatalCount));
            Assert.Single(storage.GetErrorMsg("ACC-ERR", "0", 2, 2));
        }

        [Fact]
        public void FilledStopOrderLegFindsItsPairedLeg()
        {
            string entrustId = "REQ-" + Guid.NewGuid().ToString("N");
            foreach (string stopType in new[] { "TP", "SL" })
            {
                storage.SaveOpenedStopOrder(new OpenedStopOrder { ConditionId = entrustId + stopType, EntrustId = entrustId, Symbol = "HSI2412", EntrustAmount = 2, EntrustPrice = 20000m, StopAmount = 2, StopPrice = stopType == "TP" ? 20100m : 19900m, EntrustSide = "1", CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), StopType = stopType });
            }
            var pending = storage.QueryOpenedStopOrder(entrustId);
            Assert.Equal(2, pending.Count);
            Assert.Equal(2, pending[0].EntrustAmount);

            storage.UpdateOpenedStopOrder(new OpenedStopOrder { EntrustId = entrustId, StopType = "TP", StopId = "S-TP" }, OpenedStopOrderType.StopIdUpdate);
            storage.UpdateOpenedStopOrder(new OpenedStopOrder { EntrustId = entrustId, StopType = "SL", StopId = "S-SL" }, OpenedStopOrderType.StopIdUpdate);
            storage.UpdateOpenedStopOrder(new DeliverPush { EntrustId = entrustId, Symbol = "HSI2412" });

            Assert.Empty(storage.QueryOpenedStopOrder(entrustId));
            OpenedStopOrder paired = storage.QueryOpenedStopOrderByStopId("S-TP", "TP");
            Assert.Equal("S-SL", paired.StopId);
            Assert.Equal("SL", paired.StopType);
        }

        [Fact]
        public void ExpiredFuturesAreLeftOutOfTheSymbolList()
        {
            storage.AddSymbols(new List<SymbolInfo>
            {
                new SymbolInfo { Symbol = "00700", Name = "腾讯控股", Pinyin = "TXKG", PyInitials = "TXKG", SymbolType = SymbolDict.DictSymbolType["10000"] },
                new SymbolInfo { Symbol = "HSI-OLD", Name = "old", Pinyin = "H", PyInitials = "H", SymbolType = SymbolDict.DictSymbolType["11000"], LastTradingDay = DateTime.Now.AddDays(-3) },
                new SymbolInfo { Symbol = "HSI-NEW", Name = "new", Pinyin = "H", PyInitials = "H", SymbolType = SymbolDict.DictSymbolType["11000"], LastTradingDay = DateTime.Now.AddDays(30) },
                new SymbolInfo { Symbol = "O'NEIL", Name = "skipped", Pinyin = "O", PyInitials = "O", SymbolType = SymbolDict.DictSymbolType["10000"] },
            });

            List<string> symbols = storage.GetSymbols().Select(s => s.Symbol).ToList();
            Assert.Contains("00700", symbols);
            Assert.Contains("HSI-NEW", symbols);
            Assert.DoesNotContain("HSI-OLD", symbols);
            Assert.DoesNotContain("O'NEIL", symbols);
        }
    }
}
