using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Drawing;

namespace GALMEZA.UI.ViewModel
{
    /// <summary>
    /// Saved layout record; the window kind is serialized by enum name, so renaming a FormType
    /// member breaks saved layouts.
    /// </summary>
    public class FormInfoModel
    {
        /// <summary>
        /// 唯一标识个窗体的字符串
        /// </summary>
        public string Code;
        /// <summary>
        /// 窗体类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ModelEnum.FormType Type;
        /// <summary>
        /// 窗体矩形区域
        /// </summary>
        public Rectangle Rect;
        /// <summary>
        /// 表格列不可见
        /// </summary>
        public Dictionary<string, List<int>> TableColUnvisible = new Dictionary<string, List<int>>();

        /// <summary>
        /// 用于存储信息的字节数组
        /// </summary>
        public byte[] State;
    }
}
