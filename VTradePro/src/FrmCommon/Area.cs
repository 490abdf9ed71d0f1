namespace VTradePro.FrmCommon
{
    /// <summary>
    /// 登录页的手机区号
    /// </summary>
    public class Area
    {
        public string AreaCode { get; set; }

        public string AreaDesc { get; set; }
    }
}
