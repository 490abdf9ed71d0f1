/*
 * Shows a topmost, borderless risk-control alert whose text depends on the alert kind. Call
 * SetHsRiskType before showing. It turns the RiskStatus loss model into a label, picks the title
 * and body strings for the kind, and invalidates the form. AddBackground then paints a white body
 * area, the title, and a layout chosen by the same kind. Warn and Danger place fixed pieces at
 * hard-coded offsets, and ClosePosition wraps one long sentence by character count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;

namespace VTradePro.FrmCommon
{
    /// <summary>
    /// 风控状态提醒
    /// 提示类型：
    /// 1.解除强平
    /// 2.预警线
    /// 3.警戒线
    /// 4.强平线
    /// </summary>
    public class FrmRiskStatus : NoBorderForm
    {
        private DrwButton drwButton;

        /// <summary>
        /// 风控提醒类型
        /// </summary>
        private GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType riskType;

        private string riskStatusStr;

        private string body;

        private string bodyPre = "您的风控状态为";

        /// <summary>
        /// Interpolated into every message; it is left unchanged when the status is null or its
        /// model is unmatched, so a value from an earlier call carries over.
        /// </summary>
        private string riskParamTypeStr = string.Empty;

        private string frmTitle;

        private string bodyLate;

        private IContainer components;

        protected override bool IsNeedDescICon => false;

        public FrmRiskStatus()
        {
            TopMost = true;

            InitializeComponent();
            ShowIcon = false;
            Text = "风控状态提醒";
            base.DescFont = new Font("微软雅黑", 16, FontStyle.Bold, GraphicsUnit.Pixel);
            base.DescForeColor = ColorTranslator.FromHtml("#222222");

            this.BackColor = ColorTranslator.FromHtml("#FFE0E5EC");
            this.ClientSize = new Size(436, 150);
            this.MinimumSize = new Size(100, 100);
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            // Adds WS_POPUP to the current window style; reading Handle here forces the window
            // handle to be created inside the constructor.
            Win32.SetWindowLong(Handle, Win32.GWL_STYLE, (Win32.GetWindowLong(Handle, Win32.GWL_STYLE) | Win32.WS_POPUP));
            base.DescBackColor = Color.Empty;
        }

        /// <summary>
        /// Only stores strings and requests a repaint; nothing is drawn here, so it can be called
        /// again to retarget the same form before it is shown or while it is open.
        /// </summary>
        public void SetHsRiskType(GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType hsRiskType, GALMEZA.Service.TradeModel.Hs.Risk.RiskStatus riskStatus)
        {
            riskType = hsRiskType;
            if (!(riskStatus is null))
            {
                switch (riskStatus.hsRiskType)
                {
                    case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskType.todayAmountModel:
                        riskParamTypeStr = "今日亏损";
                        break;
                    case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskType.weekAmountModel:
                        riskParamTypeStr = "本周亏损";
                        break;
                    case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskType.topDownModel:
                        riskParamTypeStr = "顶部回落";
                        break;
                    default:
                        break;
                }
            }

            // Runs after the loss label is chosen because the body and bodyLate strings
            // interpolate riskParamTypeStr.
            switch (hsRiskType)
            {
                //解除强平
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Safe:
                    frmTitle = "风控状态提醒";
                    body =  $"回调成功，您的交易权限已开放，请注意仓位风险。";
                    break;
                //预警线
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Warn:
                    frmTitle = "风控状态提醒";
                    riskStatusStr = "警告";
                    bodyLate = $"({riskParamTypeStr})已打到预警线，请注意仓位。";
                    break;
                //警戒线
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Danger:
                    frmTitle = "风控状态提醒";
                    riskStatusStr = "危险";
                    bodyLate = $"({riskParamTypeStr})已达到预警线，请注意仓位，继续扩大亏损可能存在强平风险";
                    break;
                //强平线
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.ClosePosition:
                    frmTitle = "平仓提醒";
                    body = $"您触发了({riskParamTypeStr})的平仓风控，请前往交易信息中查看订单信息。注意：平仓风控只会触发一次，如未平仓成功请及 时处理仓位。";
                    break;
                default:
                    break;
            }
            // Queues a repaint so AddBackground draws with the new kind and strings.
            Invalidate();
        }

        protected override void AddBackground(Graphics g)
        {
            using (var brush = new SolidBrush(ColorTranslator.FromHtml("#FFFFFFFF")))
            {
                // White body spans y 41 to 148 and x 1 to 434 of the 436x150 client, leaving the
                // strip above it for the title.
                g.FillRectangle(brush, new Rectangle(1, 41, 434, 108));
            }
            var font = global::UI.Style.Common.FontCommon.TextFontBig;
            SolidBrush fontBrush = new SolidBrush(ColorTranslator.FromHtml("#222222"));

            #region 顶部标题栏
            g.DrawString(frmTitle, global::UI.Style.Common.FontCommon.TextFontBigBold, fontBrush, 10, 10);

            #endregion

            // Body text starts at (26, 68); Warn and Danger advance curX by fixed widths rather
            // than measuring the text.
            var marginTop = 68;

            var x = 26;
            int curX = x; //当前横坐标
            int curY = marginTop; //当前纵坐标
            int lineHeight = 14; //行高
            int lineSpace = 2; //行间距
            int titleWidth = 228; //标题宽度
            var bodyMaxWidth = 400;//body最大宽度
            Rectangle titleRect = new Rectangle(marginTop, curX, titleWidth, lineHeight);
            #region 正文内容
            switch (riskType)
            {
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Safe:
                    // 解除风控
                    g.DrawString(body, font, fontBrush, curX, curY);
                    break;
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Warn:
                    //预警
                    riskStatusStr = "警示";
                    g.DrawString(bodyPre,font,fontBrush,curX,curY);
                    // Trace: the prefix is drawn at x 26 and the status word at 126, the sentence
                    // follows at 156, and lineHeight grows 14→16→18, so the second line lands at y
                    // 68+18 = 86.
                    curX += 100;
                    lineHeight += lineSpace;
                    // The status word alone uses a separate warning brush so it stands out from
                    // the surrounding text.
                    g.DrawString(riskStatusStr,font, global::UI.Style.Common.BrushCommon.WarnContentBrush,curX,curY);
                    curX += 30;
                    lineHeight += lineSpace;
                    g.DrawString($"({riskParamTypeStr})已达到预警线，请注意仓位,", font, fontBrush, curX, curY);
                    curX = x;
                    curY += lineHeight;
                    g.DrawString("继续扩大亏损可能存在强平风险。", font, fontBrush, curX, curY);
                    break;
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.Danger:
                    //警戒
                    riskStatusStr = "危险";
                    g.DrawString(bodyPre, font, fontBrush, curX, curY);
                    curX += 100;
                    // This branch draws a single line and never advances curY, so the lineHeight
                    // increments do not move anything.
                    lineHeight += lineSpace;
                    g.DrawString(riskStatusStr, font, global::UI.Style.Common.BrushCommon.LabelErrorBrush, curX, curY);
                    curX += 30;
                    lineHeight += lineSpace;
                    g.DrawString($"({riskParamTypeStr})已达到警戒线，请注意仓位。", font, fontBrush, curX, curY);
                    break;
                case GALMEZA.Service.TradeModel.Hs.Risk.HsRiskFrmType.ClosePosition:
                    //强平
                    float width = g.MeasureString(body, font).Width;

                    // Number of lines = ceil(measured width / 400), for example 900 px gives 3.
                    int lineCount = int.Parse(Math.Ceiling(width / bodyMaxWidth).ToString());


                    // Characters per line = floor(length × 400 / width), for example 90 chars at
                    // 900 px gives 40.
                    int intervalCount = Convert.ToInt32(Math.Floor(body.Length * (bodyMaxWidth / width)));
                    // Keeps the per-line count, because intervalCount is overwritten for the last
                    // line but every start index must still step by the original count.
                    int maxCount = intervalCount;
                    for (int i = 0; i < lineCount; i++)
                    {

                        if (i == lineCount - 1)
                        {
                            // The last line takes whatever remains: with 90 chars and 40 per line,
                            // the third line starts at index 80 and has 90 − 2×40 = 10 chars.
                            intervalCount = body.Length - i * intervalCount;
                        }
                        var str = body.Substring(i * maxCount, intervalCount);
                        g.DrawString(str, font, fontBrush, curX, curY);
                        // lineHeight is still 14 here because only the Warn and Danger branches
                        // enlarge it.
                        curY += lineHeight;
                    }
                    break;
                default:
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Disposes the form once it has closed, so a closed instance cannot be shown again and
        /// each alert needs a new FrmRiskStatus.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            Dispose();
            Close();
            GC.Collect();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Size and text set here are replaced right after by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmRiskStatus";
        }
    }


}
