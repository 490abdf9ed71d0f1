/*
 * Declares the contract for uploading client logs and for the per-account auto-sell stock list and
 * on/off flag, with layout and setting save hooks and access to user info.
 */
using GALMEZA.Service.Model;
using System.Collections.Generic;

namespace GALMEZA.Service.UserInfo
{
    public interface IUserInforService
    {
        /// <summary>
        /// 上传日志
        /// </summary>
        void UploadLog();
        void SaveLayOut(string layOut);
        void SaveLayOptionalStock(string layOut);
        void SaveSetting(string layOut);
        UserInfoData GetUserInfo();
        bool CheckHaveAutoSellStock(string stockCode);
        void AddAutoSellStockToDic(string stockCode);
        /// <summary>
        /// Keyed by stock code; the shown implementation stores the code as its own value.
        /// </summary>
        Dictionary<string, string> autoSellStockOpenDic { get; set; }
        void InitAutoSellStockOpenDic();
        void SaveAutoSellStatus();
        bool isAutoSellOpened { get; set; }
        void InitAutoSellStatus();
    }
}
