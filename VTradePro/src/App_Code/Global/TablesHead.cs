/*
 * Holds one account's saved column-header layouts, one model per form.
 */
using GALMEZA.UI.ViewModel;
using System.Collections.Generic;

namespace VTradePro.App_Code.Global
{
    public class TablesHead
    {
        public string Account;
        public List<FormInfoModel> Models = new List<FormInfoModel>();
    }
}
