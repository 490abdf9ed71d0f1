using System;
using System.Drawing;
using System.IO;
using GALMEZA.Common.XML;
using PluginsManage;
using Xunit;

namespace Common.Tests
{
    public class PluginsTests
    {
        [Fact]
        public void PluginEntryIsWrittenOnceAndDeletedWithItsFile()
        {
            // 配置写在 ApplicationData 下，测试时指向临时目录
            string home = Path.Combine(Path.GetTempPath(), "vt-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VTradePro\\" + "Navigation.config";
            Assert.StartsWith(home, config);
            string dll = Path.Combine(home, "Demo.dll");
            File.WriteAllBytes(dll, new byte[] { 0 });

            Plugins plugins = Plugins.Instance();
            plugins.AddPi("Demo.DemoPlugin", dll, "演示", new Bitmap(16, 16));
            plugins.AddPi("Demo.DemoPlugin", dll, "演示", new Bitmap(16, 16));

            Assert.Equal(1, XmlHelper.GetNodes(config, "Navgation/NavBtns/NavBtn").Count);
            Assert.True(plugins.DeletePlugins(dll));
            Assert.False(File.Exists(dll));
            Assert.Equal(0, XmlHelper.GetNodes(config, "NavBtn").Count);
        }
    }
}
