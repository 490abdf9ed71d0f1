/*
 * Wraps a broker-queue table in a collapsible accordion for the L2 stock panel. Broker data is
 * handed in as a dictionary whose "A" and "B" lists feed the ask and bid sides of the inner
 * CmptBroker, and each change repaints. The accordion starts collapsed at a 20-pixel title.
 * Toggling it raises shrinkEvent and switches Height between the title height and 200, and Draw
 * then uses the accordion's height when drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.Service.Storage;
using GALMEZA.Service.UserInfo;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using VTradePro.UI.Component;
using GALMEZA.UI.ViewModel;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Model;
using static GALMEZA.UI.ViewModel.ModelEnum;
using VTradePro.Global;
using UI.Style.Common;
using GALMEZA.Service.VTrade.Memory;
using GALMEZA.Service.VTrade;
using Grpc.Core;
using System.Runtime.CompilerServices;
using VTradePro.App_Code.UI.Component.OrderTextBox;
using GALMEZA.Service.Market.StockMarket.MarketCache;
using GALMEZA.Service.DataExport;
using VTradeUpdater;

namespace VTradePro.App_Code.UI.Component.CmptL2.CmptStock
{
    public class CmptL2Broker : AModule
    {
        private DrwAccordion acdnBroker;
        private CmptBroker cmptBroker;
        public string currentSymbol { get; set; }
        public int Height { get; set; }

        private object brokerDataObj; 
        public object BrokerDataObj
        {
            get => brokerDataObj;
            set
            {
                // This is a reference comparison, so assigning the same dictionary again skips the
                // rebind and repaint. A missing "A" or "B" key leaves that side's previous list in
                // place.
                if (brokerDataObj != value)
                {
                    brokerDataObj = value;
                    Dictionary<string, List<Broker>> brokerData = brokerDataObj as Dictionary<string, List<Broker>>;
                    if (brokerData.ContainsKey("A"))
                    {
                        cmptBroker.AskSource = brokerData["A"];
                    }
                    if (brokerData.ContainsKey("B"))
                    {
                        cmptBroker.BidSource = brokerData["B"];
                    }
                    Invalidate();
                }
            }
        }
        private Control control { get; set; }
        public CmptL2Broker(Control L2control) : base(L2control)
        {
            this.control = L2control;

            InitBroker();
        }
        public void UpdataL2Style(List<Color> CrItemBg,Color tbForeColor)
        {
            
            cmptBroker.tbBid.ForeColor = cmptBroker.tbAsk.ForeColor = tbForeColor;
            this.cmptBroker.tbBid.CustomItemBackColor = this.cmptBroker.tbAsk.CustomItemBackColor = new Func<int, Broker, Color>((idx, broker) =>
            {
                // Row colour cycles through the palette by broker level: with three colours, level
                // 1 uses index 0 and level 5 uses (5-1)%3 = 1.
                return CrItemBg[(broker.Level - 1) % CrItemBg.Count];
            });
        }
        private void InitBroker()
        {
            acdnBroker = new DrwAccordion(control);
            acdnBroker.TitleHeight = Height = 20;
            acdnBroker.Font = FontCommon.TextFont;
            acdnBroker.TitleBgColor = ColorCommon.CrTableNameBack;
            acdnBroker.ForeColor = FontColorCommon.CrTableTitle2;
            acdnBroker.IsSupportShrink = true;
            acdnBroker.IsShrink = true;
            acdnBroker.Height = acdnBroker.TitleHeight;
            // The callback receives the current state and returns the new one. With isShrink true,
            // shrinks is false, so the height becomes 200 and the accordion expands; with isShrink
            // false it collapses back to TitleHeight. shrinkEvent is raised before the height
            // changes and carries the old state.
            acdnBroker.CustomShrink = (isShrink) =>
            {
                shrinkEvent.Invoke(isShrink,null);
                bool shrinks = !isShrink;
                acdnBroker.Height =Height = shrinks ? acdnBroker.TitleHeight : 200;
                return shrinks;
            };
            acdnBroker.CustomTitle = (g, rect) =>
            {
                // The title is split in half for the two captions: for a 300-wide rect the buy
                // caption starts at X+7 with width 150, and the sell caption starts at X+150 with
                // width 150.
                int TableHalfWidth = (rect.Width) / 2;
                System.Drawing.Rectangle rectAcdnBuyBrokerByL2 = rect;
                rectAcdnBuyBrokerByL2.X = rect.X + 7;
                rectAcdnBuyBrokerByL2.Width = TableHalfWidth;
                rect.X = rect.X + TableHalfWidth;
                rect.Width = rect.Width - TableHalfWidth;
                // TabbarFont2 is the shared style font, so it is not disposed here.
                g.DrawString("买盘经纪", FontCommon.TabbarFont2, BrushCommon.TableTitleBrush1, rectAcdnBuyBrokerByL2, StringFormats.TopLeft);
                g.DrawString("卖盘经纪", FontCommon.TabbarFont2, BrushCommon.TableTitleBrush1, rect, StringFormats.TopLeft);
            };

            cmptBroker = new CmptBroker(control);
            acdnBroker.ModContent = cmptBroker;
        }
        public event EventHandler shrinkEvent;
        public override void Draw(Graphics g, System.Drawing.Rectangle rect)
        {
            
            // The height comes from the accordion rather than the caller, so while collapsed the
            // module occupies only the title strip.
            rect.Height = acdnBroker.Height;
            acdnBroker.Draw(g, rect);
        }
    }

    
}
