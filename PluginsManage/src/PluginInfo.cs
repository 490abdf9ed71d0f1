/*
 * Describes one registered plugin: its class name and DLL path, display data read from the plugin
 * instance, and enable flags persisted to the config.
 */
using System;
using System.Drawing;

namespace PluginsManage
{
    public class PluginInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        public Bitmap DisplayIcon { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// Written to the config in yyyy-MM-dd HH:mm:ss form.
        /// </summary>
        public DateTime EnableTime { get; set; }

        /// <summary>
        /// 开启程序后存的临时引用
        /// </summary>
        public object PiInstance { get; set; }
    }
}
