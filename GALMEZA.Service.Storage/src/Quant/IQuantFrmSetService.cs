/*
 * Declares a contract that keeps QuantWarnSet entries keyed by QuantType in a concurrent
 * dictionary, with add-or-update, an out-parameter lookup, a boolean check, and initialization by
 * account.
 */
using GALMEZA.Service.QuantModel;
using System.Collections.Concurrent;

namespace GALMEZA.Service.Storage.Quant
{
    public interface IQuantFrmSetService
    {
        ConcurrentDictionary<QuantType, QuantWarnSet> quantWarnSetDic { get; set; }
        void AddOrUpdateQuantWarnSet(QuantWarnSet quantWarnSet);
        bool CheckShowQuantWarnFrmByQuantType(QuantType quantType);
        bool GetQuantWarnSetByQuantType(QuantType quantType, out QuantWarnSet quantWarnSet);
        void InitData(string account);
    }
}
