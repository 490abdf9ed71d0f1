/*
 * Starts the desktop trading client: it sets up global exception logging, refuses to start when
 * drive C is short of space, and offers an automatic update before anything else runs. Building
 * the dependency-injection container runs on a background task while the login dialog is shown,
 * and every later step reads the provider from that task. After a successful login it starts the
 * shortcut hooks and runs the main bar form. Closing the login dialog instead only stops the
 * futures market service.
 */
using Microsoft.Extensions.DependencyInjection;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Market;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.Storage;
using GALMEZA.UI.Core;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VTradePro;
using VTradePro.FrmCommon;
using VTradeUpdater;

namespace VTradePro
{
    static class Program
    {
        /// <summary>
        /// Shared between Main, which passes its token to the loading animation, and Initialize,
        /// which cancels it once the container is built.
        /// </summary>
        static CancellationTokenSource ctsLoadAnimation = new CancellationTokenSource();

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Logger.Singleton.Info("用户打开程序 V" + Application.ProductVersion);

            // CatchException sends UI-thread exceptions to Application_ThreadException rather than
            // to the default crash dialog.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // This handler only logs; an unhandled exception on another thread still ends the
            // process.
            AppDomain.CurrentDomain.UnhandledException += ErrorHandler;
            Application.ThreadException += Application_ThreadException;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // Config must be loaded first, because the disk check and the update URLs both
                // read from it.
                ConfigHelper.InitConfigService();
                if (!CheckAvailableDiskSpace())
                {
                    return;
                }

                UpdateHelper autoUpdate = new UpdateHelper(ConfigHelper.GetConfig("VTradeUpdater", "VTradePro_Update_URL"),
                                                           ConfigHelper.GetConfig("VTradeUpdater", "VTradePro_Update_Info"),
                                                           new Version(Application.ProductVersion));

                // An update error, a declined dialog or a false result from StartUpdate all fall
                // through to normal startup.
                if (autoUpdate.CheckUpdate())
                {
                    if (new UpdateConfirmation().ShowDialog() == DialogResult.OK)
                    {
                        if(autoUpdate.StartUpdate())
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取最新版本失败:" + ex);
            }
            // Runs on the thread pool, so the container is built while the code below waits on it.
            Task<IServiceProvider> task = Task.Run(()=> Initialize());

            // Result blocks until Initialize has finished, so the login form only gets services
            // once the container exists.
            var symbolDataService = task.Result.GetService<ISymbolDataService>();
            var omsService = task.Result.GetService<IProOmsMiddleClient>();
            var loginManageService = task.Result.GetService<IProLoginManageClient>();
            if (new FrmLogin(symbolDataService, omsService, loginManageService).ShowDialog() == DialogResult.OK)
            {
                FrmCommon.FrmLoading.RunAnimation(ctsLoadAnimation.Token);
                IServiceProvider serviceProvider = task.Result;
                ShortCuts.Start(new System.Reflection.Assembly[]
                {
                typeof(GALMEZA.UI.Core.Forms.DefForm).Assembly,
                typeof(Program).Assembly
                });
                // Run blocks until the main form closes, so the shortcut hook is removed only at
                // shutdown.
                Application.Run(serviceProvider.GetRequiredService<FrmBarv4>());
                ShortCuts.UnInstallHook();
            }
            else
            {
                // 未登录就关闭: 期货行情的gRPC通道不停, 进程退出时会一直等它们
                task.Result.GetService<IFuturesMarketService>()?.StopAsync().Wait();
            }
        }


        /// <summary>
        /// 判断是否有充足的磁盘空间启动
        /// </summary>
        /// <returns></returns>
        private static bool CheckAvailableDiskSpace()
        {
            try
            {
                string strlimitDiskSpace = ConfigHelper.GetConfigByAppset("AppSetData", "limitspace");
                DriveInfo drive = new DriveInfo("C:");
                if (drive.IsReady)
                {
                    //磁盘剩余空间
                    var availableSpace = drive.AvailableFreeSpace / 1024.0 / 1024.0;
                    // With a limit of 4096 and 2048 MiB free, the user is warned and startup
                    // stops.
                    if (availableSpace < Double.Parse(strlimitDiskSpace))
                    {
                        FrmMsg.ShowDialog("系统提示", $"C盘剩余空间不足{strlimitDiskSpace}M,请先清理磁盘!");

                        return false;
                    }
                    return true;
                }
                // A drive that is not ready counts as enough space.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("启动程序时,获取C盘空间异常:{0}", ex));
                // Any error, including a limit value that will not parse, lets startup continue.
                return true;
            }
        }
        static IServiceProvider Initialize()
        {
            IServiceCollection serviceCollection = new ServiceCollection();
            Startup startup = new Startup();
            IServiceProvider serviceProvider = startup.ConfiguareSeriveces(serviceCollection).SetIModuleDIContainer();


            // Gives the data-export module a static way to resolve services from this container.
            GALMEZA.Service.DataExport.DIprovider.Getter = serviceProvider.GetService;
            FuturesCurrentInfo.Instance.futuresMarketService = serviceProvider.GetService<IFuturesMarketService>();
            // Cancelling here signals that setup is done; it runs before the provider is returned.
            ctsLoadAnimation.Cancel(); //自动关停
            return serviceProvider;
        }


        /// <summary>
        /// 捕获window窗体UI线程外异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void ErrorHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            // Only the message is logged, not the stack trace.
            Logger.Singleton.Error("全局非UI线程异常:" + ex.Message);
        }

        /// <summary>
        /// 捕获window窗体UI线程内异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs args)
        {
            Exception ex = args.Exception;
            Logger.Singleton.Error("捕获UI线程异常:" + ex.Message);
        }


    }
}
