/*
 * Carries a symbol search result. IsFind is true exactly when detail information was supplied for
 * the symbol.
 */
using GALMEZA.Service.Storage;

namespace VTradePro.App_Code.UI.Component
{
    public class SearchEventArgs
    {
        public string Symbol { get; }
        public bool IsFind { get; }
        public SymbolInfo Detail { get; }
        public SearchEventArgs(string symbol, SymbolInfo info)
        {
            Symbol = symbol;
            Detail = info;
            IsFind = info != null;
        }
    }

}
