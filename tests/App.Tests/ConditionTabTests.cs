using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
using VTradePro.UI.Component;
using Xunit;

namespace App.Tests
{
    public class ConditionTabTests
    {
        [Fact]
        public void TradeInfoConditionTabListsAStoredConditionOrderAndSwitchesItOn()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // A pending condition order from an earlier start: it comes back switched off.
                var order = StoreOrder();

                OnConditionTab(position => Click(position, 173, 128));  // 启用 on its row
                Assert.True(CodTrade.Instance.ConditionOrders.Single(o => o.OrderNo == order.OrderNo).IsStart);
            });
        }

        [Fact]
        public void DeletingAConditionOrderPlacedInThisRunStopsWatchingIt()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // Placed from 工具箱 → 条件单 before 交易信息 opens: stored, switched on and watched.
                var order = StoreOrder();
                order.IsCreate = order.IsStart = true;
                CodTrade.Instance.ConditionOrders.Add(order);

                OnConditionTab(position => Click(position, 229, 128));  // the delete column of its row
                Assert.DoesNotContain(order, CodTrade.Instance.ConditionOrders);
            });
        }

        /// <summary>
        /// The only stored condition order of account T18; its size condition is never met, so it does not fire.
        /// </summary>
        private static StockOrder StoreOrder()
        {
            UserPrm.SysLoginAccount = "T18";
            SqliteStorage.Instance.GetStockOrders("T18").ToList().ForEach(o => SqliteStorage.Instance.DelStockOrder(o.OrderNo));
            var order = new StockOrder { OrderType = "条件单", StockCode = "00700.HK", BuyOrSell = "买", Level = 1, ConditionStockNum = int.MaxValue, Price = 500, StockNum = 100 };
            SqliteStorage.Instance.AddStockOrder(order, "T18");
            return order;
        }

        /// <summary>
        /// Opens 交易信息 as the program builds it, shows its 条件单 tab and does what is given there.
        /// </summary>
        private static void OnConditionTab(System.Action<FrmPosition> act)
        {
            var provider = SessionJobsTests.Initialize();
            SessionJobsTests.LogInToHk();
            using (var position = provider.GetRequiredService<FrmPosition>())
            {
                position.Show();
                position.Refresh();
                Click(position, 618, 74);  // the 条件单 tab
                position.Refresh();
                act(position);
            }
        }

        private static void Click(Form form, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }
    }
}
