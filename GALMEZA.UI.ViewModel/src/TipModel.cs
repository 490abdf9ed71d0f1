using System;

namespace GALMEZA.UI.ViewModel
{
    /// <summary>
    /// 存储UI数据的模型
    /// </summary>
    public class TipModel
    {
        /// <summary>
        /// 数据改变事件
        /// </summary>
        public EventHandler<decimal> ValueSetEvent;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        public decimal _innerValue;
        /// <summary>
        /// 值
        /// </summary>
        public decimal Value
        {
            get { return _innerValue; }
            set
            {
                    _innerValue = value;
                    // The event fires on every set, including when the value is unchanged and
                    // during construction, though no handler can be attached before the
                    // constructor finishes.
                    ValueSetEvent?.Invoke(this, value);
            }
        }

        /// <summary>
        /// 创建UIModel
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="value">值</param>
        public TipModel(string title, decimal value)
        {
            Title = title;
            // Setting through the property keeps the event path identical to later updates.
            Value = value;
        }
    }
}
