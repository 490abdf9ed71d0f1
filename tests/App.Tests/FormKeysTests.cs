using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.App_Code.UI.Component.CmptOrder;
using VTradePro.FrmCommon;
using VTradePro.Global;
using VTradePro.UI.Component;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Keys and input boxes as a user meets them: Enter in a symbol search box, the trade password
    /// box, Enter in the trade window's order boxes, the shortcut page after another settings page.
    /// </summary>
    public class FormKeysTests
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_CHAR = 0x0102;
        private const int WM_LBUTTONDOWN = 0x0201;

        private static readonly SymbolInfo Hsbc = new SymbolInfo
        {
            Symbol = "00005.HK", Name = "汇丰控股", Pinyin = "huifengkonggu", PyInitials = "HFKG", LotSize = 400, SymbolType = new SymbolType { Code = 10000 }
        };

        private static readonly SymbolInfo Hkex = new SymbolInfo
        {
            Symbol = "00388.HK", Name = "香港交易所", Pinyin = "xianggangjiaoyisuo", PyInitials = "XGJYS", LotSize = 100, SymbolType = new SymbolType { Code = 10000 }
        };

        private class Symbols : ISymbolDataService
        {
            public IEnumerable<SymbolInfo> SymbolInfos => new[] { Hsbc, Hkex };
            public List<PriceUnitInfo> PriceUnitInfos { get; set; } = new List<PriceUnitInfo>();
            public Dictionary<string, string> putStockCodeDic { get; set; } = new Dictionary<string, string>();
            public List<ChannelInfo> channelInfos { get; set; } = new List<ChannelInfo>();
            public Dictionary<string, StrategyNoAccount> strategyNoAccountDic { get; set; } = new Dictionary<string, StrategyNoAccount>();
            public System.Threading.Tasks.Task<bool> SyncSymbolDataAsync() => System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// A key or a press reaches a control as the window system hands it over: through its own WndProc.
        /// </summary>
        private static void Send(Control control, int msg, int wParam, int lParam = 0)
        {
            var args = new object[] { Message.Create(control.Handle, msg, (IntPtr)wParam, (IntPtr)lParam) };
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, args);
        }

        /// <summary>
        /// The market services look up their servers at this node directory first (as in CompositionRootTests).
        /// </summary>
        private static void ServeNodeDirectory()
        {
            ConfigHelper.InitConfigService();
            CompositionRootTests.ServeNodeDirectory(new Uri(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL")));
        }

        [Fact]
        public void EnterWhileTheSuggestionsShowSearchesTheFirstOne()
        {
            using (var form = new NoBorderForm())
            {
                var search = new CmptSearchBar(form) { DataSource = new[] { Hsbc } };
                string searched = null;
                search.Search += (s, e) => searched = e.String;
                form.Show();
                Send(search.TextSearch, WM_KEYDOWN, (int)Keys.D5);
                search.TextSearch.Text = "00005";
                Send(search.TextSearch, WM_KEYDOWN, (int)Keys.Enter);
                Assert.Equal("00005.HK", searched);
            }
        }

        [Fact]
        public void TradePasswordShowsOnlyHowManyWereTyped()
        {
            using (var form = new FrmStockLogin())
            {
                var box = form.Controls.OfType<DefTextBox>().Single(t => t.PlaceHolder == "请输入交易密码");
                form.Show();
                Assert.Equal(form.Controls.OfType<DefTextBox>().Single(t => t.PlaceHolder == "请输入资金账号").Height, box.Height);
                Assert.Equal(Render(box, "Trade1234"), Render(box, "xyzuv5678"));
            }
        }

        private static string Render(Control box, string text)
        {
            box.Text = text;
            using (var bmp = new Bitmap(box.Width, box.Height))
            {
                box.DrawToBitmap(bmp, new Rectangle(Point.Empty, box.Size));
                return string.Join(",", Enumerable.Range(0, bmp.Width * bmp.Height).Select(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width).ToArgb()));
            }
        }

        [Fact]
        public void EnterInAnOrderBoxAsksToConfirmTheOrder()
        {
            using (var form = new NoBorderForm())
            using (var timer = new Timer { Interval = 50 })
            {
                ServeNodeDirectory();
                new CmptOrder_Stock(form, new Symbols(), new Clock(), s => null);
                form.Show();
                form.Controls.OfType<CmptSearchTextBox>().Single().Text = Hsbc.Symbol;
                var volumeAndPrice = form.Controls.OfType<CmptAddTextbox>().ToList();
                volumeAndPrice[0].Text = "400";
                volumeAndPrice[1].Text = "105.1";

                // The confirmation is modal: note its title and cancel it, so nothing is sent.
                string confirm = null;
                timer.Tick += (s, e) =>
                {
                    var msg = Application.OpenForms.OfType<FrmMsg>().FirstOrDefault();
                    if (msg != null)
                    {
                        confirm = msg.Desc;
                        msg.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                volumeAndPrice[0].Focus();
                Send(volumeAndPrice[0], WM_CHAR, '\r');
                Assert.Equal("下单确认", confirm);
            }
        }

        [Fact]
        public void OrderVolumeStepsByTheLotOfTheStockChangedTo()
        {
            using (var form = new NoBorderForm())
            {
                // After the stock changes from HSBC (lot 400) to HKEX (lot 100), the volume steps by 100.
                ServeNodeDirectory();
                HsMarket.Instance.basicDataCachDic[Hsbc.Symbol] = new HKStockInfo { Symbol = Hsbc.Symbol, LotSize = 400, SpreadLevel = 0.05m };
                HsMarket.Instance.basicDataCachDic[Hkex.Symbol] = new HKStockInfo { Symbol = Hkex.Symbol, LotSize = 100, SpreadLevel = 0.2m };
                new CmptOrder_Stock(form, new Symbols(), new Clock(), s => null);
                form.Show();
                form.Controls.OfType<CmptSearchTextBox>().Single().OnSearch(Hsbc.Symbol);
                AppEvent.OnStockChange(this, new StringEventArgs(Hkex.Symbol));
                var volume = form.Controls.OfType<CmptAddTextbox>().First();
                volume.OnAdd(null);
                Assert.Equal("200", volume.Text);
            }
        }

        [Fact]
        public void ShortcutPageGetsTheKeysBackFromAnotherPagesBox()
        {
            var provider = SessionJobsTests.Initialize();
            using (var form = provider.GetRequiredService<FrmSetting>())
            {
                form.Show();
                Application.DoEvents();
                Send(form, WM_LBUTTONDOWN, 1, (133 << 16) | 36);    // 交易设置: its ratio box comes with the next paint
                form.Refresh();
                var box = form.Controls.OfType<TextBox>().Single();
                box.Focus();
                Send(form, WM_LBUTTONDOWN, 1, (45 << 16) | 36);     // back to 快捷键, which reads its keys from the form
                Assert.False(box.Focused);
                Assert.True(form.Focused);
            }
        }

        [Fact]
        public void EachShortcutTabListsItsOwnKind()
        {
            var provider = SessionJobsTests.Initialize();
            ShortCuts.Start(typeof(DefForm).Assembly, typeof(Startup).Assembly);    // as Program.Main after the login
            using (var form = provider.GetRequiredService<FrmSetting>())
            {
                form.Show();
                Application.DoEvents();
                var page = Member(((System.Collections.IList)Member(Member(Member(form, "cmptSet"), "tabSet"), "Tabs"))[0], "Content");
                var tabs = ((DrwBtnGroup)Member(page, "btnGroupShortCuts")).Buttons;
                Assert.Equal(2, tabs.Count);
                foreach (var tab in tabs)
                {
                    tab.OnClick(EventArgs.Empty);
                    var rows = ((DrwTable<ShortCutObject>)Member(page, "tbShortCuts")).DataSource;
                    Assert.NotEmpty(rows);
                    Assert.All(rows, row => Assert.Equal(tab.Text, row.GroupName));
                }
            }
            ShortCuts.UnInstallHook();
        }

        private static object Member(object owner, string name)
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            var field = owner.GetType().GetField(name, any);
            return field != null ? field.GetValue(owner) : owner.GetType().GetProperty(name, any).GetValue(owner);
        }
    }
}
