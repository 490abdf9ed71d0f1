/*
 * Shows the user's self-selected stocks as a headerless, scrollable table and keeps each row's
 * latest price current from Hong Kong trade messages. The constructor binds the table to the
 * shared self-selected dictionary, hooks mouse and list-change events, and subscribes three
 * message types for every listed symbol. Each list change resubscribes with the current symbols.
 * Incoming trades write NewestPrice into the shared StockInfo objects and redraw the table, and
 * clicking a row, when Enable is set, sends its symbol to the owning form's search. Dispose
 * detaches the change handler and drops the subscriptions.
 */
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VTradePro.FrmFutures;
using UI.Style.Common;

namespace VTradePro.UI.Component
{
    /// <summary>
    /// 自选工具
    /// </summary>
    internal class CmptSelfSelectTool : AModule, IDisposable
    {
        /// <summary>
        /// Gates row clicks: while false, clicking a row does nothing.
        /// </summary>
        public bool Enable;
        private IMarketMsg market;
        private static readonly object _lock = new object();

        public int Count => tbSelfSelect.DataSource.Count();

        /// <summary>
        /// Static, so every instance shares one reference, and each constructor reassigns it from
        /// CurrentInfo.
        /// </summary>
        private static Dictionary<string, StockInfo> dicSelfSelected;
        private DrwTable<KeyValuePair<string, StockInfo>> tbSelfSelect;//新套用表格
        public static int StaticRowHeigth = 36;
        private class SelfSelectToolModel
        {
            public string Symbol;
            public decimal ChangePrice;
            public decimal ChangePercent;
        }

        private Font Font;
        private Font BigFont;

        //tos行情回报
        private ISubscribeCert tosSubscribeResult;
        private ISubscribeCert tosAfSubscribeResult;
        private ISubscribeCert tosBfSubscribeResult;

        public CmptSelfSelectTool(Control control) : base(control)
        {
            this.market = HsMarket.Instance;
            Font = Style.Font10;
            BigFont = Style.Font12Bold;

            // The table shows this same dictionary. ReceiveTos writes prices into its StockInfo
            // values, which must be a reference type for that assignment to compile, so updates
            // show on the next draw without copying.
            dicSelfSelected = CurrentInfo.Instance.SelfSelectedStock;
            tbSelfSelect = new DrwTable<KeyValuePair<string, StockInfo>>(Control)
            {
                IsHaveHeader = false,
                RowHeight = StaticRowHeigth,
                DataSource = dicSelfSelected,
                CustomDrawRow = CustomStockRow,
            };
            tbSelfSelect.CustomMouseEnterRowBg = Style.TableCustomMouseEnterRowBg;
            tbSelfSelect.CellMouseClick += TbSelfSelectList_CellMouseClick;
            tbSelfSelect.SetScrollBar(true);
            control.MouseLeave += CmptTos_MouseLeave;
            control.MouseEnter += CmptTos_MouseEnter;
            CurrentInfo.SelfSelectedStockChange += SelfSelectedStockChange;

            this.SubTos();
        }

        /// <summary>
        /// Each call passes back the previous certificate for its message type and keeps the
        /// returned one, so the three fields hold the certificates that Dispose later releases.
        /// </summary>
        private void SubTos()
        {
            // Symbols go to the market service as one comma-separated string, for example
            // "00700,00005".
            var symbols = string.Join(",", dicSelfSelected.Keys.ToArray());
            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOS, tosSubscribeResult);
            tosAfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchAf, tosAfSubscribeResult);
            tosBfSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbols, MsgType.TOSBatchBf, tosBfSubscribeResult);
        }

        private void SelfSelectedStockChange(object sender, EventArgs e)
        {
            this.SubTos();
        }
        /// <summary>
        /// The scroll bar is shown only while the pointer is over the control. ResetTable runs
        /// after each change so the layout matches.
        /// </summary>
        private void CmptTos_MouseEnter(object sender, EventArgs e)
        {

            tbSelfSelect.ShowScrollBar = true;
            tbSelfSelect.ResetTable();
        }
        private void CmptTos_MouseLeave(object sender, EventArgs e)
        {
            tbSelfSelect.ShowScrollBar = false;
            tbSelfSelect.ResetTable();
        }
        /// <summary>
        /// The owner is tested against four form types, and each match awaits that form's search
        /// with the row's key. If none matches, the form is still hidden. Hide runs only after any
        /// awaited search finishes.
        /// </summary>
        private async void TbSelfSelectList_CellMouseClick(object sender, TableCellMouseClickEventArgs<KeyValuePair<string, StockInfo>> e)
        {
            if (!Enable) { return; }
            var frm = Control.FindForm();
            var frmOwner = frm.Owner;
            if (frmOwner is FrmTos)
            {
                await (frmOwner as FrmTos).SearchAsync(e.Element.Key, true);
            }
            if (frmOwner is FrmTosFutures)
            {
                await (frmOwner as FrmTosFutures).SearchAsync(e.Element.Key, true);
            }
            if (frmOwner is FrmStock.FrmL2)
            {
                await (frmOwner as FrmStock.FrmL2).SearchAsync(e.Element.Key, true);
            }
            if (frmOwner is FrmL2Futures)
            {
                await (frmOwner as FrmL2Futures).SearchAsync(e.Element.Key, true);
            }
            frm.Hide();
        }

        /// <summary>
        /// obj must be a list of Tos and obj2 the symbol. Each trade overwrites NewestPrice, so the
        /// last item in the list sets the final price. The table is redrawn once per trade. Symbols
        /// no longer in the dictionary are ignored.
        /// </summary>
        public void ReceiveTos(Object obj, Object obj2)
        {
            var symbol = obj2 as string;
            var ts = obj as List<Tos>;
            foreach (var t in ts)
            {
                if (dicSelfSelected != null && dicSelfSelected.ContainsKey(symbol))
                {
                    // decimal.Parse uses the current culture and throws on text it cannot parse,
                    // which stops processing the rest of the batch.
                    dicSelfSelected[symbol].NewestPrice = decimal.Parse(t.Price);
                    tbSelfSelect.ResetAll();
                }
            }
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            tbSelfSelect.Draw(g, rect);
        }

        /// <summary>
        /// Returns false without drawing when the row's StockInfo is null, otherwise draws and
        /// returns true. On the change line, the '+' prefix is added unless the price is below the
        /// previous close. The change amount and percent are taken from StockInfo as stored, not
        /// recomputed.
        /// </summary>
        private bool CustomStockRow(int index, KeyValuePair<string, StockInfo> dicStock, bool isSelected, bool isMouseEnter, RectangleF rect, Graphics g)
        {
            var stkInfo = dicStock.Value;
            if (stkInfo == null)
            {
                return false;
            }
            using (var preCloseBrush = new SolidBrush(Style.CmptHeaderFore))
            {
                using (var foreBrush = new SolidBrush(Style.CmptHeaderFore))
                {
                    using (var dieBrush = new SolidBrush(Style.ColorGreenDie))
                    {
                        using (var zhangBrush = new SolidBrush(Style.ColorRedZhang))
                        {
                            float paddingLeft = 8; //文本和右边框的间距
                            float otherLeft = rect.Left + paddingLeft; //右边控件的x
                            float otherWidth = rect.Width - paddingLeft * 2; //右边控件的宽度
                            // Splits the row roughly 62.8% and 37.2%, which together fill its
                            // height. With the default 36 px row, that gives about 22.6 px for
                            // name and price and 13.4 px for code and change.
                            float topHeigth = rect.Height * 0.627907f; //上行区域的高度
                            float bottomHeigth = rect.Height * 0.37209302f; //下行区域的高度
                            var topRect = new RectangleF(otherLeft, rect.Top, otherWidth, topHeigth); //上行区域
                            var bottomRect = new RectangleF(otherLeft, rect.Top + topHeigth, otherWidth, bottomHeigth); //下行区域
                            //画表头文字
                            g.DrawString(dicStock.Value.Name, BigFont, foreBrush, topRect, StringFormats.MiddleLeft);
                            //填充涨跌颜色
                            Brush brush = stkInfo.PreClose == stkInfo.NewestPrice ? preCloseBrush : dieBrush;
                            // The price colour is neutral when the price equals the previous
                            // close, green when it is below, and red when it is above.
                            if (stkInfo.NewestPrice > stkInfo.PreClose)
                            {
                                brush = zhangBrush;
                            }
                            //当前价格
                            string stockNewestPrice = dicStock.Value.NewestPrice.ToString("0.000");
                            //当前价格的绘美航区域
                            var priceSize = g.MeasureString(dicStock.Value.Name, BigFont);
                            // priceSize holds the width of the name and nameSize the width of the
                            // formatted price, despite their names.
                            var nameSize = g.MeasureString(stockNewestPrice, BigFont);
                            //如果股票名称和股票价格会遮挡，则给股票最新价格加背景色
                            if (priceSize.Width + nameSize.Width + 8 >= topRect.Width)
                            {
                                // When name plus price plus an 8 px gap would not fit, a box the
                                // width of the price is filled at the right edge. It uses the
                                // hover or selection colour, or the form background otherwise, so
                                // the price is drawn over a clean patch instead of over the name
                                // text.
                                RectangleF bgRect = new RectangleF(topRect.Right - nameSize.Width - 8, topRect.Top + 2, nameSize.Width, topRect.Height - 3);
                                using (var selectColor = (isSelected || isMouseEnter) ? new SolidBrush(Style.Color_23325A) : new SolidBrush(Style.FrmBack))
                                {
                                    g.FillRectangle(selectColor, bgRect);
                                }
                                g.DrawString(stockNewestPrice, BigFont, brush, topRect, StringFormats.MiddleRight);
                            }
                            else
                            {
                                g.DrawString(stockNewestPrice, BigFont, brush, topRect, StringFormats.MiddleRight);
                            }
                            //绘制股票代码
                            g.DrawString(dicStock.Key, Font, preCloseBrush, bottomRect, StringFormats.MiddleLeft);
                            //绘制股票涨跌额和涨跌幅
                            g.DrawString($"{(stkInfo.NewestPrice - stkInfo.PreClose < 0 ? "" : "+")}{stkInfo.ChangePrice:0.0##}  {stkInfo.ChangePercent:F2}", Font, brush, bottomRect, StringFormats.MiddleRight);

                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The change event is static, so without this unsubscription CurrentInfo would keep this
        /// instance alive and keep resubscribing it.
        /// </summary>
        public void Dispose()
        {
            CurrentInfo.SelfSelectedStockChange -= SelfSelectedStockChange;
            market.UnsubscribMsg(tosSubscribeResult);
            market.UnsubscribMsg(tosAfSubscribeResult);
            market.UnsubscribMsg(tosBfSubscribeResult);
        }
    }
}
