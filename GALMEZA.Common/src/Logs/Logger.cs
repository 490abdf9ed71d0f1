using System;
using System.IO;
using System.Text;

namespace GALMEZA.Common.Logs
{
    /// <summary>
    /// 日志：每天一个文件 %USERPROFILE%\AppData\Roaming\VTradePro\Logs\log yyyy-MM-dd.txt
    /// </summary>
    public class Logger
    {
        private static readonly Logger singleton = new Logger();

        private readonly object lockObj = new object();

        public static Logger Singleton
        {
            get { return singleton; }
        }

        /// <summary>
        /// 日志目录
        /// </summary>
        public string LogPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", "Logs");

        public void Debug(string msg, Exception ex = null)
        {
            Write("DEBUG", msg, ex);
        }

        public void Info(string msg, Exception ex = null)
        {
            Write("INFO", msg, ex);
        }

        public void Warn(string msg, Exception ex = null)
        {
            Write("WARN", msg, ex);
        }

        public void Error(string msg, Exception ex = null)
        {
            Write("ERROR", msg, ex);
        }

        public void Error(Exception ex)
        {
            Write("ERROR", ex?.Message, ex);
        }

        private void Write(string level, string msg, Exception ex)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(" [").Append(level).Append("] ").Append(msg);
                if (ex != null)
                {
                    sb.AppendLine().Append(ex);
                }
                lock (lockObj)
                {
                    Directory.CreateDirectory(LogPath);
                    File.AppendAllText(Path.Combine(LogPath, "log" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), sb.AppendLine().ToString(), Encoding.UTF8);
                }
            }
            catch
            {
                // 写日志失败不影响业务
            }
        }
    }
}
