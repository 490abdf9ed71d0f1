namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 用户配置信息
    /// </summary>
    public class UserInfoData
    {
        /// <summary>
        /// The layout and setting fields hold JSON text that callers must parse.
        /// </summary>
        public string layout { get; set; }//布局，json格式化对象

        public string optionalStock { get; set; }//自选股筛选参数

        public string setting { get; set; }//配置，json格式化对象

    }
}
