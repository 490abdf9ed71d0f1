/*
 * Contract whose name LoadPis and UploadPlugin look up on plugin types.
 */
namespace PluginsManage
{
    public interface IPlugin
    {
        void Initialize();
    }
}
