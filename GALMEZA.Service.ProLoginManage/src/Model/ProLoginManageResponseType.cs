/*
 * Response type codes read from the ResponseType field of incoming JSON frames.
 */
namespace GALMEZA.Service.ProLoginManage.Model
{
    /// <summary>
    /// 头表和消息类型
    /// </summary>
    public enum ProLoginManageResponseType
    {
        heartBeat = 0,
        accountKickOffOnline = 104,
    }
}
