using GALMEZA.UI.ViewModel;
using Xunit;

namespace App.Tests
{
    public class ServiceRulesTests
    {
        [Fact]
        public void BuyTriggerOnTheTickWithTrailingZerosKeepsItsPrice()
        {
            // 20000.0 (a typed price or cost plus spread keeps the scale) is on a tick of 1, so the buy trigger stays 20000.
            var order = new TakeProfitStopLoss { BuyOrSell = "买", CommodityTickSize = 1, TriggerPrice = 20000.0m };

            Assert.Equal(20000m, decimal.Parse(order.TriggerPriceString));
        }
    }
}
