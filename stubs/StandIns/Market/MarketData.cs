// The market data behind the market-data stand-ins (H3/H4 stock quotes, H17 SF book, H18 futures, H7 dictionary):
// instruments, base prices, sessions and brokers from Data/market/market.json. A price moves around its base as a
// fixed function of time (one trade every 'interval' seconds, around the clock), so any past trade, bar or day can
// be computed again; books, broker queues, statistics, time-share and K-lines are derived from it.
// Times are the machine's local time, the clock the client reads (Hong Kong time on a machine in Hong Kong); sessions
// only decide which minutes a time-share chart shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIns.Market
{
    internal sealed class Instrument
    {
        public string Code, Name, Type, Pinyin, Initials, Root, Alias, Underlying;
        public int Lot, Interval;
        public double Base, Tick, ContractSize, InitialMargin, MaintenanceMargin;
        public long Shares;
        public bool IsFuture;
        public DateTime Expiry;
        public (TimeSpan Start, TimeSpan End)[] Sessions;
        public ulong Seed;
        public double[] Phase;
        public DayStats Day;
    }

    internal sealed class Trade
    {
        public long Id;
        public DateTime Time;
        public double Price;
        public long Qty;
        /// <summary>A = up-tick (bought at the ask), V = down-tick, O = unchanged.</summary>
        public string Side;
    }

    internal sealed class Bar
    {
        public DateTime Time;
        public double Open, High, Low, Close, PreClose, Turnover;
        public long Volume;
    }

    internal sealed class Level
    {
        public int Rank, Orders;
        public double Price;
        public long Qty;
        public int[] Brokers;
    }

    internal sealed class DayStats
    {
        public DateTime Date;
        public long FirstK, LastK;
        public double Open, High, Low, Last, PreClose, Turnover;
        public long Volume;
        public DayStats Copy() => (DayStats)MemberwiseClone();
    }

    internal static class MarketData
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>Trade k happens k * Interval wall-clock seconds after this.</summary>
        private static readonly DateTime Origin = new DateTime(1970, 1, 1);
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly double[] Periods = { 41 * 86400.0, 9.7 * 86400.0, 5.1 * 3600.0, 23 * 60.0 };
        private static readonly double[] Amps = { 0.06, 0.03, 0.012, 0.004 };
        private static readonly ConcurrentDictionary<string, Bar> dayBars = new ConcurrentDictionary<string, Bar>();

        public static List<Instrument> Stocks = new List<Instrument>();
        public static List<Instrument> Futures = new List<Instrument>();
        public static List<(int Code, string Name)> Brokers = new List<(int, string)>();
        /// <summary>How far (ms) the source time of a push lies before the push ("sourceLagMs", 0 when absent).</summary>
        public static long SourceLagMs;

        public static DateTime Now => DateTime.Now;
        public static long UnixMs(DateTime local) => (long)(local.ToUniversalTime() - UnixEpoch).TotalMilliseconds;

        public static void Load(string dataDir)
        {
            var root = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "market", "market.json")));
            SourceLagMs = (long?)root["sourceLagMs"] ?? 0;
            var stockSessions = ParseSessions(root["stockSessions"]);
            var futuresSessions = ParseSessions(root["futuresSessions"]);
            foreach (var s in root["stocks"])
            {
                Stocks.Add(Init(new Instrument
                {
                    Code = (string)s["code"], Name = (string)s["name"], Type = (string)s["type"], Lot = (int)s["lot"],
                    Base = (double)s["base"], Shares = (long)s["shares"], Interval = (int)s["interval"],
                    Pinyin = (string)s["pinyin"], Initials = (string)s["initials"], Sessions = stockSessions
                }));
            }
            // 当月与下月合约；当月合约过了最后交易日（月内倒数第二个工作日）即换到下一个月
            var month = new DateTime(Now.Year, Now.Month, 1);
            if (Now.Date > LastTradingDay(month))
            {
                month = month.AddMonths(1);
            }
            foreach (var f in root["futures"])
            {
                for (int m = 0; m < 2; m++)
                {
                    var expiry = LastTradingDay(month.AddMonths(m));
                    Futures.Add(Init(new Instrument
                    {
                        Root = (string)f["root"], Code = (string)f["root"] + expiry.ToString("yyMM", Inv),
                        Name = (string)f["name"] + expiry.ToString("yyMM", Inv), Alias = (string)f["alias"] + expiry.Month + "月",
                        Base = (double)f["base"], Tick = (double)f["tick"], ContractSize = (double)f["contractSize"],
                        InitialMargin = (double)f["initialMargin"], MaintenanceMargin = (double)f["maintenanceMargin"],
                        Interval = (int)f["interval"], Underlying = (string)f["underlying"], Lot = 1, Type = "11000",
                        IsFuture = true, Expiry = expiry, Sessions = futuresSessions
                    }));
                }
            }
            foreach (var b in root["brokers"])
            {
                Brokers.Add((int.Parse((string)b["code"], Inv), (string)b["name"]));
            }
        }

        private static Instrument Init(Instrument i)
        {
            ulong h = 14695981039346656037UL;
            foreach (char c in i.Code)
            {
                h = (h ^ c) * 1099511628211UL;
            }
            i.Seed = h;
            i.Phase = Enumerable.Range(0, 4).Select(n => Unit(Hash(h, (ulong)n)) * 2 * Math.PI).ToArray();
            return i;
        }

        private static (TimeSpan, TimeSpan)[] ParseSessions(JToken sessions)
        {
            return sessions.Select(s =>
            {
                var parts = ((string)s).Split('-');
                var start = TimeSpan.Parse(parts[0], Inv);
                var end = TimeSpan.Parse(parts[1], Inv);
                return (start, end <= start ? end.Add(TimeSpan.FromDays(1)) : end);
            }).ToArray();
        }

        private static DateTime LastTradingDay(DateTime month)
        {
            var day = month.AddMonths(1).AddDays(-1);
            for (int business = 0; ; day = day.AddDays(-1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && ++business == 2)
                {
                    return day;
                }
            }
        }

        /// <summary>
        /// Stocks by code with or without ".HK" and leading zeros; futures by contract code, with or without the space the
        /// futures trade client puts after the root ("HSI 2612"); case-insensitive.
        /// </summary>
        public static Instrument Find(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            code = code.Trim().Replace(" ", string.Empty).ToUpperInvariant();
            var future = Futures.FirstOrDefault(f => f.Code == code);
            if (future != null)
            {
                return future;
            }
            var digits = code.EndsWith(".HK") ? code.Substring(0, code.Length - 3) : code;
            return int.TryParse(digits, NumberStyles.None, Inv, out int n) ? Stocks.FirstOrDefault(s => s.Code == n.ToString("00000", Inv) + ".HK") : null;
        }

        #region prices and trades

        public static ulong Hash(ulong a, ulong b)
        {
            ulong z = a * 0x9E3779B97F4A7C15UL + b + 0x632BE59BD9B4E019UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        private static double Unit(ulong h) => (h >> 11) * (1.0 / (1UL << 53));

        /// <summary>
        /// HKEX spread table for stocks; a futures contract has one fixed tick.
        /// </summary>
        public static double TickSize(Instrument i, double price)
        {
            if (i.Tick > 0) return i.Tick;
            if (price < 0.25) return 0.001;
            if (price < 0.5) return 0.005;
            if (price < 10) return 0.01;
            if (price < 20) return 0.02;
            if (price < 100) return 0.05;
            if (price < 200) return 0.1;
            if (price < 500) return 0.2;
            if (price < 1000) return 0.5;
            if (price < 2000) return 1;
            if (price < 5000) return 2;
            return 5;
        }

        private static double Round(Instrument i, double price)
        {
            double tick = TickSize(i, price);
            return Math.Round(Math.Round(price / tick) * tick, 3);
        }

        public static double Up(Instrument i, double price) => Math.Round(price + TickSize(i, price), 3);

        public static double Down(Instrument i, double price) => Math.Round(price - TickSize(i, price - 1e-9), 3);

        /// <summary>
        /// Price of trade k (the trade at unix second k * Interval): slow and fast cycles around the base plus a little noise.
        /// </summary>
        public static double PriceAt(Instrument i, long k)
        {
            double t = k * (double)i.Interval, f = 0;
            for (int n = 0; n < Periods.Length; n++)
            {
                f += Amps[n] * Math.Sin(2 * Math.PI * t / Periods[n] + i.Phase[n]);
            }
            f += 0.001 * (Unit(Hash(i.Seed, (ulong)k)) * 2 - 1);
            return Round(i, i.Base * (1 + f));
        }

        public static long QtyAt(Instrument i, long k)
        {
            ulong h = Hash(i.Seed ^ 0x5BD1E995UL, (ulong)k);
            long lots = 1 + (long)(h % 10);
            return ((h >> 20) % 7 == 0 ? lots * 5 : lots) * i.Lot;
        }

        public static Trade TradeAt(Instrument i, long k)
        {
            double p = PriceAt(i, k), prev = PriceAt(i, k - 1);
            return new Trade { Id = k, Time = Origin.AddSeconds(k * (double)i.Interval), Price = p, Qty = QtyAt(i, k), Side = p > prev ? "A" : p < prev ? "V" : "O" };
        }

        /// <summary>The last trade at or before the time.</summary>
        public static long TickOf(Instrument i, DateTime time) => (long)Math.Floor((time - Origin).TotalSeconds / i.Interval);

        /// <summary>The first trade at or after the time.</summary>
        public static long FirstTickFrom(Instrument i, DateTime time) => (long)Math.Ceiling((time - Origin).TotalSeconds / i.Interval);

        public static double Turnover(Instrument i, double price, long qty) => price * qty * (i.IsFuture ? i.ContractSize : 1);

        /// <summary>
        /// The trades in [from, to], oldest first, at most max of the newest.
        /// </summary>
        public static List<Trade> Trades(Instrument i, DateTime from, DateTime to, int max)
        {
            long a = FirstTickFrom(i, from), b = TickOf(i, to);
            a = Math.Max(a, b - max + 1);
            var list = new List<Trade>();
            for (long k = a; k <= b; k++)
            {
                list.Add(TradeAt(i, k));
            }
            return list;
        }

        #endregion

        #region statistics and bars

        /// <summary>
        /// Today's (calendar day) open, high, low, last, volume and turnover up to now; kept up to date incrementally.
        /// </summary>
        public static DayStats Stats(Instrument i)
        {
            var now = Now;
            long k = TickOf(i, now);
            lock (i)
            {
                var d = i.Day;
                if (d == null || d.Date != now.Date)
                {
                    long k0 = FirstTickFrom(i, now.Date);
                    d = new DayStats { Date = now.Date, FirstK = k0, LastK = k0 - 1, Open = PriceAt(i, k0), High = double.MinValue, Low = double.MaxValue, PreClose = PriceAt(i, k0 - 1), Last = PriceAt(i, k0) };
                    i.Day = d;
                }
                for (long j = d.LastK + 1; j <= k; j++)
                {
                    double p = PriceAt(i, j);
                    long q = QtyAt(i, j);
                    d.High = Math.Max(d.High, p);
                    d.Low = Math.Min(d.Low, p);
                    d.Last = p;
                    d.Volume += q;
                    d.Turnover += Turnover(i, p, q);
                }
                d.LastK = Math.Max(d.LastK, k);
                return d.Copy();
            }
        }

        /// <summary>
        /// OHLC of the trades in [from, to); step &gt; 1 samples every step-th trade and scales the volume.
        /// </summary>
        public static Bar MakeBar(Instrument i, DateTime from, DateTime to, int step = 1)
        {
            long a = FirstTickFrom(i, from), b = FirstTickFrom(i, to) - 1;
            if (b < a)
            {
                return null;
            }
            var bar = new Bar { Time = from, Open = PriceAt(i, a), Close = PriceAt(i, b), PreClose = PriceAt(i, a - 1), High = double.MinValue, Low = double.MaxValue };
            for (long k = a; k <= b; k += step)
            {
                double p = PriceAt(i, k);
                long q = QtyAt(i, k) * Math.Min(step, b - k + 1);
                bar.High = Math.Max(bar.High, p);
                bar.Low = Math.Min(bar.Low, p);
                bar.Volume += q;
                bar.Turnover += Turnover(i, p, q);
            }
            bar.High = Math.Max(bar.High, bar.Close);
            bar.Low = Math.Min(bar.Low, bar.Close);
            return bar;
        }

        /// <summary>
        /// Day bar of a calendar day: today's from the statistics, past days sampled (about 300 points) and cached.
        /// </summary>
        public static Bar DayBar(Instrument i, DateTime date)
        {
            if (date >= Now.Date)
            {
                var s = Stats(i);
                return new Bar { Time = s.Date, Open = s.Open, High = Math.Max(s.High, s.Open), Low = Math.Min(s.Low, s.Open), Close = s.Last, PreClose = s.PreClose, Volume = s.Volume, Turnover = s.Turnover };
            }
            return dayBars.GetOrAdd(i.Code + date.ToString("yyyyMMdd", Inv), key => MakeBar(i, date, date.AddDays(1), Math.Max(1, 86400 / i.Interval / 300)));
        }

        /// <summary>
        /// Bars of 'minutes' (1440 = day, 10080 = week, 43200 = month) ending now, newest last: skips 'offset' newest, takes 'limit'.
        /// </summary>
        public static List<Bar> Bars(Instrument i, int minutes, int limit, int offset)
        {
            limit = Math.Max(1, Math.Min(limit <= 0 ? 200 : limit, 2000));
            offset = Math.Max(0, offset);
            var list = new List<Bar>();
            var now = Now;
            if (minutes < 1440)
            {
                var start = now.Date.AddMinutes(Math.Floor(now.TimeOfDay.TotalMinutes / minutes) * minutes).AddMinutes(-minutes * (double)(offset + limit - 1));
                for (int n = 0; n < limit; n++, start = start.AddMinutes(minutes))
                {
                    var end = start.AddMinutes(minutes);
                    var bar = MakeBar(i, start, end < now ? end : now.AddSeconds(1));
                    if (bar != null)
                    {
                        list.Add(bar);
                    }
                }
                return list;
            }
            var days = new List<Bar>();
            if (minutes == 1440)
            {
                for (int n = offset + limit - 1; n >= offset; n--)
                {
                    days.Add(DayBar(i, now.Date.AddDays(-n)));
                }
                return days;
            }
            // 周 K 与月 K 由日 K 合成
            Func<DateTime, DateTime> period = minutes == 10080 ? d => d.AddDays(-(((int)d.DayOfWeek + 6) % 7)) : (Func<DateTime, DateTime>)(d => new DateTime(d.Year, d.Month, 1));
            var first = period(now.Date);
            for (int n = 0; n < offset + limit - 1; n++)
            {
                first = period(first.AddDays(-1));
            }
            for (var d = first; d <= now.Date; d = d.AddDays(1))
            {
                var day = DayBar(i, d);
                var last = list.LastOrDefault();
                if (last == null || period(d) != last.Time)
                {
                    list.Add(new Bar { Time = period(d), Open = day.Open, High = day.High, Low = day.Low, Close = day.Close, PreClose = day.PreClose, Volume = day.Volume, Turnover = day.Turnover });
                }
                else
                {
                    last.High = Math.Max(last.High, day.High);
                    last.Low = Math.Min(last.Low, day.Low);
                    last.Close = day.Close;
                    last.Volume += day.Volume;
                    last.Turnover += day.Turnover;
                }
            }
            return list.Take(Math.Max(0, list.Count - offset)).ToList();
        }

        /// <summary>
        /// The trading day whose sessions are shown now: today once its first session has begun, else the day before.
        /// </summary>
        public static DateTime TradingDay(Instrument i)
        {
            var now = Now;
            return now.TimeOfDay >= i.Sessions[0].Start ? now.Date : now.Date.AddDays(-1);
        }

        /// <summary>
        /// One-minute bars of the trading day's sessions up to now (time = minute start), oldest first.
        /// </summary>
        public static List<Bar> TimeShare(Instrument i)
        {
            var day = TradingDay(i);
            var now = Now;
            var list = new List<Bar>();
            foreach (var (start, end) in i.Sessions)
            {
                for (var m = day.Add(start); m < day.Add(end) && m <= now; m = m.AddMinutes(1))
                {
                    var bar = MakeBar(i, m, m.AddMinutes(1) < now ? m.AddMinutes(1) : now.AddSeconds(1));
                    if (bar != null)
                    {
                        list.Add(bar);
                    }
                }
            }
            return list;
        }

        #endregion

        #region order book

        /// <summary>
        /// The book now: best bid at the last price after a down-tick (else one tick below), best ask one tick above;
        /// sizes, order counts and broker queues change every three seconds.
        /// </summary>
        public static (List<Level> Bids, List<Level> Asks) Book(Instrument i, int depth)
        {
            var now = Now;
            var last = TradeAt(i, TickOf(i, now));
            double bid = last.Side == "A" ? Down(i, last.Price) : last.Price;
            double ask = Up(i, bid);
            ulong bucket = (ulong)(UnixMs(now) / 3000);
            var bids = new List<Level>();
            var asks = new List<Level>();
            for (int r = 1; r <= depth; r++)
            {
                bids.Add(MakeLevel(i, r, 0, bid, bucket));
                asks.Add(MakeLevel(i, r, 1, ask, bucket));
                bid = Down(i, bid);
                ask = Up(i, ask);
            }
            return (bids, asks);
        }

        private static Level MakeLevel(Instrument i, int rank, int side, double price, ulong bucket)
        {
            ulong h = Hash(i.Seed + (ulong)(rank * 2 + side), bucket);
            int orders = 1 + (int)((h >> 16) % 12);
            var brokers = new int[Math.Min(orders, 4)];
            for (int n = 0; n < brokers.Length; n++)
            {
                brokers[n] = Brokers[(int)(Hash(h, (ulong)n) % (ulong)Brokers.Count)].Code;
            }
            return new Level { Rank = rank, Price = price, Orders = orders, Qty = i.Lot * (long)(1 + h % 30) * (1 + rank / 3), Brokers = brokers };
        }

        public static string BrokerName(int code) => Brokers.FirstOrDefault(b => b.Code == code).Name ?? "";

        #endregion

        public static string Px(double price) => price.ToString("0.000", Inv);
    }
}
