using GALMEZA.Common.Extends;
using GALMEZA.UI.Core.Controls;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Media;

namespace VTradePro.App_Code.Global
{
    /// <summary>
    /// 提醒类型
    /// </summary>
    public enum AlarmType
    {
        [Description("开盘提醒")]
        OpenRemind,
        [Description("午间收盘提醒")]
        CloseRemindOnMidday,
        [Description("午间开盘提醒")]
        OpenRemindOnMidday,
        [Description("收盘提醒")]
        CloseRemind,
        [Description("夜盘开盘提醒")]
        OpenRemindNight,
        [Description("夜盘收盘提醒")]
        CloseRemindNight,
        [Description("报警提示音")]
        AlarmRemind,
    }

    /// <summary>
    /// 提醒设置项。只有 Option、IsEnable（时间项另有 Value）写入 Alarm.Setup。
    /// </summary>
    public abstract class AlarmOptionBase
    {
        protected AlarmOptionBase(AlarmType option, bool isEnable)
        {
            Option = option;
            IsEnable = isEnable;
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AlarmType Option { get; }

        public bool IsEnable { get; set; }

        [JsonIgnore]
        public string Descption => Option.GetDescription();

        /// <summary>
        /// 设置页中该行的启用开关
        /// </summary>
        [JsonIgnore]
        public DrwRadio btnEnable;
    }

    /// <summary>
    /// 定时提醒
    /// </summary>
    public class AlarmTimeOption : AlarmOptionBase
    {
        public AlarmTimeOption(AlarmType option, DateTime value, bool isEnable) : base(option, isEnable)
        {
            Value = value;
        }

        public DateTime Value { get; set; }

        /// <summary>
        /// 设置页中该行的编辑按钮
        /// </summary>
        [JsonIgnore]
        public DrwButton btnEdit;

        /// <summary>
        /// 设置页中时间文字的区域
        /// </summary>
        [JsonIgnore]
        public RectangleF strRect;
    }

    /// <summary>
    /// 声音提醒
    /// </summary>
    public class AlarmSoundOption : AlarmOptionBase
    {
        public AlarmSoundOption(AlarmType option, bool isEnable) : base(option, isEnable)
        {
        }

        [JsonIgnore]
        public SoundPlayer Player { get; set; }
    }
}
