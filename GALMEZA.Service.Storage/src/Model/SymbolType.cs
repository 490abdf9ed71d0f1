/*
 * Describes one instrument type. ToString returns Name, so a SymbolType shown as text appears as
 * its name.
 */
using GALMEZA.Service.Storage.Dict;

namespace GALMEZA.Service.Storage.Model
{
    public class SymbolType
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public string Market { get; set; }
        public ETradeChannel TradeChannel { get; set; }

        public string Icon { get; set; }


        public override string ToString()
        {
            return Name;
        }
    }
}
