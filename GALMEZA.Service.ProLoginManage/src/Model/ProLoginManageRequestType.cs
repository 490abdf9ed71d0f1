namespace GALMEZA.Service.ProLoginManage.Model
{
    /// <summary>
    /// 头表和消息类型
    /// </summary>
    public enum ProLoginManageRequestType
    {
        //热数据
        headBeat = 0,
        login = 1,
    }
}
