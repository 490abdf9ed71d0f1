/*
 * Tracks subscribed symbols for each notify message type in a concurrent dictionary. Add merges
 * symbols into a type's list and Remove deletes them. Each returns whether the type already had an
 * entry.
 */
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    /// <summary>
    /// 订阅管理者2
    /// </summary>
    public class SubscribeManager2
    {
        //key命令类型，value订阅品种list
        public ConcurrentDictionary<NotifyMsgType, List<string>> subscribeSymbols { get; set; }
        public SubscribeManager2() : base()
        {
            subscribeSymbols = new ConcurrentDictionary<NotifyMsgType, List<string>>();
        }

        /// <summary>
        /// Merging skips duplicates and empty strings, but a first Add for a type stores the array
        /// as given. Example: existing [A] plus Add [A, B, ""] gives [A, B], while a first Add [A,
        /// A] stores [A, A].
        /// </summary>
        public bool Add(NotifyMsgType msgType, string[] symbols)
        {
            var ret = subscribeSymbols.TryGetValue(msgType, out var newSymbols);
            if (ret)
            {
                foreach (var item in symbols)
                {
                    if (!newSymbols.Contains(item) && !string.IsNullOrEmpty(item))
                    {
                        newSymbols.Add(item);
                    }
                }
                // The list is changed in place, so this writes the same instance back.
                subscribeSymbols.AddOrUpdate(msgType, newSymbols, (a, b) => { return newSymbols; });
            }
            else
            {
                newSymbols = symbols.ToList();
                subscribeSymbols.TryAdd(msgType, newSymbols);
            }
            return ret;


        }
        /// <summary>
        /// Returns false and changes nothing when the type has no entry. A list emptied here stays
        /// in the dictionary, and List.Remove drops only the first copy of a duplicated symbol.
        /// </summary>
        public bool Remove(NotifyMsgType msgType, string[] symbols)
        {

            var ret = subscribeSymbols.TryGetValue(msgType, out var newSymbols);
            if (ret)
            {
                foreach (var item in symbols)
                {
                    if (newSymbols.Contains(item))
                    {
                        newSymbols.Remove(item);
                    }
                }
                subscribeSymbols.AddOrUpdate(msgType, newSymbols, (a, b) => { return newSymbols; });
            }
            return ret;
        }
    }
}
