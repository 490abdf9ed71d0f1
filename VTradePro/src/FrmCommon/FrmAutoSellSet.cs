/*
 * A small, always-on-top dialog that takes a price for automatic selling and asks the user to
 * agree to a software disclaimer. It returns DialogResult.Yes only when the disclaimer box is
 * ticked, no validation message is active and the price text parses as a decimal. Every edit to
 * the price box re-runs validation, which sets the shared isShowErrorLabel flag and the errorLabel
 * text. The mouse wheel and the Left/Right keys step the price by a tick size. That tick comes
 * from the range in the symbol service's PriceUnitInfos that holds the current price.
 * AddBackground draws the buttons, checkbox and labels at fixed rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using GALMEZA.UI.Core.Resources;
using VTradePro.App_Code.Resources;

namespace VTradePro.FrmCommon;

/// <summary>
/// 开启自动卖出
/// </summary>
public class FrmAutoSellSet : NoBorderForm
{
    /// <summary>
    /// 确认按钮
    /// </summary>
    private readonly DrwButton btnYes;

    /// <summary>
    /// 取消按钮
    /// </summary>
    private readonly DrwButton btnCanel;

    /// <summary>
    /// 风险提示文字
    /// </summary>
    private DrwLabel provisionLabel;

    /// <summary>
    /// 风险提示
    /// </summary>
    private DrwLabel showProvisionLabel;

    /// <summary>
    /// 风险提示文字
    /// </summary>
    private ShadeTips shadeRiskTip;

    /// <summary>
    /// 异常文字
    /// </summary>
    private DrwLabel errorLabel;

    /// <summary>
    /// 是否显示异常文字
    /// </summary>
    private bool isShowErrorLabel;

    /// <summary>
    /// Disclaimer window, created by ShowProvisionLabel_Click and shown modally from there.
    /// </summary>
    private FormProvision1 formProvision;
    /// <summary>
    /// Working value shared by addPrice, subPrice and UpDataUnitPrice: each step parses the box
    /// into it, snaps it to the tick grid, then shifts it by spreadLevel.
    /// </summary>
    private decimal curPrice;

    private System.ComponentModel.IContainer components;

    public DrwCheckBox cbBox_argeeProtocol { get; set; }

    public Color MessageColor { get; set; }

    public DefTextBox txtAutoPrice { get; set; }

    /// <summary>
    /// Step size for price changes. Each step overwrites it with the matched range's UnitPrice, so
    /// when no range matches it keeps the last matched tick or the caller's value.
    /// </summary>
    public decimal spreadLevel { get; set; }

    /// <summary>
    /// Tick-size table read once in the constructor; an entry covers prices from LowPrice to
    /// HightPrice for one codeType.
    /// </summary>
    private IEnumerable<PriceUnitInfo> PriceUnitInfos { get; set; }

    private readonly ISymbolDataService symbolDataService;

    private Image ckbRemember = ProRes.ckb_nochecked2;
    private Image ckbRemember_checked = ProRes.ckb_checked2;
    private Rectangle rctTxtAutoPrice = new Rectangle(220, 62, 80, 36);
    /// <summary>
    /// Only table entries with this code type are matched when looking up the tick.
    /// </summary>
    private CodeType codeType = CodeType.stock;

    /// <summary>
    /// 构造函数
    /// </summary>
    public FrmAutoSellSet(ISymbolDataService symbolDataService)
    {
        this.symbolDataService = symbolDataService;
        PriceUnitInfos = symbolDataService.PriceUnitInfos;
        Icon = Icon.FromHandle(CoreRes.icon_popFrm.GetHicon());
        Desc = "开启自动卖出";
        ClientSize = new Size(280, 185);
        Margin = new Padding(4, 5, 4, 5);
        MinimizeBox = false;
        TopMost = true;
        BackColor = Color.White;
        StartPosition = FormStartPosition.CenterScreen;

        MessageColor = Style.FrmTitleDescFore;
        DescBackColor = Style.FrmTitleBack;

        btnYes = new DrwButton(this) { Text = "确认" };
        btnYes.Click += (s, e) =>
        {
            // While a validation message is active the click does nothing. Only
            // txtAutoPrice_TextChanged clears the flag, so the user must edit the price before a
            // click can succeed.
            if (isShowErrorLabel) return;
            // The consent check comes before the parse, so with no active message, an unticked box
            // is reported first.
            if (!cbBox_argeeProtocol.Checked)
            {
                errorLabel.Text = "请先阅读并同意";
                return;
            }

            if (!isShowErrorLabel)
            {
                // Only parse success matters here; the price itself stays in txtAutoPrice. Text
                // that gets past TextChanged without a message but does not parse sets the flag
                // here and blocks later clicks until the text changes.
                if (decimal.TryParse(txtAutoPrice.Text.Trim(), out decimal cstPrice))
                {
                    DialogResult = DialogResult.Yes;
                }
                else
                {
                    isShowErrorLabel = true;
                    errorLabel.Text = "请输入数字";
                }
            }
        };

        btnCanel = new DrwButton(this) { Text = "取消" };
        Style.SetStyleToButtonTabNoBack(btnCanel);
        btnCanel.Click += (s, e) =>
        {
            // Cancel closes without any validation.
            DialogResult = DialogResult.Cancel;
        };

        #region 风险仅供投资者参考提示

        cbBox_argeeProtocol = new DrwCheckBox(this)
        {
            ForeColor = Color.FromArgb(186, 186, 186),
            BoxColor = Color.Black,
            MouseEnterColor = System.Drawing.ColorTranslator.FromHtml("#FFFFFF"),
            CheckedBoxColor = Color.Black,
            Font = global::UI.Style.Common.FontCommon.TextFont,
            TickColor = Color.Black,
            BoxSize = 12
        };
        // The handler toggles Checked itself and repaints. Ticking clears whatever errorLabel
        // holds, even a price message, but leaves isShowErrorLabel unchanged, so a bad price still
        // blocks Yes.
        cbBox_argeeProtocol.Click += (s, e) =>
        {
            cbBox_argeeProtocol.Checked = !cbBox_argeeProtocol.Checked;
            if (cbBox_argeeProtocol.Checked)
            {
                errorLabel.Text = "";
            }
            cbBox_argeeProtocol.Invalidate();
        };
        // Both box states are painted from the two images instead of the default box.
        cbBox_argeeProtocol.CustomDrwBox = (Graphics g, RectangleF rect) =>
        {
            g.DrawImage(ckbRemember, rect);
        };
        cbBox_argeeProtocol.CustomDrwCheckedBox = (g, rect) =>
        {
            g.DrawImage(ckbRemember_checked, rect);
        };

        provisionLabel = new DrwLabel(this)
        {
            Text = "我已阅读并同意该",
            ForeColor = Color.Black,
            EnterColor = Color.Black
        };
        // Clicking the text toggles the box too, but unlike the box's handler it neither clears
        // the message nor invalidates.
        provisionLabel.Click += (s, e) =>
        {
            cbBox_argeeProtocol.Checked = !cbBox_argeeProtocol.Checked;
        };
        showProvisionLabel = new DrwLabel(this)
        {
            Text = "软件免责声明",
            EnabelClick = true,
            ForeColor = System.Drawing.ColorTranslator.FromHtml("#22A2FA"),
            EnterColor = System.Drawing.ColorTranslator.FromHtml("#22A2FA"),
        };
        showProvisionLabel.Click += ShowProvisionLabel_Click;

        // One red message line shared by consent and price validation; whichever handler writes
        // last is shown.
        errorLabel = new DrwLabel(this)
        {
            ForeColor = Color.Red,
            EnterColor = Color.Red
        };
        #endregion

        // Must run before Controls.Add below, because txtAutoPrice is created inside it.
        InitTxtStockAccount();

        Controls.Add(txtAutoPrice);

        // The wheel is hooked on the form as well as on the box; the handler acts only while the
        // box has focus.
        MouseWheel += txtAutoSell_MouseWheel;
    }

    private void txtAutoSell_MouseWheel(object sender, MouseEventArgs e)
    {
        if (txtAutoPrice.Focused)
        {
            // Wheel up raises the price one tick, wheel down lowers it.
            if (e.Delta > 0)
                addPrice(null, null);
            else
                subPrice(null, null);
        }
    }

    private void txtAutoSell_KeyDown(object sender, KeyEventArgs e)
    {
        if (!txtAutoPrice.Focused) return;

        // Left lowers and Right raises the price by one tick, and the key is marked handled.
        switch (e.KeyData)
        {
            case Keys.Left:
                subPrice(null, null);
                e.Handled = true;
                break;

            case Keys.Right:
                addPrice(null, null);
                e.Handled = true;
                break;
        }

        base.OnKeyDown(e);
    }

    /// <summary>
    /// Snaps the typed price up to its range's tick grid, then adds one tick. The match is LowPrice
    /// &lt;= price &lt; HightPrice, so a price on a boundary takes the range above it. Example with
    /// tick 0.01: 5.003 gives ceiling(500.3) = 501, so 5.01, then 5.02. Unparsable text leaves
    /// curPrice at 0, so the step starts from zero.
    /// </summary>
    private void addPrice(object sender, MouseEventArgs e)
    {
        decimal.TryParse(txtAutoPrice.Text, out curPrice);
        if (PriceUnitInfos != null)
        {
            PriceUnitInfo priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice > curPrice && a.LowPrice <= curPrice && a.codeType == codeType)).FirstOrDefault();
            UpDataUnitPrice(priceUnitInfo);
        }

        curPrice = curPrice + spreadLevel;

        // A result of zero or below is not written, though curPrice and spreadLevel have still
        // changed.
        if (curPrice > 0)
            txtAutoPrice.Text = curPrice.ToString();
    }

    /// <summary>
    /// Mirror of addPrice with the match LowPrice &lt; price &lt;= HightPrice, so a boundary price
    /// takes the range below it. The price is still ceiled before the tick is taken off: with tick
    /// 0.01, 5.003 becomes 5.01, then 5.00.
    /// </summary>
    private void subPrice(object sender, MouseEventArgs e)
    {
        decimal.TryParse(txtAutoPrice.Text, out curPrice);
        if (PriceUnitInfos != null)
        {
            PriceUnitInfo priceUnitInfo = PriceUnitInfos.Where(a => (a.HightPrice >= curPrice && a.LowPrice < curPrice && a.codeType == codeType)).FirstOrDefault();
            UpDataUnitPrice(priceUnitInfo);
        }
        curPrice = curPrice - spreadLevel;

        // A step that would reach zero or below leaves the previous text, so stepping down stops
        // at the lowest positive tick.
        if (curPrice > 0)
            txtAutoPrice.Text = curPrice.ToString();
    }

    /// <summary>
    /// 更新单位价格
    /// </summary>
    /// <param name="priceUnitInfo"></param>
    private void UpDataUnitPrice(PriceUnitInfo priceUnitInfo)
    {
        // With no matching range, spreadLevel and curPrice stay as they are, so the step uses the
        // previous tick and the price is not snapped.
        if (priceUnitInfo != null)
        {
            spreadLevel = priceUnitInfo.UnitPrice;
            // Ceiling division snaps up to a multiple of the tick: with tick 0.05, 3.12 gives
            // ceiling(62.4) = 63, so 3.15.
            curPrice = (Math.Ceiling(curPrice / spreadLevel)) * spreadLevel;
        }
    }

    /// <summary>
    /// 初始化价格输入框
    /// </summary>
    private void InitTxtStockAccount()
    {
        // Later assignments in this method to BorderPositon, BorderColor and FocusBorderColor
        // override the earlier ones.
        txtAutoPrice = new DefTextBox();
        txtAutoPrice.BackColor = Color.White;
        txtAutoPrice.Height = 40;
        txtAutoPrice.BorderPositon = DefTextBox.BorderPos.Bottom |
                         DefTextBox.BorderPos.Top |
                         DefTextBox.BorderPos.Left |
                         DefTextBox.BorderPos.Right;
        txtAutoPrice.BorderColor = global::UI.Style.Common.ColorCommon.CrPanelBack;
        txtAutoPrice.Enabled = true;
        txtAutoPrice.ForeColor = Color.Black;
        txtAutoPrice.FocusBorderColor = Color.Black;

        this.txtAutoPrice.Font = new Font("微软雅黑", 14, FontStyle.Regular, GraphicsUnit.Pixel);
        txtAutoPrice.IsRoundBorder = true;
        txtAutoPrice.Location = new Point(100, 40);
        txtAutoPrice.Name = "txtAutoPrice";
        txtAutoPrice.PlaceHolder = "输入价格";
        txtAutoPrice.Size = new Size(120, 40);
        txtAutoPrice.TabIndex = 0;
        txtAutoPrice.WordWrap = false;
        txtAutoPrice.PaddingEx = new Padding(10, 10, 20, 0);
        txtAutoPrice.BorderPositon = DefTextBox.BorderPos.All;
        txtAutoPrice.BorderColor = System.Drawing.Color.FromArgb(196, 196, 201);
        txtAutoPrice.FocusBorderColor = System.Drawing.Color.FromArgb(100, 100, 105);
        // Every edit re-runs validation; the wheel and key handlers are hooked on the box here.
        txtAutoPrice.TextChanged += txtAutoPrice_TextChanged;
        rctTxtAutoPrice = new Rectangle(100, 40, 120, 40);
        txtAutoPrice.MouseWheel += txtAutoSell_MouseWheel;
        txtAutoPrice.KeyDown += txtAutoSell_KeyDown;
    }

    /// <summary>
    /// Sets the consent state from outside and shows or clears the consent message to match;
    /// isShowErrorLabel is left alone.
    /// </summary>
    public void InitCbBox_argeeProtocol(bool isChecked)
    {
        cbBox_argeeProtocol.Checked = isChecked;

        if (!cbBox_argeeProtocol.Checked)
        {
            errorLabel.Text = "请先阅读并同意";
            return;
        }

        errorLabel.Text = "";
    }

    /// <summary>
    /// Checks run in order: decimals, digits, then positivity. Each failed check sets the flag and
    /// message and returns. Example: "1.2345" matches four or more digits after the point and
    /// fails, while "1.234" passes.
    /// </summary>
    private void txtAutoPrice_TextChanged(object sender, EventArgs e)
    {
        if (this.txtAutoPrice.Text.Contains("."))
        {
            bool rets = System.Text.RegularExpressions.Regex.IsMatch(this.txtAutoPrice.Text.ToString(), @"\.\d{4,}$");
            if (rets)
            {
                isShowErrorLabel = true;
                errorLabel.Text = "小数位数大于三位";
                return;
            }
            isShowErrorLabel = false;
            errorLabel.Text = "";
        }

        if (!CheckDigit.CheckIsDigit(this.txtAutoPrice.Text.Trim()))
        {
            isShowErrorLabel = true;
            errorLabel.Text = "价格请输入数字";
            return;
        }

        if (decimal.TryParse(txtAutoPrice.Text.Trim(), out decimal colseCstPrice))
        {
            if (colseCstPrice <= 0)
            {
                isShowErrorLabel = true;
                errorLabel.Text = "价格必须大于0";
                return;
            }

            isShowErrorLabel = false;
            errorLabel.Text = "";
        }
        else
        {
            // Text that passed CheckIsDigit but does not parse as a decimal clears the message
            // here. The Yes click's own parse then sets the flag.
            isShowErrorLabel = false;
            errorLabel.Text = "";
        }

        // Early returns skip this repaint.
        errorLabel.Invalidate();
    }

    /// <summary>
    /// Whenever the current window is not visible, a fresh one is built and shown modally, which
    /// blocks this dialog until it closes. The instance made on the first click is replaced at
    /// once.
    /// </summary>
    private void ShowProvisionLabel_Click(object sender, EventArgs e)
    {
        var point = Location;
        if (this.formProvision == null)
        {
            formProvision = new FormProvision1();
        }
        if (!this.formProvision.Visible)
        {
            this.formProvision = new FormProvision1();
            this.formProvision.StartPosition = FormStartPosition.CenterParent;
            this.formProvision.Location = Location;
            this.formProvision.ControlBox = true;
            this.formProvision.WindowState = FormWindowState.Normal;
            this.formProvision.TopMost = true;
            this.formProvision.ShowDialog();
        }
    }

    /// <summary>
    /// Presses on the drawn buttons, labels or checkbox skip the base handler; other presses reach
    /// NoBorderForm's OnMouseDown.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (btnYes.ClientRectangle.Contains(e.Location)) return;
        if (btnCanel.ClientRectangle.Contains(e.Location)) return;
        if (provisionLabel.ClientRectangle.Contains(e.Location)) return;
        if (showProvisionLabel.ClientRectangle.Contains(e.Location)) return;
        if (cbBox_argeeProtocol.ClientRectangle.Contains(e.Location)) return;
        base.OnMouseDown(e);
    }

    /// <summary>
    /// 绘制
    /// </summary>
    /// <param name="g"></param>
    protected override void AddBackground(Graphics g)
    {
        var title = "开启自动卖出";

        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

        //消除锯齿
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        var titleSize = g.MeasureString(title, Font);
        // Layout is fixed within the 280x185 client area: buttons at y 100, consent row at y 146,
        // message line at y 163.
        g.DrawString("设定价格", Font, new SolidBrush(Color.Black), new PointF(34, 52));

        var btnRect = new Rectangle(48, 100, 80, 36);
        btnYes.Draw(g, btnRect);
        // Cancel starts 100 px to the right of OK: 48 + 80 + 20 = 148.
        btnRect.X += 20 + btnRect.Width;
        btnCanel.Draw(g, btnRect);

        var radioRect = new Rectangle(28, 146, 16, 16);
        cbBox_argeeProtocol.Draw(g, radioRect);

        var radioLabelRect = new Rectangle(44, 146, 96, 16);
        provisionLabel.Draw(g, radioLabelRect);

        // 软件免责声明
        var shwoLabelRect = new Rectangle(141, 146, 75, 16);
        showProvisionLabel.Draw(g, shwoLabelRect);

        var errorLableRect = new Rectangle(88, 163, 110, 16);
        errorLabel.Draw(g, errorLableRect);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(800, 450);
        Text = "FrmAutoSellSet1";
    }
}
