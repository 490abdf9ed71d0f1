/*
 * Holds the current system login account in one static, process-wide property.
 */
using GALMEZA.Service.Trade.Abstract;

namespace VTradePro
{
    public class UserPrm
    {

        /// <summary>
        /// 当前系统登录账户
        /// </summary>
        public static string SysLoginAccount {
            get;set; }
    }
}
