// Data and live state shared by the stand-ins: accounts (Data/accounts.json), trade reference data (Data/trade.json),
// keys, channels and network tables (Data/config.json), the tokens each login hands out, and the prices the trade
// stand-ins fill at (those the market stand-ins of Market/ quote).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.TradeModel.Hs.Risk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public class Holding
    {
        public string stockCode { get; set; }

        /// <summary>signed: short positions are negative</summary>
        public int longQty { get; set; }

        /// <summary>signed like longQty, so costValue / longQty is the average price</summary>
        public decimal costValue { get; set; }
    }

    public class PastTrade
    {
        public int daysAgo { get; set; }
        public string time { get; set; }
        public string stockCode { get; set; }
        public int side { get; set; }
        public int qty { get; set; }
        public decimal price { get; set; }
        public decimal fee { get; set; }
        public decimal profit { get; set; }

        public DateTime At => DateTime.Today.AddDays(-daysAgo).Add(TimeSpan.Parse(time));
    }

    public class FuturesHolding
    {
        public string Symbol { get; set; }

        /// <summary>1 long, 2 short</summary>
        public int Side { get; set; }

        public int Amount { get; set; }

        public decimal CostPrice { get; set; }
    }

    /// <summary>
    /// One account: its data from accounts.json and its live trading state.
    /// </summary>
    public class Account
    {
        public string account { get; set; }
        public string strategyNo { get; set; }
        public bool checkvpn { get; set; }
        public bool checkip { get; set; }
        public string password { get; set; }
        public string tradePassword { get; set; }
        public string futuresPassword { get; set; }
        public int lv2 { get; set; }
        public string stockAccount { get; set; }
        public string boss { get; set; }
        public decimal cash { get; set; }
        public List<Holding> positions { get; set; } = new List<Holding>();
        public string watchList { get; set; }
        public HsRiskSet risk { get; set; }
        public OmsMiddleConfig oms { get; set; }
        public List<PastTrade> history { get; set; } = new List<PastTrade>();
        public decimal futuresCash { get; set; }
        public List<FuturesHolding> futuresPositions { get; set; } = new List<FuturesHolding>();

        // ---- live state (changed by the trade stand-ins under Store.Sync) ----
        [JsonIgnore] public decimal Enable;
        [JsonIgnore] public decimal Frozen;
        [JsonIgnore] public decimal PrevMarketValue;
        [JsonIgnore] public Dictionary<string, Holding> Holdings = new Dictionary<string, Holding>();
        [JsonIgnore] public List<StockOrder> Orders = new List<StockOrder>();
        [JsonIgnore] public List<DeliverJson> Fills = new List<DeliverJson>();
        [JsonIgnore] public List<decimal> ClosedProfits = new List<decimal>();
        [JsonIgnore] public Dictionary<string, AutoSellRecord> AutoSells = new Dictionary<string, AutoSellRecord>();
        [JsonIgnore] public string Layout = string.Empty;
        [JsonIgnore] public decimal FuturesEnable;
        [JsonIgnore] public decimal FuturesFrozen;
        [JsonIgnore] public List<FuturesOrder> FuturesOrders = new List<FuturesOrder>();
        [JsonIgnore] public List<DeliverJson> FuturesFills = new List<DeliverJson>();
        [JsonIgnore] public List<decimal> FuturesClosedProfits = new List<decimal>();

        public Holding Holding(string code)
        {
            if (!Holdings.TryGetValue(code, out Holding holding))
            {
                holding = new Holding { stockCode = code };
                Holdings[code] = holding;
            }
            return holding;
        }
    }

    /// <summary>
    /// A stock order on the trade gateway: the entrust the client sees, plus the cash it holds frozen.
    /// </summary>
    public class StockOrder
    {
        public HscEntrust Entrust;
        public decimal FrozenCash;
        public decimal FillValue;
        public long Changed;
    }

    public class FuturesOrder
    {
        public EntrustJson Entrust;
        public int Side;
        public int OrderType;
        public decimal FrozenMargin;
    }

    /// <summary>
    /// A Hong Kong stock the gateway trades: an instrument of the market stand-ins, by its code without ".HK".
    /// </summary>
    public class StockInfo
    {
        public string code;
        public string name;
        public int lot;
        public bool shortable;
    }

    /// <summary>
    /// A futures contract of the market stand-ins (current and next month of each root).
    /// </summary>
    public class FuturesInfo
    {
        public string symbol;
        public string name;
        public decimal multiplier;
        public decimal margin;
    }

    public class AShare
    {
        public string code { get; set; }
        public string name { get; set; }
        public decimal prevClose { get; set; }
    }

    public class AhPair
    {
        public string hCode { get; set; }
        public string aCode { get; set; }
        public string name { get; set; }
    }

    public static class Store
    {
        /// <summary>one lock over all live state</summary>
        public static readonly object Sync = new object();

        private static readonly ConcurrentDictionary<string, Tuple<string, string>> tokens = new ConcurrentDictionary<string, Tuple<string, string>>();
        private static int entrustNo = 10000000 + (int)(DateTime.Now.TimeOfDay.TotalSeconds * 10);

        public static string DataDir { get; private set; }
        public static JObject Config { get; private set; }
        public static JObject Trade { get; private set; }
        public static Dictionary<string, Account> Accounts { get; private set; }
        public static Dictionary<string, StockInfo> Stocks { get; private set; }
        public static Dictionary<string, AShare> AShares { get; private set; }
        public static Dictionary<string, FuturesInfo> Futures { get; private set; }
        public static List<AhPair> AhPairs { get; private set; }
        public static decimal FeeRate { get; private set; }
        public static decimal MinFee { get; private set; }

        public static void Load(string dataDir)
        {
            DataDir = dataDir;
            Config = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "config.json")));
            Trade = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "trade.json")));
            HashSet<string> shortable = new HashSet<string>(Trade["shortable"].Values<string>());
            Stocks = Market.MarketData.Stocks.ToDictionary(i => i.Code.Replace(".HK", string.Empty), i => new StockInfo
            {
                code = i.Code.Replace(".HK", string.Empty),
                name = i.Name,
                lot = i.Lot,
                shortable = shortable.Contains(i.Code.Replace(".HK", string.Empty))
            });
            // Keyed as the futures client writes a contract in its orders: root, space, yyMM ("HSI 2612").
            Futures = Market.MarketData.Futures.ToDictionary(i => i.Root + " " + i.Code.Substring(i.Root.Length), i => new FuturesInfo
            {
                symbol = i.Code,
                name = i.Alias,
                multiplier = (decimal)i.ContractSize,
                margin = (decimal)i.InitialMargin
            });
            AShares = Trade["aShares"].ToObject<List<AShare>>().ToDictionary(s => s.code);
            AhPairs = Trade["ahPairs"].ToObject<List<AhPair>>();
            FeeRate = Trade.Value<decimal>("feeRate");
            MinFee = Trade.Value<decimal>("minFee");
            JObject accounts = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "accounts.json")));
            Accounts = accounts["accounts"].ToObject<List<Account>>().ToDictionary(a => a.account);
            foreach (Account a in Accounts.Values)
            {
                // Futures positions name the contract root (HSI, MHI, HHI); they hold the current month's contract.
                a.futuresPositions.ForEach(p => p.Symbol = Futures.Keys.First(k => k.StartsWith(p.Symbol)));
                a.Enable = a.cash;
                a.FuturesFrozen = a.futuresPositions.Sum(p => Futures[p.Symbol].margin * p.Amount);
                a.FuturesEnable = a.futuresCash - a.FuturesFrozen;
                foreach (Holding h in a.positions)
                {
                    a.Holdings[h.stockCode] = new Holding { stockCode = h.stockCode, longQty = h.longQty, costValue = h.costValue };
                    a.PrevMarketValue += h.longQty * Prices.PrevClose(h.stockCode);
                }
            }
        }

        public static Account Find(string account)
        {
            return account != null && Accounts.TryGetValue(account, out Account a) ? a : null;
        }

        public static List<JObject> Channels => Config["channels"].Children<JObject>().ToList();

        /// <summary>
        /// Hands out a token of one kind (passport sid, trade, risk, oms, futures) for an account.
        /// </summary>
        public static string Issue(string kind, string account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = Tuple.Create(kind, account);
            return token;
        }

        /// <summary>
        /// The account a token of this kind was issued to, or null.
        /// </summary>
        public static Account ByToken(string kind, string token)
        {
            return token != null && tokens.TryGetValue(token, out Tuple<string, string> t) && t.Item1 == kind ? Find(t.Item2) : null;
        }

        public static int NextEntrustNo()
        {
            return System.Threading.Interlocked.Increment(ref entrustNo);
        }

        public static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        public static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static decimal Fee(decimal value)
        {
            return Math.Round(Math.Max(MinFee, value * FeeRate), 2);
        }
    }

    /// <summary>
    /// Prices as the market stand-ins quote them (Market/MarketData: the last trade now); A shares, which those do not
    /// quote, swing around their previous close (trade.json aShares) on a cycle of their own.
    /// </summary>
    public static class Prices
    {
        public static decimal PrevClose(string code)
        {
            Market.Instrument instrument = Market.MarketData.Find(code);
            if (instrument != null)
            {
                return (decimal)Market.MarketData.Stats(instrument).PreClose;
            }
            return Store.AShares.TryGetValue(code, out AShare a) ? a.prevClose : 0;
        }

        public static decimal Now(string code)
        {
            return At(code, Market.MarketData.Now);
        }

        /// <summary>
        /// Price at a Hong Kong time.
        /// </summary>
        public static decimal At(string code, DateTime hkt)
        {
            Market.Instrument instrument = Market.MarketData.Find(code);
            if (instrument != null)
            {
                return (decimal)Market.MarketData.PriceAt(instrument, Market.MarketData.TickOf(instrument, hkt));
            }
            decimal prev = PrevClose(code);
            int seed = code.Aggregate(7, (h, c) => h * 31 + c) & 0x7FFF;
            double swing = Store.Trade.Value<double>("aShareAmplitude") * Math.Sin(2 * Math.PI * hkt.TimeOfDay.TotalMinutes / (23 + seed % 29) + seed);
            return Math.Round(prev * (decimal)(1 + swing), 2);
        }

        /// <summary>
        /// Whether a price lies on the tick of its band in the market stand-ins (e.g. 15.02 for a stock at 10-20).
        /// </summary>
        public static bool OnTick(string code, decimal price)
        {
            Market.Instrument instrument = Market.MarketData.Find(code);
            decimal tick = (decimal)Market.MarketData.TickSize(instrument, (double)price);
            return price > 0 && price % tick == 0;
        }
    }
}
