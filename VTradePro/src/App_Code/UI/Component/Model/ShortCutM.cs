namespace VTradePro.App_Code.UI.Component.Model
{
    public class ShortCutM
    {
        public GALMEZA.Service.Model.ShortcutType shortCutType { set; get; }
        /// <summary>
        /// 快捷键类型
        /// </summary>
        public int shortCutTypeId { get { return ((int)shortCutType); } }
        /// <summary>
        /// 快捷键名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 快捷键的代码
        /// </summary>
        public string KeyName { get; set; }
        /// <summary>
        /// 快捷键的描述
        /// </summary>
        public string Desription { get; set; }
    }
}
