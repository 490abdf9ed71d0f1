namespace GALMEZA.Service.Trade.Abstract.Interface
{
    /// <summary>
    /// Persistence and daily reset for conditions of both market types.
    /// </summary>
    public interface IConditionOperate
    {
        /// <summary>
        /// 设置条件单账户信息
        /// </summary>
        /// <param name="info"></param>
        void SetConditionInfo(IConditionInfo info);
        /// <summary>
        /// 保存条件单
        /// </summary>
        void SaveCondition();

        /// <summary>
        /// 加载条件单
        /// </summary>
        void LoadCondition();

        /// <summary>
        /// 清空条件单
        /// </summary>
        void ClearCondition();

        /// <summary>
        /// 定时清空条件单
        /// </summary>
        void TimerClearConditions();
    }
}
