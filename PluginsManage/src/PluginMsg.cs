/*
 * Result of UploadPlugin: outcome, message text and, on success, the registered plugin.
 */
namespace PluginsManage
{
    public class PluginMsg
    {
        public PluginMsg()
        {
            // Starts as ERROR so that only an explicit success path reports SUCCESS.
            this.PiMsgType = PluginMsgType.ERROR;
        }

        public PluginMsgType PiMsgType
        {
            get;
            set;
        }

        public string PiMsg
        {
            get;
            set;
        }

        public object PiTag
        {
            get;
            set;
        }

        public PluginInfo PiInfo
        {
            get;
            set;
        }
    }
}
