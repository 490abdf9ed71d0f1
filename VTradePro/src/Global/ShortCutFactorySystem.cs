/*
 * Registers two global hotkeys through ShortCutObject attributes. Ctrl+W brings the program's
 * trading, chart and dialog windows back into view. Ctrl+Q toggles the main bar window between
 * minimized and a centered normal state. Both find windows by scanning Application.OpenForms by
 * type, and both raise them with SetWindowToTop.
 */
using GALMEZA.UI.Core;
using System.Windows.Forms;
using VTradePro.FrmCommon;

namespace VTradePro.Global
{
    /// <summary>
    /// 全局快捷键
    /// </summary>
    [ShortCutFactory]
    public static class ShortCutFactorySystem
    {
        /// <summary>
        /// 是否禁止任何显示的操作
        /// </summary>
        static bool lockerForShowAllWin = false;

        /// <summary>
        /// 打开所有窗口快捷键
        /// </summary>
        [ShortCutObject("打开所有的窗口", Keys.Control | Keys.W, "ShortCutFactorySystem.ShowAllWin", "系统快捷键")]
        public static void ShowAllWin()
        {
            // Refuses a call while a previous one has not reset the flag.
            if (lockerForShowAllWin) return;
            lockerForShowAllWin = true;

            //相关的集合,需要被打开的集合
            System.Collections.Generic.List<Form> listWinForms = new System.Collections.Generic.List<Form>();
            //主窗口
            FrmBarv4 frmBarv4 = null;

            //循环所有打开的窗口
            foreach (Form frm in Application.OpenForms)
            {
                #region 主窗口→提示窗口

                if (frm is FrmBarv4)//记录主窗口
                {
                    frmBarv4 = frm as FrmBarv4;
                    continue;
                }
                // Windows of these types are included only when already visible, so hidden dialogs
                // stay hidden.
                if (frm is FrmPovision ||//提示窗口
                    frm is FrmSelfSelect ||//自选股
                    frm is FrmSetting ||//设置
                    frm is FrmTrade ||//交易信息
                    frm is FrmTimer ||//计时器
                    frm is FrmTradeMsg)//账号资金持有证券
                {
                    if (frm.Visible == false) continue;
                    listWinForms.Add(frm);
                    continue;
                }
                #endregion

                #region 期货→自选表
                // Windows of these types are included even when hidden and are made visible below.
                // Open forms of any other type are ignored.
                if (frm is FrmLogin ||//期货登录
                    frm is FrmPosition ||//期货持有证券
                    frm is FrmChartFutures ||//期货K线
                    frm is FrmFuturesLogin ||//期货账号切换
                    frm is FrmL2Futures ||//期货五档
                    frm is FrmTosFutures ||//期货分时
                    frm is FrmTradeFutures ||//期货交易
                    frm is FrmChart ||//股票K线
                    frm is FrmCondition ||//自选股
                    frm is VTradePro.FrmStock.FrmL2 ||//股票五档
                    frm is FrmStockLogin ||//股票交易账号切换
                    frm is FrmTos)//股票分时
                {
                    listWinForms.Add(frm);
                    continue;
                }
                #endregion

            }
            //如果没有找到主窗口,则取消本次操作
            if (frmBarv4 == null)
            {
                // Without the main bar window nothing is shown, and the flag is released so a
                // later press can run.
                lockerForShowAllWin = false;
                return;
            }


            //遍历所需要显示的窗口
            foreach (Form frm in listWinForms)
            {
                //是否处于隐藏
                if (frm.Visible == false)
                {
                    //取消隐藏
                    frm.Visible = true;
                }
                //还原窗口状态
                frm.WindowState = FormWindowState.Normal;
                //设置窗口到最上端
                SetWindowToTop(frm);
            }
            lockerForShowAllWin = false;
        }

        #region 设置在最上方
        //设置在最高层

        public static void SetWindowToTop(Form frm)
        {
            if (frm == null) return;
            // Setting the window topmost and then not topmost lifts it above other windows,
            // including other programs' windows, without leaving it pinned there. The flags keep
            // its size, position and activation unchanged, and the asynchronous flag means the
            // call does not wait for the window's owning thread.
            Win32.SetWindowPos(frm.Handle, HWND_TOPMOST, 0, 0, 0, 0, (int)(
                SetWindowPosFlags.SWP_NOACTIVATE
                | SetWindowPosFlags.SWP_NOSIZE
                | SetWindowPosFlags.SWP_NOMOVE
                | SetWindowPosFlags.SWP_ASYNCWINDOWPOS
                ));

            Win32.SetWindowPos(frm.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, (int)(
                SetWindowPosFlags.SWP_NOACTIVATE
                | SetWindowPosFlags.SWP_NOSIZE
                | SetWindowPosFlags.SWP_NOMOVE
                | SetWindowPosFlags.SWP_ASYNCWINDOWPOS
                ));
        }

        /// <summary>
        /// These are the standard Win32 insert-after values for topmost and not topmost.
        /// </summary>
        private const int HWND_TOPMOST = -1;

        private const int HWND_NOTOPMOST = -2;

        /// <summary>
        /// The values match the Win32 SetWindowPos flag constants of the same names.
        /// </summary>
        private enum SetWindowPosFlags
        {
            SWP_NOSIZE = 0x1,
            SWP_NOMOVE = 0x2,
            SWP_NOACTIVATE = 0x10,
            SWP_ASYNCWINDOWPOS = 0x4000,
        }
        #endregion


        /// <summary>
        /// 打开/隐藏主窗口
        /// </summary>
        [ShortCutObject("打开/隐藏主窗口", Keys.Control | Keys.Q, "ShortCutFactorySystem.CmdShowHideFrmBarv", "系统快捷键")]
        static void CmdShowHideFrmBarv()
        {

            //循环所有打开的窗口
            foreach (Form frm in Application.OpenForms)
            {
                // Only the first FrmBarv4 found is handled, and the method returns after it.
                if (frm is FrmBarv4)//记录主窗口
                {
                    FrmBarv4 frmMain = frm as FrmBarv4;
                    //是否处于隐藏
                    if (frmMain.Visible == false)
                    {
                        //取消隐藏
                        frmMain.Visible = true;
                    }
                    //是否最小化,是:还原主窗口,否:最小化主窗口
                    frmMain.WindowState = frmMain.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : FormWindowState.Minimized;
                    //设置窗口到最上端
                    SetWindowToTop(frmMain);
                    //显示在中间
                    frmMain.Left = (Screen.PrimaryScreen.Bounds.Width - frmMain.Width) / 2;
                    frmMain.Top = (Screen.PrimaryScreen.Bounds.Height - frmMain.Height) / 2;
                    frmMain.Activate();
                    frmMain.Focus();
                    return;
                }
            }
        }



    }
}
