/*
 * Renders a panel with two states: a cover showing the previous year and a button, and, once that
 * button is clicked, one of several text pages built from an AnnualBillM. InitAnnualBillShowStr
 * fills annualBillDic with pages keyed 1 to 4. Draw looks up the page for showPage and, while the
 * bill is open, rebuilds the chevron hit area on every paint. The host control's MouseClick tests
 * that area to step showPage forward and wrap back to 1. Each page line marks highlighted values
 * with '_' separators, and Draw splits on them when it lays out a row.
 */
using GALMEZA.Service.ProOmsMiddle.Model.AnnualBill;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace VTradePro.App_Code.UI.Component
{
    /// <summary>
    /// Draws a cover with a button, then content pages 1 to maxPage-1, which a click on the chevron
    /// cycles through.
    /// </summary>
    public class CmptAnnualBill : AModule
    {
        /// <summary>
        /// The visible 20x20 box the chevron is drawn in. Draw recomputes it on each open paint,
        /// and only drawing reads it.
        /// </summary>
        private Rectangle changePageRct { get; set; }
        /// <summary>
        /// Draw rebuilds this on every paint of an open bill, so it follows the latest drawn area.
        /// The click handler tests host mouse coordinates against it.
        /// </summary>
        public Rectangle clickChangePageRct { get; set; }
        /// <summary>
        /// Created once in the constructor. Only the cover paints it, at a fixed 60,346 box of
        /// 630x88, and its Click opens the bill.
        /// </summary>
        public DrwButton btnLogin { get; }

        /// <summary>
        /// The host control whose MouseClick drives page changes. The same control is passed to the
        /// base class and to the button.
        /// </summary>
        Control control;
        /// <summary>
        /// showPage is the key looked up in annualBillDic. maxPage 5 gives four content pages,
        /// matching the four entries InitAnnualBillShowStr adds. Raising maxPage without adding
        /// pages would make some pages draw only the chevron.
        /// </summary>
        private int showPage = 1,maxPage = 5;
        /// <summary>
        /// False shows the cover. The button click sets it to true, and nothing in this class sets
        /// it back.
        /// </summary>
        private bool openAnnualBill;
        /// <summary>
        /// Holds each page's lines. Entry 0 is the title and the last entry is the closing line,
        /// with body rows in between.
        /// </summary>
        private Dictionary<int, List<string>> annualBillDic = new Dictionary<int, List<string>>();
        /// <summary>
        /// Four-digit year string fixed at construction. It is used in the cover text and in each
        /// page title.
        /// </summary>
        String year;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="control"></param>
        public CmptAnnualBill(Control control) : base(control)
        {
            this.control = control;
            // Attached for the lifetime of the component. No code here detaches it.
            this.control.MouseClick += Control_MouseClick;
            btnLogin = new DrwButton(control)
            {
                Text = "点击查看我的年度账单",
            };
            // Chained assignments give the normal, hovered and focused states the same font and
            // text colour.
            btnLogin.FocusedFont = btnLogin.MouseEnteredFont = btnLogin.Font = FontCommon.TextFontMaxBold;
            btnLogin.FocusedFrColor = btnLogin.MouseEnteredFrColor = btnLogin.ForeColor = Color.White;
            btnLogin.BackColor = btnLogin.MouseEnteredBgColor = ColorTranslator.FromHtml("#E5C195");
            // The handler runs synchronously. It only flips a flag and repaints.
            btnLogin.Click += BtnOpenAnnualBill_ClickAsync;
            DateTime dateTime = DateTime.Now;
            // Subtracting one year from the local current time before formatting gives the
            // previous calendar year.
            dateTime = dateTime.AddYears(-1);
            // The bill covers the year before the current one.
            year = dateTime.ToString("yyyy");

        }

        /// <summary>
        /// Switches Draw from the cover to page showPage. Before opening, the chevron hit area is
        /// empty, so showPage is still 1 here.
        /// </summary>
        private void BtnOpenAnnualBill_ClickAsync(object sender, EventArgs e)
        {
            openAnnualBill = true;
            // Requests a repaint so that Draw picks up the new state.
            Invalidate();

        }

        /// <summary>
        /// Runs on every click on the host, including clicks on the cover, where the empty hit area
        /// makes it a no-op.
        /// </summary>
        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // clickChangePageRct stays empty until a content page has been drawn, so clicks before
            // that do nothing.
            if (clickChangePageRct.Contains(e.Location))
            {
                // With maxPage 5, pages run 1 to 4, and a click on page 4 goes back to 1.
                if (maxPage - 1 > showPage)
                {
                    showPage++;
                    Invalidate();
                }
                else
                {
                    showPage = 1;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Builds the text of pages 1 to 4. It also rewrites the date fields and YearAvgProfitRate
        /// on the model that is passed in.
        /// </summary>
        public void InitAnnualBillShowStr(AnnualBillM annualBillM)
        {
            try
            {
                // A null model returns before annualBillDic is cleared, so pages from an earlier
                // call stay in place.
                if (annualBillM == null)
                    return;

                // Date fields are rewritten in place on the caller's model through GetDateForMat.
                annualBillM.DayFirstMaxLossDate = GetDateForMat(annualBillM.DayFirstMaxLossDate);
                annualBillM.DayFirstMaxProfitDate = GetDateForMat(annualBillM.DayFirstMaxProfitDate);
                annualBillM.DayMaxBalanceDate = GetDateForMat(annualBillM.DayMaxBalanceDate);
                annualBillM.DayMaxLossDate = GetDateForMat(annualBillM.DayMaxLossDate);
                annualBillM.DayMaxProfitDate = GetDateForMat(annualBillM.DayMaxProfitDate);
                annualBillM.DayMaxProfitRateDate = GetDateForMat(annualBillM.DayMaxProfitRateDate);
                annualBillM.DayMaxTradeCountDate = GetDateForMat(annualBillM.DayMaxTradeCountDate);
                annualBillM.OneTradeMaxProfitDate = GetDateForMat(annualBillM.OneTradeMaxProfitDate);
                // Without closed trades the model's own rate is kept. Otherwise, 37 winners out of
                // 120 gives 0.3083, which is shown as 30.83%.
                if (annualBillM.CloseTradeCount != 0)
                {
                    // Both operands are cast to decimal so the division is not integer division,
                    // which would give 0 for any ratio below 1.
                    annualBillM.YearAvgProfitRate = Math.Round((decimal)annualBillM.ProfitUpTradeCount / (decimal)annualBillM.CloseTradeCount, 4);
                }

                // Clearing first lets the method be called again. Without it, Dictionary.Add would
                // throw on the existing page keys.
                annualBillDic.Clear();

                // In each page the first entry is the title and the last is the closing line. '_'
                // marks off highlighted parts: "a_12_b" draws a and b in white and 12 in gold.
                var messages = new List<string>();
                // Page 1 ends up with six entries, so Draw shows the middle four as body rows.
                int page = 1;
                var message = $"记录了你与市场的共同成长";
                messages.Add(message);
                message = $"全年你交易了_{annualBillM.DayCount}_天";
                messages.Add(message);
                message = $"总共交易了_{annualBillM.TradeCount}_笔，平均每天交易_{annualBillM.AvgDayTradeCount}_笔";
                messages.Add(message);
                message = $"总盈亏为_{annualBillM.AllProfit}_HKD";
                messages.Add(message);
                // The stored rate is a fraction, so 100 times 0.3083 rounded to two places prints
                // as 30.83.
                message = $"全年平均胜率_{Math.Round(100 * annualBillM.YearAvgProfitRate, 2)}%";
                messages.Add(message);
                message = $"这些数字，不只是记录，更是对你努力和坚韧的最好见证。";
                messages.Add(message);

                annualBillDic.Add(page, messages);

                messages = new List<string>();
                page = 2;
                message = $"你的回报之星";
                messages.Add(message);
                // Shows up to the first five stocks, in the order the list gives them.
                if (annualBillM.accountStockProfits != null)
                {
                    // Each guard adds one row only if the list is long enough. A list of three
                    // stocks gives three rows, so page 2 holds between two and seven entries.
                    if (annualBillM.accountStockProfits.Count > 0)
                    {
                        AccountStockProfit accountStockProfit = annualBillM.accountStockProfits[0];
                        message = $"{accountStockProfit.stock_name} {accountStockProfit.stock_code} 累计盈亏_{accountStockProfit.profit_all}_HKD";
                        messages.Add(message);
                    }
                    if (annualBillM.accountStockProfits.Count > 1)
                    {
                        AccountStockProfit accountStockProfit = annualBillM.accountStockProfits[1];
                        message = $"{accountStockProfit.stock_name} {accountStockProfit.stock_code} 累计盈亏_{accountStockProfit.profit_all}_HKD";
                        messages.Add(message);
                    }
                    if (annualBillM.accountStockProfits.Count > 2)
                    {
                        AccountStockProfit accountStockProfit = annualBillM.accountStockProfits[2];
                        message = $"{accountStockProfit.stock_name} {accountStockProfit.stock_code} 累计盈亏_{accountStockProfit.profit_all}_HKD";
                        messages.Add(message);
                    }
                    if (annualBillM.accountStockProfits.Count > 3)
                    {
                        AccountStockProfit accountStockProfit = annualBillM.accountStockProfits[3];
                        message = $"{accountStockProfit.stock_name} {accountStockProfit.stock_code} 累计盈亏_{accountStockProfit.profit_all}_HKD";
                        messages.Add(message);
                    }
                    if (annualBillM.accountStockProfits.Count > 4)
                    {
                        AccountStockProfit accountStockProfit = annualBillM.accountStockProfits[4];
                        message = $"{accountStockProfit.stock_name} {accountStockProfit.stock_code} 累计盈亏_{accountStockProfit.profit_all}_HKD";
                        messages.Add(message);
                    }
                }
                // This closing line ends with 。, so Draw splits it into the text plus an empty
                // second row.
                message = $"它们见证了你精准的策略与对市场的洞察。";
                messages.Add(message);

                annualBillDic.Add(page, messages);

                messages = new List<string>();
                page = 3;
                message = $"你的高光时刻";
                messages.Add(message);
                // The single-day profit row appears only for a positive balance. The remaining
                // rows are always added.
                if (annualBillM.DayMaxProfitBalance > 0)
                {
                    message = $"在{annualBillM.DayMaxProfitDate}，你创下单日盈利_{annualBillM.DayMaxProfitBalance}_HKD";
                    messages.Add(message);
                }
                message = $"在{annualBillM.DayMaxTradeCountDate}，你单日交易笔数达到了_{annualBillM.DayMaxTradeCount}_笔";
                messages.Add(message);
                message = $"在{annualBillM.DayMaxBalanceDate}，你达到单日交易量顶峰交易了_{annualBillM.DayMaxBalance}_HKD";
                messages.Add(message);
                message = $"在{annualBillM.OneTradeMaxProfitDate}，你精准判断斩获全年最高单笔盈利_{annualBillM.OneTradeMaxProfit}_HKD";
                messages.Add(message);
                // DayMaxProfitRate is a string. If it does not parse, it is shown as it is.
                var dayMaxProfitRateStr = decimal.TryParse(annualBillM.DayMaxProfitRate, out var dayMaxProfitRate) ? (100 * dayMaxProfitRate).ToString() : annualBillM.DayMaxProfitRate;
                message = $"在{annualBillM.DayMaxProfitRateDate}，你单日胜率_{dayMaxProfitRateStr}%_刷新了自己的记录";
                messages.Add(message);
                message = $"未来，更多的高光时刻在等你书写!";
                messages.Add(message);

                annualBillDic.Add(page, messages);

                messages = new List<string>();
                page = 4;
                message = $"全平台交易者的巅峰记录";
                messages.Add(message);
                // If allDealerMax is null, page 4 holds only its title and closing line, and Draw
                // draws no body rows for it.
                if (annualBillM.allDealerMax != null)
                {
                    // N2 groups digits and keeps two decimals: 1234567.891 becomes "1,234,567.89".
                    message = $"最高单笔盈利：_{annualBillM.allDealerMax.OneTradeMaxProfit:N2}_HKD，令人瞩目";
                    messages.Add(message);
                    // N0 groups digits and drops decimals, so 1234567 becomes "1,234,567". N1
                    // keeps one decimal, so 98765.43 becomes "98,765.4".
                    var str1 = annualBillM.allDealerMax.MaxTradeCount.ToString("N0");
                    message = $"最高总交易笔数：_{str1}_笔";
                    messages.Add(message);
                    var str2 = annualBillM.allDealerMax.MaxBalance.ToString("N1");
                    message = $"最高总交易量：_{str2}_HKD";
                    messages.Add(message);
                    // Multiplied by 100 without rounding. Unlike the page 1 rate, any decimals are
                    // shown in full.
                    message = $"最高全年平均胜率：胜率高达_{100 * annualBillM.allDealerMax.MaxProfitRate}%_，尽显稳健风范";
                    messages.Add(message);
                }
                // This closing line has a 。 in the middle, so page 4 draws it as two rows.
                message = $"市场的舞台，属于每一位认真努力的人。新的一年，期待你和他们一起缔造更多巅峰！";
                messages.Add(message);

                // If an exception is thrown earlier, the empty catch leaves only the pages added
                // before it, and missing pages draw no text.
                annualBillDic.Add(page, messages);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A parsed date becomes month and day, e.g. month 3, day 5 gives "03月05日". Text that does
        /// not parse is returned unchanged.
        /// </summary>
        private string GetDateForMat(string date)
        {
            // Parsing follows the current culture's date rules.
            var isParase = DateTime.TryParse(date, out var dt);
            if (isParase)
            {
                // "MM-dd" yields two-digit month and day. The dash is the only separator, so
                // replacing it with 月 and then appending 日 produces the month-day text.
                return dt.ToString("MM-dd").Replace("-","月") + "日";
            }

            return date;

        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // The caller's area is recorded before rect is replaced. All later layout uses the
            // replaced rectangle, which starts at x 2 whatever the given X is.
            ClientRectangle = rect;
            // Shifted to 25 px down and 28 px taller than the given area.
            rect = new Rectangle(2, 25, rect.Width - 1, rect.Height + 28);
            g.FillRectangle(new SolidBrush(ColorTranslator.FromHtml("#28334A")), rect);

            // The 22 px font is used for body rows and the cover text. titleFont below is used for
            // page titles.
            Font font1 = new Font("微软雅黑", 22, FontStyle.Regular, GraphicsUnit.Pixel);

            SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#EFEFEF"));
            SolidBrush gBrush = new SolidBrush(ColorTranslator.FromHtml("#E5C195"));
            int word_Left = 60;
            // Rows start 40 px below the background top, so the title sits at y 65.
            int word_Top = rect.Top + 40;

            Color gColor = ColorTranslator.FromHtml("#E5C195");
            var titleFont = new Font("微软雅黑", 32, FontStyle.Regular, GraphicsUnit.Pixel);

            if (openAnnualBill)
            {
                // A missing page, for example when InitAnnualBillShowStr never ran, skips all
                // text, but the chevron is still drawn below.
                if (annualBillDic.TryGetValue(showPage, out var messages))
                {
                    g.DrawString($"{year}年，", titleFont, brush, word_Left, word_Top);
                    // The year prefix is drawn at x 60 and the page title at a fixed 140 px to its
                    // right.
                    g.DrawString(messages[0], titleFont, brush, word_Left + 140, word_Top);

                    // The body starts 77 px below the title, and each body row then moves down 60
                    // px.
                    word_Top += 77;
                    // Skips the first entry (the title) and the last one (the closing line).
                    for (int i = 1; i < messages.Count - 1; i++)
                    {
                        // Even parts are plain and odd parts are gold. "a_250_b" gives three
                        // parts, and each one is drawn at the measured end of the one before it.
                        string[] datas = messages[i].Split('_');
                        // Resetting per row makes every row start at the left margin.
                        int lastX = 0;
                        for (int j = 0; j < datas.Length; j++)
                        {
                            if (j % 2 == 0)
                            {
                                g.DrawString(datas[j], font1, brush, word_Left + lastX, word_Top);
                            }
                            else
                            {
                                g.DrawString(datas[j], font1, gBrush, word_Left + lastX, word_Top);
                            }

                            var item_size = g.MeasureString(datas[j], font1);
                            lastX = lastX + (int)item_size.Width;
                        }
                        word_Top += 60;

                    }

                    string lastStr = messages[messages.Count - 1];
                    var dataStr = lastStr.Split('。');
                    // A closing line with a 。 in it splits into two rows. Splitting a line that
                    // ends with 。 leaves an empty second part.
                    if (dataStr.Length > 1)
                    {
                        // Page 4 leaves 60 px before its second closing row. The other pages leave
                        // 40 px.
                        if (showPage == 4)
                        {
                            g.DrawString(dataStr[0] + "。", font1, brush, word_Left, word_Top);
                            g.DrawString(dataStr[1], font1, brush, word_Left, word_Top + 60);
                        }
                        else
                        {
                            g.DrawString(dataStr[0] + "。", font1, brush, word_Left, word_Top);
                            g.DrawString(dataStr[1], font1, brush, word_Left, word_Top + 40);
                        }
                    }
                    else
                    {
                        // Page 3's closing line ends with "!", so no full stop is added to it.
                        if (showPage != 3)
                        {
                            lastStr += "。";
                        }
                        g.DrawString(lastStr, font1, brush, word_Left, word_Top);
                    }
                }

                // A 20x20 double chevron. The hit area adds 10 px on each side, making it 40x40.
                changePageRct = new Rectangle(rect.Width / 2 - 5, rect.Bottom - 67, 20, 20);
                int margin = 10; // 可点击区域超出可视区域的距离

                // The hit area is rebuilt here together with the visible box, so click tests match
                // the latest paint.
                clickChangePageRct = new Rectangle(changePageRct.Left - margin, changePageRct.Y - margin,
                    changePageRct.Width + 2 * margin, changePageRct.Height + 2 * margin);

                // The using block disposes the pen after the four strokes.
                using (Pen pen = new Pen(gColor, 2))
                {
                    
                    // The first two strokes make a downward V: from the top-left corner to the
                    // middle 10 px lower, then up to the top-right corner.
                    Point point1 = new Point(changePageRct.X, changePageRct.Y);
                    Point point2 = new Point(changePageRct.X + 10, changePageRct.Y + 10);
                    g.DrawLine(pen, point1, point2);

                    point1 = new Point(changePageRct.X + 10, changePageRct.Y + 10);
                    point2 = new Point(changePageRct.X + 20, changePageRct.Y);
                    g.DrawLine(pen, point1, point2);

                    // The second V repeats the first one 10 px lower, which makes a double chevron
                    // filling the 20x20 box.
                    int margin2 = 10;
                    point1 = new Point(changePageRct.X, changePageRct.Y + margin2);
                    point2 = new Point(changePageRct.X + 10, changePageRct.Y + 10 + margin2);
                    g.DrawLine(pen, point1, point2);

                    point1 = new Point(changePageRct.X + 10, changePageRct.Y + 10 + margin2);
                    point2 = new Point(changePageRct.X + 20, changePageRct.Y + margin2);
                    g.DrawLine(pen, point1, point2);
                }

                // The next click wraps to page 1, so the last page labels it as a return.
                if (showPage == maxPage - 1)
                {
                    // The label is placed 36 px left of the centre, 42 px above the bottom, just
                    // below the chevron.
                    g.DrawString("返回首页", FontCommon.TextFontMax, brush, (int)rect.Width / 2 - 36, rect.Bottom - 42);
                }
            }
            else
            {
                // The cover uses fixed coordinates, so it does not scale with the size of the
                // given area.
                g.DrawString($"{year}", new Font("微软雅黑", 82, FontStyle.Regular, GraphicsUnit.Pixel), brush, 262, 80);
                g.DrawString("HAPPY NEW YEAR", new Font("微软雅黑", 32, FontStyle.Regular, GraphicsUnit.Pixel), brush, 227, 210);

                // The button gets its drawing rectangle here, on each cover paint.
                btnLogin.Draw(g, new Rectangle(60, 346, 630, 88));

                int titleY = 464;
                // The cover text rows are spaced 40 px apart, starting at y 464 below the button.
                g.DrawString($"在过去的{year}年，你与市场同行，记录下了属于你的交易故事。", font1, brush, word_Left, titleY);
                titleY += 40;
                g.DrawString("翻开这本账单，每一笔交易都在诉说你的努力与成长。", font1, brush, word_Left, titleY);
            }
        }
    }

}
