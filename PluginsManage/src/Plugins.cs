/*
 * Keeps one process-wide registry of plugin classes found by loading DLLs from their bytes, with
 * each plugin recorded as a NavBtn entry in an XML config under the user's application-data
 * folder. Instance builds the registry once and fills it through LoadPis, which rereads each
 * listed DLL and registers qualifying types through AddPi. AddPi appends to the shared static list
 * and writes the config, UploadPlugin copies in and registers a new DLL, StartPlugin instantiates
 * a class and invokes a named method, and DeletePlugins removes the config entry, file and list
 * item together.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Common.XML;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;

namespace PluginsManage
{
    public class Plugins
    {
        private static readonly object obj = new object();

        private static Plugins pi;

        /// <summary>
        /// Created inside Instance before LoadPis runs, so every AddPi call made during loading has
        /// a list to append to.
        /// </summary>
        private static List<PluginInfo> LstPi { get; set; }

        private Plugins()
        { }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops a thread that waited on the lock from building and loading the registry
        /// a second time.
        /// </summary>
        public static Plugins Instance()
        {
            if (pi == null)
            {
                lock (obj)
                {
                    if (pi == null)
                    {
                        pi = new Plugins();
                        LstPi = new List<PluginInfo>();
                        pi.LoadPis();
                    }
                }
            }
            return pi;
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        private string _piFilePath
        {
            // Creates the folder on every read if it is missing, so callers can write the config
            // without checking first.
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VTradePro\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path + "Navigation.config";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="dllPath"></param>
        /// <param name="DisplayName"></param>
        /// <param name="DisplayIcon"></param>
        /// <returns></returns>
        public PluginInfo AddPi(string fullName, string dllPath, string DisplayName, Bitmap DisplayIcon)
        {
            PluginInfo piInfo = new PluginInfo();
            piInfo.Name = fullName;
            piInfo.FilePath = dllPath;
            piInfo.DisplayName = DisplayName;
            piInfo.DisplayIcon = DisplayIcon;
            // Only Name, FilePath, EnableTime and IsEnable reach the config; DisplayName and
            // DisplayIcon stay in memory and are read from the plugin instance again on the next
            // load.
            LstPi.Add(piInfo);
            AddPi(piInfo);
            return piInfo;
        }

        /// <summary>
        /// 运行插件
        /// </summary>
        /// <param name="piName">插件名称</param>
        /// <param name="methodName">插件加载函数名称</param>
        public object StartPlugin(string piName, string methodName)
        {
            object mobject = null;//插件方法对象
            try
            {
                // An unknown name skips loading and returns null.
                PluginInfo pluginInfo = LstPi.Find(a => a.Name == piName);
                if (pluginInfo != null)
                {
                    Assembly mAss = null;//动态加载实例
                    // The DLL is read into a byte array and loaded from memory, so the file is
                    // closed before the assembly is used and each call reads it again.
                    using (FileStream fs = new FileStream(pluginInfo.FilePath, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            byte[] buffer = br.ReadBytes((int)fs.Length);
                            br.Close();
                            fs.Close();
                            mAss = Assembly.Load(buffer);//加载插件类库
                        }
                    }
                    Type[] typeAss = mAss.GetTypes();//获取当前类库中的类型
                    // Both branches end in break, so the body runs at most once and only matters
                    // when the assembly has any type; if methodName is not a public method, the
                    // instance is returned uninvoked.
                    foreach (Type t in typeAss) //遍历类型
                    {
                        // A name that is not a type in this assembly gives null here, so GetType
                        // throws and the catch returns null.
                        mobject = mAss.CreateInstance(pluginInfo.Name);
                        MethodInfo methodinfo = mobject.GetType().GetMethod(methodName);//找看厍是否存在内部的方法methodName                     
                        if (methodinfo == null)
                            break;
                        methodinfo.Invoke(mobject, null); //调用模块客户端视图构造方法
                        break;
                    }
                }
                return mobject;
            }
            catch (Exception)
            {
                // Reading, loading, creating and invoking failures all give null,
                // indistinguishable from an unknown name.
                return null;
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="pi"></param>
        public void AddPi(PluginInfo pi)
        {
            string filePath = _piFilePath;
            XmlDocument doc = new XmlDocument();
            // No file yet: write a document with the Navgation root, then add NavBtns and the
            // entry. A file lacking that root is overwritten with a fresh one; a root without
            // NavBtns gets NavBtns added first.
            if (!File.Exists(filePath))
            {
                XmlHelper.CreateXmlDocument("Navgation", "").Save(filePath);
                AddPiConfig(true, pi, filePath);
            }
            else
            {
                if (!XmlHelper.IsExistNode(filePath, "Navgation"))  //检查根节点是否存在
                {
                    XmlHelper.CreateXmlDocument("Navgation", "").Save(filePath);
                }
                if (!XmlHelper.IsExistNode(filePath, "Navgation/NavBtns"))   //检查机构节点是否存在
                {
                    AddPiConfig(true, pi, filePath);
                }
                else
                {
                    AddPiConfig(false, pi, filePath);
                }
            }
        }

        /// <summary>
        /// 添加自定义机构
        /// </summary>
        /// <param name="root">是否跟节点</param>
        /// <param name="pi"></param>
        /// <param name="_piFilePath"></param>
        private void AddPiConfig(bool root, PluginInfo pi, string _piFilePath)
        {
            // The entry is inserted only when no NavBtn carries the same Name attribute, so
            // repeated calls for one plugin do not add it twice.
            if (root) XmlHelper.Insert(_piFilePath, "Navgation", "NavBtns", "", "");
            XmlNodeList xmlNodeList = XmlHelper.GetNodes(_piFilePath, "NavBtn");
            XmlElement element = null;
            foreach (XmlElement xelt in xmlNodeList)
            {
                if (pi.Name == xelt.GetAttribute("Name"))
                {
                    element = xelt;
                    break;
                }
            }
            if (element == null)
            {
                Dictionary<string, string> parneter = new Dictionary<string, string>();
                parneter.Add("Name", pi.Name);
                parneter.Add("FilePath", pi.FilePath);
                // An unset EnableTime is DateTime.MinValue, written as 0001-01-01 00:00:00;
                // IsEnable is written as True or False.
                parneter.Add("EnableTime", pi.EnableTime.ToString("yyyy-MM-dd HH:mm:ss"));
                parneter.Add("IsEnable", pi.IsEnable.ToString());
                XmlHelper.Insert(_piFilePath, "Navgation/NavBtns", "NavBtn", parneter);
            }
        }

        /// <summary>
        /// 获取插件
        /// </summary>
        /// <returns></returns>
        public List<PluginInfo> GetPis()
        {
            // Returns the shared list itself, so a caller's changes alter the registry.
            return LstPi;
        }

        /// <summary>
        /// 加载插件
        /// </summary>
        public void LoadPis()
        {
            string filePath = _piFilePath;
            XmlDocument doc = new XmlDocument();
            try
            {
                if (!File.Exists(filePath))
                {
                    return;
                }
                // Clears attributes such as read-only before parsing; malformed XML makes Load
                // throw into the catch below.
                File.SetAttributes(filePath, FileAttributes.Normal);
                doc.Load(filePath);
                foreach (XmlElement xn in XmlHelper.GetNodes(filePath, "Navgation/NavBtns/NavBtn"))
                {
                    // A missing or unloadable DLL throws, and because the catch wraps the whole
                    // loop, later entries are not loaded.
                    string _dllPath = xn.GetAttribute("FilePath");
                    Assembly mAss = null;
                    using (FileStream fs = new FileStream(_dllPath, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            byte[] buffer = br.ReadBytes((int)fs.Length);
                            br.Close();
                            fs.Close();
                            mAss = Assembly.Load(buffer);
                        }
                        foreach (Type t in mAss.GetTypes())
                        {
                            // A type qualifies by implementing an interface named IPlugin,
                            // exposing a public ShowPlugin method and a non-null DisplayIcon;
                            // lacking a DisplayName or DisplayIcon property makes GetProperty
                            // return null and throws, ending the load.
                            if (t.GetInterface("IPlugin") == null) continue;
                            object mobject = mAss.CreateInstance(t.FullName);//创建实例
                            Type type = mobject.GetType();
                            string className = t.FullName;//获取类名
                            MethodInfo methodinfo = type.GetMethod("ShowPlugin");//获获类中的方法名ShowPlugin
                            object displayName = type.GetProperty("DisplayName").GetValue(mobject);
                            Bitmap displayIcon = (Bitmap)type.GetProperty("DisplayIcon").GetValue(mobject);
                            if (methodinfo == null || className == null || displayIcon == null) continue;//初化是否正常
                            // AddPi also rewrites the config, where the Name check leaves an
                            // existing NavBtn as it is.
                            AddPi(className, _dllPath, displayName.ToString(), displayIcon);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Plugins registered before the failure stay in the list.
                Logger.Singleton.Warn("读取导航插件", ex);
            }
        }

        /// <summary>
        /// 根据文件名称删除文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool DeletePlugins(string filePath)
        {
            // Only the first matching list entry is handled; true means one matched, even if the
            // DLL was already gone and nothing was deleted.
            foreach (PluginInfo pi in LstPi)
            {
                if (pi.FilePath == filePath)
                {
                    XmlDocument doc = new XmlDocument();
                    if (File.Exists(filePath))
                    {
                        // Each NavBtn with the same FilePath has its node, DLL file and list entry
                        // removed; the method returns right after, without resuming the outer
                        // loop.
                        foreach (XmlElement xn in XmlHelper.GetNodes(this._piFilePath, "NavBtn"))
                        {
                            string cfilePath = xn.GetAttribute("FilePath");
                            if (pi.FilePath == xn.GetAttribute("FilePath"))
                            {
                                XmlHelper.DeleteNode(_piFilePath, "Navgation/NavBtns/NavBtn", "FilePath", filePath);
                                File.Delete(filePath);
                                LstPi.Remove(pi);
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 上传插件文件
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="desPath"></param>
        /// <param name="safeFileName"></param>
        /// <returns></returns>
        public PluginMsg UploadPlugin(string sourcePath, string desPath, string safeFileName)
        {
            PluginMsg backMsg = new PluginMsg();
            string filePath = Path.Combine(desPath, safeFileName);
            // An existing destination file ends the upload with an ERROR message before anything
            // is copied.
            if (File.Exists(filePath))
            {
                backMsg.PiMsg = "重复添加";
                return backMsg;
            }
            File.Copy(sourcePath, filePath, true);
            #region 添加插件
            Assembly mAss = null;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    byte[] buffer = br.ReadBytes((int)fs.Length);
                    br.Close();
                    fs.Close();
                    mAss = Assembly.Load(buffer);//加载插件类库
                }
                foreach (Type t in mAss.GetTypes()) //遍历类型
                {
                    if (t.GetInterface("IPlugin") == null) continue;
                    // An IPlugin type already registered by name makes the method return null
                    // rather than a PluginMsg, leaving the copied file in place.
                    foreach (PluginInfo pi in LstPi)
                    {
                        if (pi.Name == t.FullName)
                        {
                            return null;
                        }
                    }
                    object mobject = mAss.CreateInstance(t.FullName);//创建实例
                    Type type = mobject.GetType();
                    string className = t.FullName;//获取类名
                    MethodInfo methodinfo = type.GetMethod("ShowPlugin");//获获类中的方法名ShowPlugin
                    object displayName = type.GetProperty("DisplayName").GetValue(mobject);
                    Bitmap displayIcon = (Bitmap)type.GetProperty("DisplayIcon").GetValue(mobject);
                    // Failing types are skipped; the first passing one is registered and ends the
                    // loop with SUCCESS.
                    if (methodinfo == null || className == null || displayIcon == null) continue;//初始化是否正常
                    PluginInfo PluginInfo = AddPi(className, filePath, displayName.ToString(), displayIcon);
                    // Config was already written by AddPi above; this call repeats the same Name
                    // check.
                    AddPi(PluginInfo);
                    backMsg.PiInfo = PluginInfo;
                    backMsg.PiMsgType = PluginMsgType.SUCCESS;
                    backMsg.PiMsg = "上传插件成功";
                    return backMsg;
                }
            }
            #endregion
            // Reached when no type passes; the copied DLL remains in desPath.
            backMsg.PiMsg = "上传插件失败！";
            return backMsg;
        }
    }
}
