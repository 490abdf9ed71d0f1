/*
 * Keeps subscriptions grouped by a string key, each key mapping to a pair of a private lock object
 * and a list. Every read or change of a key's list happens inside a lock on that key's object, so
 * the lists themselves need not be thread-safe. AddItem creates the pair on first use. GetListCopy
 * hands out a snapshot for iteration outside the lock. ClearList empties a list but keeps its key,
 * while RemoveKey drops the whole pair.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.SfMarket.SfMarketSubManage
{
    public class SfMarketSubManageServer
    {
        public ConcurrentDictionary<string, (object, List<SfSubscribe>)> _marketRequestRecordDic { get; set; }
        public SfMarketSubManageServer()
        {
            _marketRequestRecordDic = new ConcurrentDictionary<string, (object, List<SfSubscribe>)>();
        }
        public bool AddItem(string key, SfSubscribe item)
        {

            // Under contention GetOrAdd may run the factory twice, but only one tuple is stored
            // and returned, so all callers lock the same object and share one list.
            var kvValue = _marketRequestRecordDic.GetOrAdd(key, k => (new object(), new List<SfSubscribe>()));
            lock (kvValue.Item1)
            {
                // Duplicates are checked by subId within this key only: adding subId "a" twice
                // returns true, then false.
                var sData = kvValue.Item2.Where(a => a.subId.Equals(item.subId)).FirstOrDefault();
                if (sData == null)
                {
                    kvValue.Item2.Add(item);
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// 移除记录
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subId"></param>
        public bool RemoveItem(string key, string subId)
        {
            if (_marketRequestRecordDic.TryGetValue(key, out var listValue))
            {
                lock (listValue.Item1)
                {
                    var removeValue = listValue.Item2.Where(a => a.subId.Equals(subId)).FirstOrDefault();
                    // If no entry matches, removeValue is null and List.Remove finds nothing, so
                    // the method returns false.
                    return listValue.Item2.Remove(removeValue);
                }

            }
            return false;
        }
        /// <summary>
        /// 获取一个副本
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<SfSubscribe> GetListCopy(string key)
        {
            if (_marketRequestRecordDic.TryGetValue(key, out var listValue))
            {
                lock (listValue.Item1)
                {
                    // The copy is built under the lock so callers can iterate it while other
                    // threads add or remove.
                    return new List<SfSubscribe>(listValue.Item2);
                }
            }
            return new List<SfSubscribe>();

        }
        /// <summary>
        /// 清除记录
        /// </summary>
        /// <param name="key"></param>
        public void ClearList(string key)
        {
            if (_marketRequestRecordDic.TryGetValue(key, out var listValue))
            {
                lock (listValue.Item1)
                {
                    listValue.Item2.Clear();
                }
            }

        }
        public bool RemoveKey(string key)
        {
            // This takes no lock, so a thread already holding the removed list can still change
            // it, though the dictionary no longer reaches it.
            return _marketRequestRecordDic.TryRemove(key, out var aa);
        }
    }
}
