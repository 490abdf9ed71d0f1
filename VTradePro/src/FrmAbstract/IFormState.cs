namespace VTradePro.FrmAbstract
{
    /// <summary>
    /// 窗体状态（按键保存的值，可序列化后随布局保存）
    /// </summary>
    public interface IFormState
    {
        object this[string index] { get; set; }

        int Count { get; }

        void Remove(string index);

        bool Deserialize(byte[] byteState);

        byte[] Serialize();
    }
}
