/*
 * Builds a settings panel whose left-docked tab strip switches among five pages: shortcut keys,
 * global switches, alarms, window layout and a position/trade page. Each page hooks its mouse, key
 * and click handlers in InjectEventToControl and unhooks them in RemoveEventFromControl. The alarm
 * and shortcut pages also drop any half-finished edit in RemoveEventFromControl. The global page
 * mirrors CfgWholeSet.Current flags into two-button radio groups and saves when the user picks a
 * different option. The alarm page edits AlarmSetting lists through two tables and a price-warn
 * view, and the layout page saves through Layout. The shortcut page splits ShortCuts.DicManager
 * into system, trade and futures lists, captures a new key for the selected row on KeyDown, and
 * opens a separate window where the futures list's volume and price parameters are edited inline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.Service;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using VTradePro.FrmCommon;
using static GALMEZA.UI.Core.ShortCuts;
using GALMEZA.UI.Core.Forms;
using static UI.Style.Common.CfgWholeSet;
using UI.Style.Common;
using VTradePro.App_Code.Global;
using VTradePro.App_Code.Resources;
using VTradePro.App_Code.UI.Component.CmptSet.Warn;
using VTradePro.App_Code.UI.Component.CmptSet;
using VTradePro.App_Code.UI.Component.CmptSet.TradeSet;
using VTradePro.Global;
namespace VTradePro.UI.Component
{
    /// <summary>
    /// Tab indices follow AddTab order: 0 shortcuts, 1 global, 2 alarm, 3 layout, 4 trade.
    /// tabSet_Click, Draw and callers of SelectedIndex all rely on this numbering, so inserting or
    /// reordering a tab means revisiting the literal 1 and 2 used there.
    /// </summary>
    internal class CmptSet : AModule
    {
        DrwTabControl tabSet;
        FrmSetting frmSetting;
        /// <summary>
        /// Kept as a field, unlike the other pages, because tabSet_Click must reach this instance's
        /// control collection to clear it when the alarm tab is chosen.
        /// </summary>
        PageStockTradeSet pageStockTradeSet;

        public CmptSet(FrmSetting frm) : base(frm)
        {
            frmSetting = frm;
            // Tabs are docked on the left, so each tab button is 64 pixels tall and 22 wide. Click
            // is subscribed once here for the lifetime of the module.
            tabSet = new DrwTabControl(this.Control) { Tabdock = DrwTabControl.TabDock.Left, TabHeigth = 64, TabWidth = 22 };
            tabSet.Click += tabSet_Click;

            DrwButton btnShortCut = new DrwButton(this.Control) { Text = "快捷键" };
            DrwButton btnLayout, btnAlarm;
            DrwButton btnWholeSet = new DrwButton(frm) { Text = "全局设置" };
            btnAlarm = new DrwButton(this.Control) { Text = "提醒设置" };
            btnLayout = new DrwButton(this.Control) { Text = "窗口布局" };
            DrwButton btnTradeSet = new DrwButton(frm) { Text = "交易设置" };

            // Every tab button gets the same two style calls before AddTab. A new tab button has
            // to be appended to this list, or it keeps default styling.
            var buttons = new List<DrwButton>();
            buttons.Add(btnShortCut);
            buttons.Add(btnWholeSet);
            buttons.Add(btnAlarm);
            buttons.Add(btnLayout);
            buttons.Add(btnTradeSet);
            foreach (var btn in buttons)
            {
                Style.SetStyleToButtonTabItemCommon(btn);
                Style.SetStyleToButtonMouseEnterFocusBg(btn);
            }

            // Created before AddTab so that the field and the registered tab are the same object;
            // tabSet_Click clears the controls of exactly this instance.
            pageStockTradeSet = new PageStockTradeSet(frm);
            tabSet.AddTab(btnShortCut, new CmptSetPageShortCut(frm));
            tabSet.AddTab(btnWholeSet, new CmptSetPageWholeSet(frm));
            tabSet.AddTab(btnAlarm, new PageAlarm(frm));
            tabSet.AddTab(btnLayout, new CmptSetPageLayout(frm));
            tabSet.AddTab(btnTradeSet, pageStockTradeSet);
            // Opens on index 0, the shortcut page.
            tabSet.SelectedIndex = 0;
        }

        /// <summary>
        /// Index 2 is the alarm page. Any other page clears the setting form's child controls, and
        /// the alarm page clears the trade page's controls instead. The trade page and the price
        /// alert each re-add their controls in Draw when they find none, so they return on their
        /// next paint.
        /// The keyboard goes back to the form, as an input box just cleared away may have had it;
        /// the shortcut page reads its keys from the form.
        /// </summary>
        private void tabSet_Click(object sender, EventArgs e)
        {
            if (tabSet.SelectedIndex != 2)
            {
                frmSetting.Controls.Clear();
            }
            if (tabSet.SelectedIndex == 2)
            {
                pageStockTradeSet.Control.Controls.Clear();
            }
            frmSetting.Focus();
        }

        /// <summary>
        /// Pass-through to the tab control, so a caller can open a page by index using the
        /// numbering above, for example 2 for alarms.
        /// </summary>
        public int SelectedIndex
        {
            get { return tabSet.SelectedIndex; }
            set { tabSet.SelectedIndex = value; }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Stored on every paint, so the module's bounds always match the rectangle the caller
            // last passed in.
            this.ClientRectangle = rect;
            // The pages get everything below a 34-pixel band, inset 2 pixels left and right.
            // Example: rect 700×320 gives tabRect (2, 34, 696, 286).
            var tabRect = new Rectangle(2, 34, rect.Width - 4, rect.Height - 34);
            tabSet.Draw(g, tabRect);
            // The full-width divider at y 279 is drawn after the page, so it lies on top of it,
            // and it is skipped on indices 1 and 2. The global page fills a band from y 263 to 295
            // in its own Draw, and the line would cut through it.
            if (tabSet.SelectedIndex != 2 && tabSet.SelectedIndex != 1)
            {
                g.DrawLine(Style.PenSpliter, 0, 279, rect.Right, 279);
            }
        }

        /// <summary>
        /// One shared, mutable StringFormat: left-aligned and vertically centred. The alarm table's
        /// time text uses it, so changing it here changes that drawing too.
        /// </summary>
        public static StringFormat TableStringFmt = new StringFormat()
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>
        /// A thin page around a PositionSet that owns this tab's real child controls; the page
        /// itself only forwards Draw and holds the inject state.
        /// </summary>
        internal class PageStockTradeSet : AModule, GALMEZA.UI.Core.ITabPage, System.Windows.Forms.IInjectToControl
        {
            PositionSet positionSet;
            public PageStockTradeSet(FrmCommon.FrmSetting frm) : base(frm)
            {
                positionSet = new PositionSet(frm);
            }

            bool HadInjectEventToControl;

            public override void Draw(Graphics g, Rectangle rect)
            {
                // tabSet_Click empties this collection whenever the alarm tab is selected. The
                // Count check rebuilds the controls once after each clearing rather than on every
                // paint, which would add duplicates.
                if (positionSet.Control.Controls.Count == 0)
                {
                    positionSet.AddControls();
                }
                positionSet.Draw(g, rect);
            }
            void System.Windows.Forms.IInjectToControl.InjectEventToControl(Control control)
            {
               
                // HadInjectEventToControl mirrors whether the two handlers below are currently
                // attached; RemoveEventFromControl resets it.
                HadInjectEventToControl = true;
                control.KeyDown += Control_KeyDown;
                control.MouseDown += Control_MouseDown;
            }
            void System.Windows.Forms.IInjectToControl.RemoveEventFromControl(Control control)
            {
                HadInjectEventToControl = false;
                control.KeyDown -= Control_KeyDown;
                control.MouseDown -= Control_MouseDown;
            }
            private void TbTradePositionRation_CellMouseClick(object sender, TableCellMouseClickEventArgs<GALMEZA.Service.ClientModel.StockTradeSet> e)
            {
            }
            private void Control_MouseDown(object sender, MouseEventArgs e)
            {

            }

            private void Control_KeyDown(object sender, KeyEventArgs e)
            {
            }
        }

        /// <summary>
        /// Every row on this page is a label plus a two-radio RadioGroup. Radio index 0 maps to
        /// true, or to style mode 0, and index 1 maps to false, or mode 1.
        /// </summary>
        class CmptSetPageWholeSet : AModule, GALMEZA.UI.Core.ITabPage, System.Windows.Forms.IInjectToControl
        {

            bool HadInjectEventToControl;

            /// <summary>
            /// lbList is only drawn. gpList drives drawing and also event injection and removal, so
            /// a new group that is left out of gpList neither appears nor reacts to clicks.
            /// </summary>
            List<DrwLabel> lbList = new List<DrwLabel>();
            RadioGroup gpTosOverSB;
            RadioGroup gptTradeMsgShow;
            RadioGroup gptChangeOrderMsgShow;
            RadioGroup gptL2ProfitLoss;
            RadioGroup gptL2OrderVolUnit;
            RadioGroup gptL2AutoHideOrderPanel;
            RadioGroup gptCancelOrderShowFrom;
            RadioGroup gpL2Style;
            List<RadioGroup> gpList = new List<RadioGroup>();
            public CmptSetPageWholeSet(Control control) : base(control)
            {
                // 超买超卖
                lbList.Add(new DrwLabel(control) { Text = "超买超卖显示设置", ClientRectangle = new Rectangle(78, 43, 160, 16) });
                gpTosOverSB = new RadioGroup();
                Color cbMouseEnterForeColor = ColorTranslator.FromHtml("#D1D8E1");
                Color cbMouseLeaveForeColor = ColorTranslator.FromHtml("#9FA5BB");
                // Row y values step by 32: 43, 75, 107, 139, 171, 203 and 235, then 271 for the
                // style row after an extra 4. Labels sit at x 78 with width 160, and the two
                // radios at x 255 and x 349.
                int top = 43;
                int topSpan = 32;
                // Add returns the radio it was given, which lets ForeColor be set in the same
                // statement. The first radio of every group gets the lighter colour and the second
                // the dimmer one.
                gpTosOverSB.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gpTosOverSB.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                // Only the group's own event is hooked here. The radios' Click hooks come later in
                // InjectEevent, so no selection change can fire before the page is injected.
                gpTosOverSB.SelectionChanged += GpTosOverSB_SelectionChanged;

                // 确认提示
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "普通下单弹出确认提示", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptTradeMsgShow = new RadioGroup();
                gptTradeMsgShow.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptTradeMsgShow.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptTradeMsgShow.SelectionChanged += GptTradeMsgShow_SelectionChanged;

                //改单显示提示确认
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "改单弹出确认提示", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptChangeOrderMsgShow = new RadioGroup();
                gptChangeOrderMsgShow.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptChangeOrderMsgShow.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptChangeOrderMsgShow.SelectionChanged += GptChangeOrderShow_SelectionChanged;
                // Selecting here and again in ModeValueToControl does no harm. The setter returns
                // early on an unchanged index and never raises SelectionChanged, so neither
                // assignment triggers a Save.
                gptChangeOrderMsgShow.SelectedIndex = CfgWholeSet.Current.Trade.ShowChangeOrderMsg ? 0 : 1;
                // 开仓止盈止损
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "L2开仓自动止盈止损（限期货）", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptL2ProfitLoss = new RadioGroup();
                gptL2ProfitLoss.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptL2ProfitLoss.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptL2ProfitLoss.SelectionChanged += GptL2ProfitLoss_SelectionChanged;
                // 下单数量单位
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "L2下单自动转换数量单位K", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptL2OrderVolUnit = new RadioGroup();
                gptL2OrderVolUnit.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptL2OrderVolUnit.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptL2OrderVolUnit.SelectionChanged += GptL2OrderVolUnit_SelectionChanged;
                gptL2OrderVolUnit.SelectedIndex = CfgWholeSet.Current.Trade.SetOrderVolUnit ? 0 : 1;
                // 隐藏下单面板
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "L2下单自动隐藏下单板", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptL2AutoHideOrderPanel = new RadioGroup();
                gptL2AutoHideOrderPanel.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptL2AutoHideOrderPanel.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptL2AutoHideOrderPanel.SelectionChanged += GptL2AutoHideOrderPanel_SelectionChanged;
                // This is the only place the auto-hide group is synced from config, because
                // ModeValueToControl does not touch gptL2AutoHideOrderPanel.
                gptL2AutoHideOrderPanel.SelectedIndex = CfgWholeSet.Current.Trade.SetAutoHideOrderPanel ? 0 : 1;

                // 撤单提示
                top += topSpan;
                lbList.Add(new DrwLabel(control) { Text = "撤单弹窗提示", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gptCancelOrderShowFrom = new RadioGroup();
                gptCancelOrderShowFrom.Add(new DrwRadio(control) { Text = "开启", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gptCancelOrderShowFrom.Add(new DrwRadio(control) { Text = "关闭", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gptCancelOrderShowFrom.SelectionChanged += GptCancelOrderShowFrom_SelectionChanged;
                gptCancelOrderShowFrom.SelectedIndex = CfgWholeSet.Current.Trade.ShowCancelOrderFrom ? 0 : 1;
                // 行情外观设置
                top += topSpan + 4;
                lbList.Add(new DrwLabel(control) { Text = "行情外观设置", ClientRectangle = new Rectangle(78, top, 160, 16) });
                gpL2Style = new RadioGroup();
                gpL2Style.Add(new DrwRadio(control) { Text = "现代模式", ClientRectangle = new Rectangle(255, top, 80, 16) }).ForeColor = cbMouseEnterForeColor;
                gpL2Style.Add(new DrwRadio(control) { Text = "经典模式", ClientRectangle = new Rectangle(349, top, 80, 16) }).ForeColor = cbMouseLeaveForeColor;
                gpL2Style.SelectionChanged += GpL2Style_SelectionChanged;
                // Replaces the empty list from the field initializer. Draw, InjectEventToControl
                // and RemoveEventFromControl iterate the groups in this order.
                gpList = new List<RadioGroup>() { gpTosOverSB, gptTradeMsgShow, gptChangeOrderMsgShow, gptL2ProfitLoss, gptL2OrderVolUnit, gptL2AutoHideOrderPanel, gptCancelOrderShowFrom, gpL2Style };

                // Runs last, after every group exists; called earlier, it would dereference groups
                // that are still null.
                ModeValueToControl();
            }

            /// <summary>
            /// All the flag handlers follow the same pattern. Index 0 becomes true, and the config
            /// is written and saved only if the stored flag differs. Example: picking the second
            /// radio while ShowCancelOrderFrom is true gives isCheck false, so the flag is assigned
            /// and saved.
            /// </summary>
            private void GptCancelOrderShowFrom_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.ShowCancelOrderFrom == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.ShowCancelOrderFrom = isCheck;
                CfgWholeSet.Save();
            }

            /// <summary>
            /// Pushes the stored config into the radios without saving. L2StyleMode is used
            /// directly as an index, so a stored value outside 0..1 is ignored by the setter,
            /// leaving the previous selection (-1, nothing checked, on the first call).
            /// </summary>
            private void ModeValueToControl()
            {
                gpTosOverSB.SelectedIndex = CfgWholeSet.Current.Trade.ShowTosOver ? 0 : 1;
                gptTradeMsgShow.SelectedIndex = CfgWholeSet.Current.Trade.ShowTradeMsg ? 0 : 1;
                gptChangeOrderMsgShow.SelectedIndex = CfgWholeSet.Current.Trade.ShowChangeOrderMsg ? 0 : 1;
                gptL2ProfitLoss.SelectedIndex = CfgWholeSet.Current.Trade.OpenProfitLoss ? 0 : 1;
                gptL2OrderVolUnit.SelectedIndex = CfgWholeSet.Current.Trade.SetOrderVolUnit ? 0 : 1;
                gptCancelOrderShowFrom.SelectedIndex = CfgWholeSet.Current.Trade.ShowCancelOrderFrom ? 0 : 1;
                gpL2Style.SelectedIndex = CfgWholeSet.Current.L2StyleMode;
            }

            /// <summary>
            /// Same compare-then-save pattern for OpenProfitLoss; re-choosing the value already
            /// stored causes no write.
            /// </summary>
            private void GptL2ProfitLoss_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.OpenProfitLoss == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.OpenProfitLoss = isCheck;
                CfgWholeSet.Save();
            }
            private void GptL2OrderVolUnit_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.SetOrderVolUnit == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.SetOrderVolUnit = isCheck;
                CfgWholeSet.Save();
            }
            private void GptL2AutoHideOrderPanel_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.SetAutoHideOrderPanel == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.SetAutoHideOrderPanel = isCheck;
                CfgWholeSet.Save();
            }
            private void GptTradeMsgShow_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.ShowTradeMsg == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.ShowTradeMsg = isCheck;
                CfgWholeSet.Save();
            }

            private void GptChangeOrderShow_SelectionChanged(int idx)
            {
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.ShowChangeOrderMsg == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.ShowChangeOrderMsg = isCheck;
                CfgWholeSet.Save();
            }

            // L2 样式
            private void GpL2Style_SelectionChanged(int idx)
            {
                // The style mode is stored as the raw radio index. RaiseL2FrmStyleChanged runs
                // before Save, so listeners see the new mode even if saving then throws.
                if (CfgWholeSet.Current.L2StyleMode == idx) { return; }
                CfgWholeSet.Current.L2StyleMode = idx;
                RaiseL2FrmStyleChanged(idx);
                CfgWholeSet.Save();
            }

            // 超买超卖显示
            private void GpTosOverSB_SelectionChanged(int idx)
            {
                // Same compare-then-save pattern for ShowTosOver.
                var isCheck = idx == 0;
                if (CfgWholeSet.Current.Trade.ShowTosOver == isCheck)
                {
                    return;
                }
                CfgWholeSet.Current.Trade.ShowTosOver = isCheck;
                CfgWholeSet.Save();
            }
            void System.Windows.Forms.IInjectToControl.InjectEventToControl(Control control)
            {
                // The radios' Click handlers exist only between these two calls. If
                // InjectEventToControl runs twice without a removal, Btn_Click is attached twice,
                // but the second run sees the index already equal and raises nothing.
                foreach (var item in gpList) { item.InjectEevent(); }
            }

            void System.Windows.Forms.IInjectToControl.RemoveEventFromControl(Control control)
            {
                foreach (var item in gpList) { item.RemoveEvent(); }
            }


            public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
            {
                using (Brush br = new SolidBrush(Style.CmptBack))
                {
                    // Two background bands with a 3-pixel gap: y 35 to 260 for the first seven
                    // rows, and y 263 to 295 for the style row at 271.
                    g.FillRectangle(br, 70, 35, 624, 225);
                    g.FillRectangle(br, 70, 263, 624, 32);
                }
                foreach (var item in lbList) { item.Draw(g, item.ClientRectangle); }
                foreach (var item in gpList) { item.Draw(g); }
            }

            /// <summary>
            /// Single-choice group starting at -1 (nothing checked). Setting SelectedIndex in code
            /// only changes the check marks, while a user click through Btn_Click changes them and
            /// then raises SelectionChanged with the new index.
            /// </summary>
            class RadioGroup
            {
                public event Action<int> SelectionChanged;
                private int _SelectedIndex = -1;
                public int SelectedIndex
                {
                    get { return this._SelectedIndex; }
                    set
                    {
                        // Out-of-range values are dropped silently. Example: 2 on a two-radio
                        // group, or -1, leaves the current selection as it is.
                        if (value < 0 || value >= this.btnList.Count) { return; }
                        if (value == this._SelectedIndex) { return; }
                        // Unchecking every radio before checking the new one keeps at most one
                        // radio checked.
                        this.ClearState();
                        this._SelectedIndex = value;
                        this.btnList[value].Checked = true;
                    }
                }

                public DrwRadio Add(DrwRadio btn)
                {
                    // Both colours are fixed for every radio added. Radios added after
                    // InjectEevent has run get no Click handler, because that method loops over
                    // the list as it stood then.
                    btn.BoxColor = ColorCommon.CrComboBorder1;
                    btn.CheckedColor = ColorCommon.CrComboBorder1;
                    this.btnList.Add(btn);
                    return btn;
                }
                private void Btn_Click(object sender, EventArgs e)
                {
                    var t = sender as DrwRadio;
                    if (t != null)
                    {
                        // sender is always in btnList, since only these radios are given
                        // Btn_Click. Clicking the radio that is already selected does nothing, so
                        // a group can never be cleared back to none by the user.
                        var idx = this.btnList.IndexOf(t);
                        if (this.SelectedIndex != idx)
                        {
                            this.SelectedIndex = idx;
                            // Copying the delegate to a local before the null-conditional call is
                            // the usual pattern: a handler removed between the check and the call
                            // cannot make the invocation hit null.
                            var constSelectionChanged = this.SelectionChanged;
                            constSelectionChanged?.Invoke(idx);
                        }
                    }
                }
                private List<DrwRadio> btnList = new List<DrwRadio>();
                private void ClearState()
                {
                    foreach (var item in this.btnList) { item.Checked = false; }
                }
                public void Draw(Graphics g)
                {
                    foreach (var item in this.btnList) { item.Draw(g, item.ClientRectangle); }
                }
                public void RemoveEvent()
                {
                    foreach (var item in this.btnList) { item.Click -= Btn_Click; }
                }
                public void InjectEevent()
                {
                    foreach (var item in this.btnList) { item.Click += Btn_Click; }
                }
            }
        }



        /// <summary>
        /// Three sub-pages switched by btnGroupAlarm: 0 is the time table, 1 the sound table and 2
        /// the price warn view. Draw shows only the selected one, and the click handlers check that
        /// index before acting, because every table's controls stay alive.
        /// </summary>
        internal class PageAlarm : AModule, GALMEZA.UI.Core.ITabPage, System.Windows.Forms.IInjectToControl
        {
            FrmSetting frmSetting;
            DrwTable<AlarmTimeOption> tbTimeAlarm;//时间报警
            /// <summary>
            /// currentSetOption and currentSetSelect are set together when a time edit starts and
            /// cleared together when it ends. The pair is either both set or both cleared, and at
            /// most one row is edited at a time.
            /// </summary>
            AlarmType? currentSetOption;
            DrwTimeSelect currentSetSelect;

            private PriceWarn priceWarn;
            private DrwBtnGroup btnGroupAlarm;
            DrwTable<AlarmSoundOption> tbSoundAlarm;
            private const int RADIO_WIDTH = 40;
            private const int RADIO_MARGIN_TOP = 7;
            public PageAlarm(FrmSetting frm) : base(frm)
            {
                frmSetting = frm;
                // Must run before the table setup below, which reads both option lists from
                // alarmSetting. The local functions can be called here even though they are
                // declared further down.
                alarmSetting = this.GetRequiredService<AlarmSetting>();
                priceWarn = new PriceWarn(frm);
                InitTimeAlarmTable();
                InitSoundAlarmTable();

                btnGroupAlarm = new DrwBtnGroup(base.Control) { SwitchSize = new Size(90, 24) };
                // Switching to the time or sound sub-page repaints that table's area and disposes
                // priceWarn. The price sub-page calls Show, and Draw also calls Show again
                // whenever priceWarn has no child controls.
                Style.SetStyleToButtonTabHLikeLable(btnGroupAlarm.Add("时间提醒", (object s, EventArgs e) =>
                {
                    this.Control.Invalidate(this.tbTimeAlarm.ClientRectangle);

                    priceWarn.Dispose();
                }));
                Style.SetStyleToButtonTabHLikeLable(btnGroupAlarm.Add("声音提醒", (object s, EventArgs e) =>
                {
                    this.Control.Invalidate(this.tbSoundAlarm.ClientRectangle);
                    priceWarn.Dispose();
                }));
                Style.SetStyleToButtonTabHLikeLable(btnGroupAlarm.Add("到价提醒", (object s, EventArgs e) =>
                {
                    priceWarn.Show();
                    this.Control.Invalidate(priceWarn.ClientRectangle);
                }));
                btnGroupAlarm.SelectedIndex = 0;
                void InitTimeAlarmTable()
                {
                    tbTimeAlarm = new DrwTable<AlarmTimeOption>(this.Control);
                    // Columns are bound by property name through nameof, so renaming a property
                    // keeps the binding. Columns 1 (time) and 2 (state) are painted by
                    // TbTimeAlarmCustomDrawCell.
                    tbTimeAlarm.Columns.Add(new DrwTable<AlarmTimeOption>.ColumnHeader(nameof(AlarmTimeOption.Descption), "提醒内容", 258, 10) { StringFormat = StringFormats.MiddleLeft });
                    tbTimeAlarm.Columns.Add(new DrwTable<AlarmTimeOption>.ColumnHeader(nameof(AlarmTimeOption.Value), "时间设置", 254, 10) { StringFormat = StringFormats.MiddleLeft, IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
                    tbTimeAlarm.RowHeight = 28;
                    tbTimeAlarm.Columns.Add(new DrwTable<AlarmTimeOption>.ColumnHeader(nameof(AlarmTimeOption.IsEnable), "状态", 110, 10) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });

                    Style.TableSetCellPaddingIfFormatLeft(tbTimeAlarm);
                    tbTimeAlarm.IsDrawHGrid = true;
                    tbTimeAlarm.IsDrawVGrid = true;

                    var lstData = alarmSetting.GetList<AlarmTimeOption>();
                    foreach (var item in lstData)
                    {
                        // Each row owns its own edit button and radio. The button's Click goes to
                        // AlarmTimeButton_Click, which finds the row by comparing sender with each
                        // row's btnEdit.
                        item.btnEdit = new DrwButton(this.Control) { Icon = ProRes.icon_32_modify, MouseEnterIcon = ProRes.icon_32_modify_enter, BackColor = System.Drawing.Color.Transparent, MouseEnteredBgColor = System.Drawing.Color.Transparent };
                        item.btnEdit.Click += AlarmTimeButton_Click;
                        // Passing 0 binds this radio's toggle to the time sub-page; the sound rows
                        // pass 1.
                        item.btnEnable = CreateRadioButton(item.IsEnable, 0);
                    }
                    tbTimeAlarm.DataSource = lstData;
                    tbTimeAlarm.CustomDrawCell = TbTimeAlarmCustomDrawCell;

                }
                void InitSoundAlarmTable()
                {
                    tbSoundAlarm = new DrwTable<AlarmSoundOption>(this.Control);
                    this.tbTimeAlarm.RowHeight = 28;
                    tbSoundAlarm.Columns.Add(new DrwTable<AlarmSoundOption>.ColumnHeader(nameof(AlarmTimeOption.Descption), "功能说明", 478, 10) { StringFormat = StringFormats.MiddleLeft });
                    tbSoundAlarm.Columns.Add(new DrwTable<AlarmSoundOption>.ColumnHeader(nameof(AlarmTimeOption.IsEnable), "状态", 130, 10) { IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });

                    tbSoundAlarm.IsDrawHGrid = true;
                    tbSoundAlarm.IsDrawVGrid = true;

                    Style.TableSetCellPaddingIfFormatLeft(tbSoundAlarm);

                    IEnumerable<AlarmSoundOption> lstData = alarmSetting.GetList<AlarmSoundOption>();
                    foreach (var item in lstData)
                    {
                        item.btnEnable = CreateRadioButton(item.IsEnable, 1);
                    }

                    tbSoundAlarm.DataSource = lstData;
                    tbSoundAlarm.ForeColor = Color.White;
                    // The sound table's click handler is attached once here for the module's
                    // lifetime, unlike the time table's, which is attached and removed with
                    // injection. TbSoundAlarm_CellMouseClick therefore checks the sub-page index
                    // itself.
                    tbSoundAlarm.CellMouseClick += TbSoundAlarm_CellMouseClick;
                    tbSoundAlarm.CustomDrawCell = TbSoundAlarmCustomDrawCell;
                }
            }


            /// <summary>
            /// Centres a 26×16 radio in the state column. Example: a cell at (500, 100) of 130×28
            /// gives (500 + 52, 100 + 6) = (552, 106).
            /// </summary>
            private string TbSoundAlarmCustomDrawCell(int row, int col, AlarmSoundOption item, RectangleF rct, bool isSelected, Graphics g)
            {
                if (col == 1)
                {
                    float width = 26;
                    RectangleF btnRectangle = new RectangleF(rct.X + (rct.Width - width) / 2, rct.Y + (rct.Height - 16) / 2, width, 16);
                    item.btnEnable.Draw(g, Rectangle.Truncate(btnRectangle));
                }
                return string.Empty;
            }

            /// <summary>
            /// Column 1 shows the time editor for the row being edited, and for every other row the
            /// HH:mm:ss text followed by an edit button. Column 2 centres the row's enable radio
            /// the same way the sound table does.
            /// </summary>
            private string TbTimeAlarmCustomDrawCell(int row, int col, AlarmTimeOption item, RectangleF rct, bool isSelected, Graphics g)
            {
                if (col == 1)
                {
                    if (currentSetOption.HasValue && currentSetOption.Value == item.Option && currentSetSelect != null)
                    {
                        currentSetSelect.Draw(g, Rectangle.Truncate(rct));
                    }
                    else
                    {
                        var str = item.Value.ToString("HH:mm:ss");
                        SizeF sf = g.MeasureString(str, FontCommon.FormTitleFont);
                        // strRect is the measured text box, vertically centred in the cell, and is
                        // kept on the row. TbAlarmSetting_CellMouseClick uses it to tell a click
                        // on the text from a click on empty cell space.
                        item.strRect = new RectangleF(new PointF(rct.X, rct.Y + (rct.Height - sf.Height) / 2), sf);
                        g.DrawString(str, FontCommon.FormTitleFont, new SolidBrush(this.tbTimeAlarm.ForeColor), item.strRect, CmptSet.TableStringFmt);

                        // The edit icon is 18×18, placed 14 pixels after the text and centred
                        // vertically. With a row height of 28 it sits 5 pixels below the cell top.
                        item.btnEdit.Draw(g, new Rectangle((int)(rct.X + sf.Width + 14), (int)(rct.Y + (rct.Height - 18) / 2), 18, 18));
                    }
                }
                if (col == 2)
                {
                    float width = 26;
                    RectangleF btnRectangle = new RectangleF(rct.X + (rct.Width - width) / 2, rct.Y + (rct.Height - 16) / 2, width, 16);
                    item.btnEnable.Draw(g, Rectangle.Truncate(btnRectangle));
                }
                return string.Empty;
            }


            /// <summary>
            /// One handler both starts and commits a time edit. The first row in list order that
            /// either matches the open edit or owns the clicked button wins. If the edited row
            /// comes first, the click commits it and closes the editor. If the clicked row comes
            /// first, the open editor is disposed without copying its time and the clicked row
            /// opens instead.
            /// </summary>
            private void AlarmTimeButton_Click(object sender, EventArgs e)
            {
                if (!HadInjectEventToControl)
                {
                    return;
                }

                // Edits only happen while the time sub-page is showing; clicks routed here from
                // the other sub-pages are ignored.
                if (btnGroupAlarm.SelectedIndex != 0)
                {
                    return;
                }
                foreach (var item in alarmSetting.GetList<AlarmTimeOption>())
                {
                    if (currentSetOption.HasValue && currentSetOption == item.Option && currentSetSelect != null)
                    {
                        // A Time equal to default(DateTime) leaves the stored value unchanged, but
                        // the editor still closes and the setting is still saved.
                        if (this.currentSetSelect.Time != default(DateTime))
                        {
                            item.Value = currentSetSelect.Time;
                        }
                        currentSetSelect.Dispose();
                        currentSetSelect = null;
                        currentSetOption = null;
                        this.Invalidate(this.tbTimeAlarm.ClientRectangle);
                        this.alarmSetting.Save();
                        break;
                    }

                    if (item.btnEdit == sender)
                    {
                        // Disposes any editor still open before replacing it; its time is not
                        // copied to its row.
                        currentSetSelect?.Dispose();
                        currentSetOption = item.Option;
                        currentSetSelect = new DrwTimeSelect(this.Control, item.Value) { VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Center };
                        // The new editor opens with the hour part focused.
                        currentSetSelect.Foucs(DrwTimeSelect.TimePartion.Hour);
                        this.Invalidate(this.tbTimeAlarm.ClientRectangle);
                        break;
                    }
                }
            }


            public override void Draw(Graphics g, Rectangle rect)
            {
                // Sub-tab strip at y 34 to 60, then content from y 63 (34 + 26 + 3) with a height
                // of 196, ending at 259. The shortcut page uses the same offsets, so both line up
                // when switching tabs.
                var rctBtn = new Rectangle(70, 34, 624, 26);
                btnGroupAlarm.Draw(g, rctBtn);
                var rct = new Rectangle(70, 34 + 26 + 3, 624, 196);
                if (btnGroupAlarm.SelectedIndex == 0)
                {
                    tbTimeAlarm.Draw(g, rct);
                }
                else
                {
                    if (btnGroupAlarm.SelectedIndex == 1)
                    {
                        tbSoundAlarm.Draw(g, rct);
                    }
                    else
                    {
                        if (btnGroupAlarm.SelectedIndex == 2)
                        {
                            // The price view's controls can be cleared from outside, for example
                            // by tabSet_Click. Calling Show when none are present brings them back
                            // on the next paint.
                            if (priceWarn.Control.Controls.Count == 0)
                            {
                                priceWarn.Show();
                            }
                            priceWarn.Draw(g, rct);
                        }
                    }
                }
            }
            /// <summary>
            /// The captured selectIndex ties the radio to one sub-page: its Click flips Checked
            /// only while that sub-page is showing. A click arriving while the other table is
            /// visible leaves it unchanged.
            /// </summary>
            DrwRadio CreateRadioButton(bool isChecked, int selectIndex)
            {
                var btn = Style.CreateRadioButton(this.Control);
                btn.Checked = isChecked;
                btn.Click += (object s, EventArgs e) =>
                {
                    if (btnGroupAlarm.SelectedIndex == selectIndex)
                    {
                        (s as DrwRadio).Checked = !(s as DrwRadio).Checked;
                    }
                };
                return btn;
            }

            /// <summary>
            /// On the time table, a click on a row's time text opens that row for editing through
            /// its edit button's OnClick, but only when no editor is open. A click inside the state
            /// radio's rectangle flips IsEnable and saves immediately.
            /// </summary>
            private void TbAlarmSetting_CellMouseClick(object sender, TableCellMouseClickEventArgs<AlarmTimeOption> e)
            {
                if (btnGroupAlarm.SelectedIndex == 0)
                {
                    if (e.ColumnIndex == 1 && currentSetSelect == null)
                    {
                        if (e.Element.strRect.Contains(e.X, e.Y))
                        {
                            e.Element.btnEdit.OnClick(new EventArgs());
                        }
                    }
                    if (e.ColumnIndex == 2)
                    {
                        if (e.Element.btnEnable.ClientRectangle.Contains(new Point(e.X, e.Y)))
                        {
                            e.Element.IsEnable = !e.Element.IsEnable;
                            this.alarmSetting.Save();
                        }
                    }
                }
            }
            /// <summary>
            /// Flips the sound option, saves, and plays the row's sound only when it has just been
            /// switched on. A row without a Player simply stays silent.
            /// </summary>
            private void TbSoundAlarm_CellMouseClick(object sender, TableCellMouseClickEventArgs<AlarmSoundOption> e)
            {
                if (btnGroupAlarm.SelectedIndex == 1)
                {
                    if (e.Element.btnEnable.ClientRectangle.Contains(new Point(e.X, e.Y)))
                    {
                        e.Element.IsEnable = !e.Element.IsEnable;
                        this.alarmSetting.Save();

                        if (e.Element.IsEnable)
                        {
                            e.Element.Player?.Play();
                        }
                    }
                }
            }


            void System.Windows.Forms.IInjectToControl.InjectEventToControl(Control control)
            {
                HadInjectEventToControl = true;
                control.KeyDown += Control_KeyDown;
                control.MouseDown += Control_MouseDown;
                // The time table's click is hooked here and not in the constructor, so time rows
                // react only while the page is injected. btnGroupAlarm hooks its own buttons onto
                // the same control.
                tbTimeAlarm.CellMouseClick += TbAlarmSetting_CellMouseClick;
                btnGroupAlarm.InjectEventToControl(control);

            }
            void System.Windows.Forms.IInjectToControl.RemoveEventFromControl(Control control)
            {
                HadInjectEventToControl = false;
                control.KeyDown -= Control_KeyDown;
                control.MouseDown -= Control_MouseDown;
                tbTimeAlarm.CellMouseClick -= TbAlarmSetting_CellMouseClick;
                btnGroupAlarm.RemoveEventFromControl(control);

                // Leaving the page throws away an open time edit without copying its value or
                // saving.
                currentSetSelect?.Dispose();
                currentSetSelect = null;
                currentSetOption = null;
            }

            private void Control_MouseDown(object sender, MouseEventArgs e)
            {
                // A mouse press outside the open time editor commits it. The press is routed
                // through the edited row's edit button, so it follows the same path as a second
                // click on that button, including the injected and sub-page checks.
                if (currentSetOption != null && currentSetSelect != null)
                {
                    if (!this.currentSetSelect.ClientRectangle.Contains(e.Location))
                    {
                        alarmSetting.Get<AlarmTimeOption>(currentSetOption.Value).btnEdit.OnClick(new EventArgs());
                    }
                }
            }

            bool HadInjectEventToControl;
            AlarmSetting alarmSetting;
            private void Control_KeyDown(object sender, KeyEventArgs e)
            {
                if (currentSetOption != null)
                {
                    // Enter commits the open edit the same way. Other keys are left to whatever
                    // handles them, such as the time editor itself.
                    if (e.KeyCode == Keys.Return)
                    {

                        alarmSetting.Get<AlarmTimeOption>(currentSetOption.Value).btnEdit.OnClick(new EventArgs());
                    }
                }
            }


        }
        /// <summary>
        /// Shows either a placeholder or the CmptLayout view, depending on whether Layout reports a
        /// current layout. The add button below saves the window layout.
        /// </summary>
        private class CmptSetPageLayout : AModule, GALMEZA.UI.Core.ITabPage, System.Windows.Forms.IInjectToControl
        {
            FrmSetting frmSetting;
            CmptLayout cmptLayout1;
            string currentLayout;
            DrwButton btnSaveLayout;

            public CmptSetPageLayout(FrmSetting control)
                : base(control)
            {
                frmSetting = control;
                cmptLayout1 = new CmptLayout(Control);
                cmptLayout1.Text = "当 前";
                btnSaveLayout = new DrwButton(Control) { Text = "添加" };
                UpdateLayout();
            }
            /// <summary>
            /// The layout view's Delete event re-reads Layout.CurrentLayout, so the page switches
            /// back to the placeholder once the stored layout is gone.
            /// </summary>
            private void cmptLayoutDelete(object sender, EventArgs e)
            {
                UpdateLayout();
            }
            private void UpdateLayout()
            {
                // currentLayout is only a cached copy of Layout.CurrentLayout; Draw decides
                // between placeholder and layout view by whether it is null or empty.
                currentLayout = Layout.CurrentLayout;
            }

            void System.Windows.Forms.IInjectToControl.InjectEventToControl(Control control)
            {
                cmptLayout1.Delete += cmptLayoutDelete;
                btnSaveLayout.Click += BtnSaveLayout_Click;
            }

            void System.Windows.Forms.IInjectToControl.RemoveEventFromControl(Control control)
            {
                cmptLayout1.Delete -= cmptLayoutDelete;
                btnSaveLayout.Click -= BtnSaveLayout_Click;
            }

            public override void Draw(Graphics g, Rectangle rect)
            {
                var clientpadding = frmSetting.ClientPadding;
                if (string.IsNullOrEmpty(currentLayout))
                {
                    var rect2 = rect;
                    // The placeholder area is the page minus 40 pixels at the bottom, kept at
                    // least 260 high and 250 wide. Example: rect 700×300 gives 260 − 40 = 220,
                    // raised back to 260.
                    rect2.Height -= 40;
                    rect2.Height = Math.Max(260, rect2.Height);
                    rect2.Width = Math.Max(250, rect2.Width);
                    using (var br = new SolidBrush(Color.FromArgb(196, 196, 201)))
                    {
                        g.DrawString("真遗憾~\n您还没有保存布局",
                            new Font("微软雅黑", 20, FontStyle.Bold, GraphicsUnit.Pixel),
                            br,
                            rect2,
                            StringFormats.MiddleCenter);
                    }
                }
                else
                {
                    cmptLayout1.Draw(g, new Rectangle(70, 33, 622, 200));
                }
                // The add button is drawn in both branches, right-aligned 8 pixels inside the page
                // at y 288.
                Style.DrawButtonsForMessage(g, rect.Right - 8, 288, btnSaveLayout);
            }

            private App_Code.Global.TableHeadLayout tableHeadLayout = new App_Code.Global.TableHeadLayout();
            /// <summary>
            /// The first save needs no confirmation. Overwriting asks first, and only in that
            /// branch are the layout view snapped and the table-head layout saved. UpdateLayout
            /// then re-reads Layout.CurrentLayout, so the cache follows Layout rather than
            /// SaveLayout's return value.
            /// </summary>
            private void BtnSaveLayout_Click(object sender, EventArgs e)
            {
                if (string.IsNullOrEmpty(currentLayout))
                {
                    currentLayout = Layout.SaveLayout();
                }
                else
                {
                    if (DialogResult.Yes == FrmMsg.ShowDialog(null, new Size(240, 116), "添加提示", "请确认是否覆盖当前布局?", true))
                    {
                        currentLayout = Layout.SaveLayout();
                        cmptLayout1.Snap();
                        App_Code.Global.TableHeadLayout.Save();
                    }
                }
                UpdateLayout();
            }
        }
        /// <summary>
        /// Edits key bindings for the system and trade lists in one table and hands the futures
        /// list to FrmSetQHShortCuts. Keys go to the row selected in the key column: a click
        /// selects it, and the host control's KeyDown assigns the key.
        /// </summary>
        private class CmptSetPageShortCut : AModule, GALMEZA.UI.Core.ITabPage, System.Windows.Forms.IInjectToControl
        {
            private FrmSetting frmSetting;
            private DrwTable<ShortCutObject> tbShortCuts;

            private DrwBtnGroup btnGroupShortCuts;
            private DrwButton btnQHShow;
            private DrwButton btnRestoreShortCuts;
            private DrwButton btnSaveShortCuts;
            private List<ShortCutObject> _qhShortCuts;
            private List<ShortCutObject> _noQhShortCuts;
            private List<ShortCutObject> _wholeShortCuts;
            private List<ShortCutObject> _tradeShortCuts;

            /// <summary>
            /// The row currently capturing a key. _currentDataKeyChanged is reset only when a
            /// different row, or null, is assigned, so it records whether a key has arrived since
            /// that row was selected.
            /// </summary>
            private ShortCutObject CurrentData
            {
                get { return this.__CurrentData; }
                set
                {
                    if (this.__CurrentData != value)
                    {
                        this._currentDataKeyChanged = false;
                        this.__CurrentData = value;
                    }
                }
            }
            private ShortCutObject __CurrentData;
            private bool _currentDataKeyChanged;

            public CmptSetPageShortCut(FrmSetting control)
                : base(control)
            {
                frmSetting = control;
                tbShortCuts = new DrwTable<ShortCutObject>(this.Control);
                tbShortCuts.RowHeight = 28;

                tbShortCuts.ShowScrollBar = true;
                tbShortCuts.NeedScrollBar = true;
                tbShortCuts.IsDrawHGrid = true;
                tbShortCuts.IsDrawVGrid = true;
                tbShortCuts.SetScrollBar(true);
                tbShortCuts.showTableScrollBar();
                tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.Name), "功能说明", 259, 100) { StringFormat = StringFormats.MiddleLeft });
                tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.KeyName), "快捷键", 248, 100) { StringFormat = StringFormats.MiddleLeft, IsDrawCustom = true });
                tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.Desription), "参数说明", 116, 100) { StringFormat = StringFormats.MiddleLeft });

                Style.TableSetCellPaddingIfFormatLeft(tbShortCuts);

                // Hover background for the key column, except on the selected row, which gets a
                // frame instead. The rectangle is moved left by the column's padding so the
                // highlight also covers the padded strip.
                tbShortCuts.CustomMouseEnterCell = (int row, int col, ShortCutObject st, RectangleF rect, Graphics g) =>
                {
                    if (1 == col && st != CurrentData)
                    {
                        if (col < this.tbShortCuts.Columns.Count)
                        {
                            var t = tbShortCuts.Columns[col];
                            if (t.IsCellPadding)
                            {
                                rect.X -= t.CellPadding.Left;
                            }
                            Style.DrawSelectedBg(rect, g);
                        }
                    }
                };
                // In the key column, the selected row gets a frame, and until a key arrives the
                // delegate returns a single space rather than string.Empty. Every other cell
                // returns string.Empty.
                tbShortCuts.CustomDrawCell = (int row, int col, ShortCutObject st, RectangleF rect, bool isMouseEnter, Graphics g) =>
                {
                    if (1 == col)
                    {
                        if (st == CurrentData)
                        {
                            if (col < this.tbShortCuts.Columns.Count)
                            {
                                var t = tbShortCuts.Columns[col];
                                if (t.IsCellPadding)
                                {
                                    rect.X -= t.CellPadding.Left;
                                }
                                Style.DrawSelectedFrame(rect, g);
                            }
                            if (!this._currentDataKeyChanged)
                            {
                                return " ";
                            }
                        }
                    }
                    return string.Empty;
                };

                this.btnGroupShortCuts = new DrwBtnGroup(this.Control) { SwitchSize = new Size(90, 24) };
                // One button per DicManager key, the system group first: SetSource shows the system
                // list at index 0 and the trade list at 1.
                foreach (var str in ShortCuts.DicManager.Keys.OrderBy(k => k != "系统快捷键"))
                {
                    Style.SetStyleToButtonTabHLikeLable(this.btnGroupShortCuts.Add(str, this.SetSource));
                }

                //分模块最好
                _qhShortCuts = new List<ShortCutObject>();
                _noQhShortCuts = new List<ShortCutObject>();
                var stQHShortCut = new List<ShortCutObject>();
                foreach (var item in ShortCuts.DicManager.Values)
                {
                    // Reusing one scratch list is fine: AddRange copies its elements into
                    // _qhShortCuts before the next group clears it.
                    stQHShortCut.Clear();
                    foreach (var st in item)
                    {
                        if (st.Name.IndexOf("（限期货）", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            stQHShortCut.Add(st);
                            continue;
                        }
                        _noQhShortCuts.Add(st);
                    }

                    // Removal happens in a second loop because removing items from a List while a
                    // foreach enumerates it throws InvalidOperationException.
                    foreach (var st in stQHShortCut)
                    {
                        item.Remove(st);
                        st.Name = st.Name.Replace("（限期货）", "");
                    }

                    _qhShortCuts.AddRange(stQHShortCut);
                }


                //划分为两个
                _wholeShortCuts = new List<ShortCutObject>();
                _tradeShortCuts = new List<ShortCutObject>();

                // Rows of the system group go to the whole list. The two change-order rows are
                // held back and appended after every other trade row. Example: trade rows [A,
                // 提交改单, B] become [A, B, 提交改单].
                List<ShortCutObject> stChangeOrder = new List<ShortCutObject>();
                foreach (var item in _noQhShortCuts)
                {
                    if (item.GroupName == "系统快捷键")
                    {
                        _wholeShortCuts.Add(item);
                    }
                    else if (item.Name.Equals("提交改单") || item.Name.Equals("撤销改单"))
                    {
                        stChangeOrder.Add(item);
                    }
                    else
                    {
                        _tradeShortCuts.Add(item);
                    }
                }
                foreach (var st in stChangeOrder)
                {
                    _tradeShortCuts.Add(st);
                }

                this.btnRestoreShortCuts = new DrwButton(this.Control) { Text = "恢复默认" };
                this.btnSaveShortCuts = new DrwButton(this.Control) { Text = "保存" };

                Style.SetStyleToButtonTabNoBack(this.btnRestoreShortCuts);



                this.btnQHShow = new DrwButton(control) { Text = "设置" };
                // The group opens on index 0, the system list; SetSource maps the indices to the
                // lists.
                btnGroupShortCuts.SelectedIndex = 0;
            }
            void System.Windows.Forms.IInjectToControl.InjectEventToControl(Control control)
            {
                // Keys, clicks and loss of focus are all taken from the host control; the table's
                // own CellMouseClick only picks the row. RemoveEventFromControl undoes each of
                // these in turn.
                control.KeyDown += Control_KeyDown;
                tbShortCuts.CellMouseClick += TbShortCuts_CellMouseClick;
                control.MouseClick += Control_MouseClick;
                this.btnRestoreShortCuts.Click += BtnRestoreShortCuts_Click;
                this.btnSaveShortCuts.Click += BtnSaveShortCuts_Click;
                this.btnQHShow.Click += BtnQHShow_Click;

                btnGroupShortCuts.InjectEventToControl(control);
                control.LostFocus += Control_LostFocus;

            }
            void System.Windows.Forms.IInjectToControl.RemoveEventFromControl(Control control)
            {
                control.KeyDown -= Control_KeyDown;
                control.MouseClick -= Control_MouseClick;
                tbShortCuts.CellMouseClick -= TbShortCuts_CellMouseClick;
                this.btnRestoreShortCuts.Click -= BtnRestoreShortCuts_Click;
                this.btnSaveShortCuts.Click -= BtnSaveShortCuts_Click;
                this.btnQHShow.Click -= BtnQHShow_Click;

                btnGroupShortCuts.RemoveEventFromControl(control);
                control.LostFocus -= Control_LostFocus;

                // Leaving the page drops the row selection, so a later KeyDown cannot change a
                // binding that is no longer on screen.
                CurrentData = null;
            }
            readonly Brush brushKey = new SolidBrush(Color.FromArgb(51, 51, 51));

            private void Control_MouseClick(object sender, MouseEventArgs e)
            {
                // A click anywhere outside the table ends key capture.
                if (!tbShortCuts.ClientRectangle.Contains(e.Location))
                {
                    CurrentData = null;
                }
            }

            private void TbShortCuts_CellMouseClick(object sender, TableCellMouseClickEventArgs<ShortCutObject> e)
            {
                // Clearing first and then assigning means a second click on the same key cell
                // still resets _currentDataKeyChanged, because the setter sees null and then a
                // row. A click on any other column ends capture.
                CurrentData = null;
                if (e.ColumnIndex == 1)
                {
                    CurrentData = e.Element;
                }
            }

            private void Control_LostFocus(object sender, EventArgs e)
            {
                CurrentData = null;
            }

            private void Control_KeyDown(object sender, KeyEventArgs e)
            {
                if (CurrentData != null)
                {
                    SetKey(CurrentData, e);
                    // Set even when SetKey rejects the key, for example a bare Ctrl or a
                    // duplicate, so the cell stops showing the blank placeholder after any key
                    // press.
                    this._currentDataKeyChanged = true;
                    this.Invalidate();
                }
            }

            private void SetKey(ShortCutObject st, KeyEventArgs e)
            {
                // Backspace clears the binding to Keys.None instead of being taken as a key.
                if (e.KeyData == Keys.Back)
                {
                    st.PreSetKeys = Keys.None;
                    base.Invalidate();
                    return;
                }
                // Pressing only Ctrl, Shift or Alt (Keys.Menu) is ignored, so a combination is
                // captured once its main key arrives. Example: Ctrl+F1 gives KeyData Keys.Control
                // | Keys.F1. A key equal to the current one is also skipped.
                if (e.KeyData != st.PreSetKeys&&e.KeyCode!= Keys.ControlKey && e.KeyCode != Keys.ShiftKey &&e.KeyCode!=Keys.Menu)
                {
                    // A key that ShortCuts reports as already used by another row is not assigned,
                    // and the row keeps its previous key.
                    if (ShortCuts.TryFindFirstRepeatKeys(out var first, e.KeyData, st))
                    {
                    }
                    else
                    {
                        st.PreSetKeys = e.KeyData;
                    }
                }
            }
            private void SetSource(object sender, EventArgs e)
            {
                // Any other index leaves the table's data source unchanged.
                if (btnGroupShortCuts.SelectedIndex == 1)
                {
                    tbShortCuts.DataSource = this._tradeShortCuts;
                    this.tbShortCuts.Invalidate();
                    return;
                }
                if (btnGroupShortCuts.SelectedIndex == 0)
                {
                    tbShortCuts.DataSource = this._wholeShortCuts;
                    this.tbShortCuts.Invalidate();
                    return;
                }
            }

            private void BtnQHShow_Click(object sender, EventArgs e)
            {
                // The static HadShown flag allows only one futures window at a time; the window's
                // OnClosed clears it again.
                if (!FrmSetQHShortCuts.HadShown)
                {
                    FrmSetQHShortCuts.HadShown = true;

                    new FrmSetQHShortCuts(this).Show();
                }
            }

            private void BtnSaveShortCuts_Click(object sender, EventArgs e)
            {

                // Saves every non-futures row, system and trade together, whichever list the table
                // is showing.
                SaveShortCuts(this._noQhShortCuts);
            }
            private void SaveShortCuts(IEnumerable<ShortCutObject> stS)
            {
                // An empty list returns before the confirmation dialog; ShortCuts.Save runs only
                // after the user answers Yes.
                if (stS == null || stS.Count() == 0)
                {
                    return;
                }
                if (DialogResult.Yes == FrmMsg.ShowDialog(null, new Size(240, 116), "保存提示", "是否覆盖当前快捷键?"))
                {
                    ShortCuts.Save(stS);
                }
            }

            /// <summary>
            /// Restore runs without asking for confirmation and repaints the table so the restored
            /// keys show.
            /// </summary>
            private void Restore(IEnumerable<ShortCutObject> stS)
            {
                if (stS == null || stS.Count() == 0)
                {
                    return;
                }

                ShortCuts.Restore(stS);
                this.tbShortCuts.Invalidate();
            }
            private void BtnRestoreShortCuts_Click(object sender, EventArgs e)
            {
                Restore(this._noQhShortCuts);
            }

            public override void Draw(Graphics g, Rectangle rect)
            {
                this.ClientRectangle = rect;
                // Same strip and content offsets as the alarm page. The table runs from y 63 to
                // 265, and the restore and save buttons sit right-aligned at y 288.
                var rctBtn = new Rectangle(70, 34, 624, 26);
                btnGroupShortCuts.Draw(g, rctBtn);
                var rctTable = new Rectangle(70, 63, 624, 202);
                tbShortCuts.Draw(g, rctTable);
                Style.DrawButtonsForMessage(g, rect.Right - 8, 288, btnRestoreShortCuts, btnSaveShortCuts);
                btnQHShow.IsEnabled = false;
            }

            /// <summary>
            /// Shared, stateless column editors passed to TableInputTextBox.EnterEdit; they read
            /// and write a row's volume or price parameter as text.
            /// </summary>
            public static readonly TableCOLSelecter COLVolNum = new COL_VolNum();
            public static readonly TableCOLSelecter COLPricePara = new COL_PricePara();

            /// <summary>
            /// A separate window for the futures rows. It shares the row objects with the parent
            /// page, whose SetKey, SaveShortCuts and Restore it calls, and it adds inline editing
            /// of the volume and price parameters.
            /// </summary>
            class FrmSetQHShortCuts : NoBorderForm
            {
                public static bool HadShown;
                private CmptSetPageShortCut _father;
                private TableInputTextBox txtParaValue;
                private DrwTable<ShortCutObject> tbShortCuts;

                #region Data1

                public FrmSetQHShortCuts(CmptSetPageShortCut father)
                {
                    this.Icon = System.Drawing.Icon.FromHandle(ProRes.icon_Set.GetHicon());
                    this.IConImage = ProRes.icon_Set;
                    this.Desc = "期货交易快捷键设置";

                    this.Size = new Size(638, 308);
                    base.MaximizeBox = false;
                    base.MinimizeBox = false;
                    this.MouseClick += FrmSetQHShortCuts_MouseClick;
                    this.KeyDown += this.Control_KeyDown;
                    // txtParaValue is a real text box added to this form. The editing cells
                    // position and show it through EnterEdit, and a click elsewhere on the form
                    // hides it.
                    this.txtParaValue = new TableInputTextBox(this);
                    this.txtParaValue.PaddingEx = new System.Windows.Forms.Padding(5, 4, 5, 1);
                    base.Controls.Add(this.txtParaValue);
                    _father = father;
                    // The buttons copy their captions from the parent page's buttons, so both
                    // windows show the same text.
                    this.btnRestoreShortCuts = new DrwButton(this) { Text = father.btnRestoreShortCuts.Text };
                    this.btnSaveShortCuts = new DrwButton(this) { Text = father.btnSaveShortCuts.Text };

                    Style.SetStyleToButtonTabNoBack(this.btnRestoreShortCuts);


                    this.btnRestoreShortCuts.Click += BtnRestoreShortCuts_Click1;
                    this.btnSaveShortCuts.Click += BtnSaveShortCuts_Click1;


                    tbShortCuts = new DrwTable<ShortCutObject>(this);
                    tbShortCuts.RowHeight = 28;
                    tbShortCuts.IsDrawHGrid = true;
                    tbShortCuts.IsDrawVGrid = true;
                    tbShortCuts.SetScrollBar(true);
                    tbShortCuts.ShowScrollBar = true;
                    tbShortCuts.NeedScrollBar = true;
                    tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.Name), "期货交易", 132) { StringFormat = StringFormats.MiddleLeft });
                    tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.KeyName), "快捷键", 221) { StringFormat = StringFormats.MiddleLeft, IsDrawCustom = true });
                    tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.ParaVol), "数量", 153) { StringFormat = StringFormats.MiddleLeft, IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });
                    tbShortCuts.Columns.Add(new DrwTable<ShortCutObject>.ColumnHeader(nameof(ShortCutObject.ParaPrice), "变动单位", 116) { StringFormat = StringFormats.MiddleCenter, IsDrawCustom = true, DontAutoGetValueWhenStringNull = true });

                    Style.TableSetCellPaddingIfFormatLeft(tbShortCuts);

                    tbShortCuts.CustomMouseEnterCell = (int row, int col, ShortCutObject st, RectangleF rect, Graphics g) =>
                    {
                        // Hover is offered on the key column and, for rows whose default is not
                        // int.MinValue, on the volume and price columns. int.MinValue marks a
                        // parameter the row does not have.
                        if (1 == col || (col == 2 && st.ParaDefaultVol != int.MinValue) || (col == 3 && st.ParaDefaultPrice != int.MinValue))
                        {
                            if (st != CurrentData)
                            {
                                if (col < this.tbShortCuts.Columns.Count)
                                {
                                    var t = tbShortCuts.Columns[col];
                                    if (t.IsCellPadding)
                                    {
                                        rect.X -= t.CellPadding.Left;
                                    }
                                    Style.DrawSelectedBg(rect, g);
                                }
                            }
                        }
                    };
                    tbShortCuts.CustomDrawCell = CustomCell3Col;
                    tbShortCuts.CellMouseClick += TbShortCuts_CellMouseClick;
                    this.MouseClick += FrmSetQHShortCuts_MouseClick1;
                    // Binds the parent's own list. Keys and parameters edited here change the same
                    // objects that the parent's SaveShortCuts and Restore later receive.
                    tbShortCuts.DataSource = father._qhShortCuts;
                }

                private void FrmSetQHShortCuts_MouseClick1(object sender, MouseEventArgs e)
                {
                    if (!tbShortCuts.ClientRectangle.Contains(e.Location))
                    {
                        CurrentData = null;
                    }
                }

                private void BtnSaveShortCuts_Click1(object sender, EventArgs e)
                {
                    _father.SaveShortCuts(_father._qhShortCuts);
                }

                private void BtnRestoreShortCuts_Click1(object sender, EventArgs e)
                {
                    _father.Restore(_father._qhShortCuts);
                }

                protected override void OnMouseDown(MouseEventArgs e)
                {
                    // A left press in the top 36 pixels, outside the control box, releases capture
                    // and sends message 161 with argument 2 to the form's handle. This happens
                    // only when the form is movable and holds capture.
                    if (MouseButtons.Left == e.Button && base.Capture && base.Moveable)
                    {
                        if (!base.ControlBoxRectangle.Contains(e.Location) && e.Location.Y < 36)
                        {
                            Win32.ReleaseCapture();
                            Win32.SendMessage(base.FindForm().Handle, 161, 2, 0);
                        }
                    }
                }

                /// <summary>
                /// Same selection rule as the parent page's CurrentData, kept separately so that
                /// each window has its own selected row.
                /// </summary>
                private ShortCutObject CurrentData
                {
                    get { return this.__CurrentData; }
                    set
                    {
                        if (this.__CurrentData != value)
                        {
                            this._currentDataKeyChanged = false;
                            this.__CurrentData = value;
                        }
                    }
                }
                private ShortCutObject __CurrentData;
                private bool _currentDataKeyChanged;

                private DrwButton btnRestoreShortCuts;
                private DrwButton btnSaveShortCuts;

                protected override void OnClosed(EventArgs e)
                {
                    // Clearing the flag lets the parent's settings button open a new window after
                    // this one closes.
                    HadShown = false;
                }
                private void FrmSetQHShortCuts_MouseClick(object sender, MouseEventArgs e)
                {
                    // A click inside the visible text box leaves it open; any other click hides it
                    // and repaints. The second MouseClick handler, attached later, then clears the
                    // row selection when the click falls outside the table.
                    if (this.txtParaValue.Visible)
                    {
                        if (this.txtParaValue.Bounds.Contains(e.Location))
                        {
                            return;
                        }
                    }
                    txtParaValue.Visible = false;
                    this.Invalidate();
                }

                private void Control_KeyDown(object sender, KeyEventArgs e)
                {
                    if (CurrentData != null)
                    {
                        // Key capture uses the parent's SetKey, so Backspace, modifier, duplicate
                        // and same-key rules are identical in both windows.
                        _father.SetKey(CurrentData, e);
                        this._currentDataKeyChanged = true;
                        this.Invalidate();
                    }
                }



                private void TbShortCuts_CellMouseClick(object sender, TableCellMouseClickEventArgs<ShortCutObject> e)
                {
                    // Any click ends key capture first. The key column then selects the row, and
                    // the volume or price column opens the text box over the clicked cell only
                    // when that parameter exists (default not int.MinValue).
                    CurrentData = null;
                    if (e.Element == null)
                    {
                        return;
                    }
                    if (e.ColumnIndex == 1)
                    {
                        CurrentData = e.Element;
                        return;
                    }
                    if (e.ColumnIndex == 2)
                    {
                        if (e.Element.ParaDefaultVol != int.MinValue)
                        {
                            this.txtParaValue.EnterEdit(COLVolNum, e.Element, e.CellRectangle);
                            return;
                        }
                    }
                    else if (e.ColumnIndex == 3)
                    {
                        if (e.Element.ParaDefaultPrice != int.MinValue)
                        {
                            this.txtParaValue.EnterEdit(COLPricePara, e.Element, e.CellRectangle);
                        }
                    }

                }

                /// <summary>
                /// Key column as on the parent page. The volume column shows ParaVol only when it
                /// is above 0. The price column prefixes the value with a sign chosen from the row
                /// name.
                /// </summary>
                private string CustomCell3Col(int row, int col, ShortCutObject st, RectangleF rct, bool isSelected, Graphics g)
                {
                    if (1 == col)
                    {
                        if (st == CurrentData)
                        {
                            if (col < this.tbShortCuts.Columns.Count)
                            {
                                var t = tbShortCuts.Columns[col];
                                if (t.IsCellPadding)
                                {
                                    rct.X -= t.CellPadding.Left;
                                }
                                Style.DrawSelectedFrame(rct, g);
                            }
                            if (!this._currentDataKeyChanged)
                            {
                                return " ";
                            }
                        }
                    }
                    if (col == 2)
                    {
                        if (st.ParaVol > 0)
                        {
                            return st.ParaVol.ToString();
                        }
                    }
                    if (col == 3)
                    {
                        if (st.ParaPrice > 0)
                        {
                            // A name containing 买 gives "+", one containing 卖 but not 买 gives "-
                            // ", any other gives "± ". Example: ParaPrice 5 on a row whose name
                            // has 卖 renders "- 5".
                            return (st.Name.IndexOf("买") != -1 ? "+" : (st.Name.IndexOf("卖") != -1) ? "- " : "± ") + st.ParaPrice.ToString();
                        }
                    }

                    return string.Empty;
                }

                #endregion
                protected override void AddBackground(Graphics g)
                {
                    var rect = this.ClientRectangle;
                    // The table fills nearly the whole form (8, 33, 623×261), and the two buttons
                    // are drawn over its lower right at y 269.
                    var tableRect = new Rectangle(8, 33, 623, 261);

                    tbShortCuts.Draw(g, tableRect);
                    Style.DrawButtonsForMessage(g, rect.Right - 8, 269, btnRestoreShortCuts, btnSaveShortCuts);
                }
            }
            class COL_VolNum : TableCOLSelecter
            {


                public override string GetStringFromData(object dt)
                {
                    // Starting text is ParaVol only when ParaDefaultVol is positive. A row whose
                    // default is 0 passes the click check, which only excludes int.MinValue, but
                    // opens with empty text.
                    if (dt is ShortCutObject st && st.ParaDefaultVol > 0)
                    {
                        return st.ParaVol.ToString();
                    }
                    return string.Empty;
                }

                public override void SetStringToData(object obj, string text)
                {
                    // Only text that parses as a non-negative int is written, through SetParaVol.
                    // Example: "12" stores 12, while "-3", "" and "abc" leave the row unchanged.
                    if (obj is ShortCutObject st && int.TryParse(text, out int c) && c >= 0)
                    {
                        st.SetParaVol(c);
                    }
                }
                public override void TextBox_MouseWheel(System.Windows.Forms.TextBox txtBox, System.Windows.Forms.MouseEventArgs e)
                {
                    // Mouse-wheel handling is the base class's integer helper, shared with the
                    // price column.
                    TextBox_MouseWheel_Int(txtBox, e);
                }
            }
            class COL_PricePara : TableCOLSelecter
            {


                public override string GetStringFromData(object dt)
                {
                    // Same rule as the volume column, keyed on ParaDefaultPrice being positive.
                    if (dt is ShortCutObject st && st.ParaDefaultPrice > 0)
                    {
                        return st.ParaPrice.ToString();
                    }
                    return string.Empty;
                }

                public override void SetStringToData(object obj, string text)
                {
                    // Non-negative ints only, stored through SetParaPrice. Example: "0" is
                    // accepted and "1.5" is rejected by int.TryParse.
                    if (obj is ShortCutObject st && int.TryParse(text, out int c) && c >= 0)
                    {
                        st.SetParaPrice(c);
                    }
                }
                public override void TextBox_MouseWheel(System.Windows.Forms.TextBox txtBox, System.Windows.Forms.MouseEventArgs e)
                {
                    TextBox_MouseWheel_Int(txtBox, e);
                }
            }
        }
    }
}
