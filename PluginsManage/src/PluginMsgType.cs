/*
 * Outcome of an upload, carried in PluginMsg.PiMsgType.
 */
namespace PluginsManage
{
    public enum PluginMsgType
    {
        SUCCESS,
        ERROR
    }
}
