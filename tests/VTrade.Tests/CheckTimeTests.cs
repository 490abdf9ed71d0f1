using System;
using GALMEZA.Common;
using GALMEZA.Service.Model;
using Xunit;

namespace VTrade.Tests
{
    public class CheckTimeTests
    {
        [Fact]
        public void LimitOrdersGoAtAnyTimeWhileAuctionOrdersOnlyInTheAuctionSessions()
        {
            // The L2 panel's Ctrl+B/Ctrl+S ask with OrderType.Limited; its auction shortcuts with the two auction types.
            Assert.True(CheckTime.CheckTradeTimeByOrderType(OrderType.Limited));
            var now = DateTime.Now;
            bool auction = (now.Hour == 9 && now.Minute < 30) || ((now.Hour == 12 || now.Hour == 16) && now.Minute < 10);
            Assert.Equal(auction, CheckTime.CheckTradeTimeByOrderType(OrderType.Bidding));
            Assert.Equal(auction, CheckTime.CheckTradeTimeByOrderType(OrderType.BiddingAndLimited));
        }
    }
}
