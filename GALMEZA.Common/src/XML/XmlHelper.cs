using System.Collections.Generic;
using System.Xml;

namespace GALMEZA.Common.XML
{
    /// <summary>
    /// XML 文件读写：每次调用读入文件，修改后写回
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 新建文档：声明 + 根节点
        /// </summary>
        /// <param name="rootNodeName">根节点名称</param>
        /// <param name="rootNodeValue">根节点文本</param>
        public static XmlDocument CreateXmlDocument(string rootNodeName, string rootNodeValue)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement(rootNodeName);
            root.InnerText = rootNodeValue;
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>
        /// 节点是否存在
        /// </summary>
        public static bool IsExistNode(string path, string node)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectSingleNode(node) != null;
        }

        /// <summary>
        /// 取节点；不以 / 开头的路径在任意层级查找（NavBtn 与 Navgation/NavBtns/NavBtn 均可）
        /// </summary>
        public static XmlNodeList GetNodes(string path, string node)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectNodes(node.StartsWith("/") ? node : "//" + node);
        }

        /// <summary>
        /// 插入数据：element 为空时给 node 设属性 attribute；否则在 node 下新建 element，attribute 为空时 value 作文本，否则作属性值
        /// </summary>
        public static void Insert(string path, string node, string element, string attribute, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement xn = (XmlElement)doc.SelectSingleNode(node);
            if (string.IsNullOrEmpty(element))
            {
                xn.SetAttribute(attribute, value);
            }
            else
            {
                XmlElement xe = doc.CreateElement(element);
                if (string.IsNullOrEmpty(attribute))
                {
                    xe.InnerText = value;
                }
                else
                {
                    xe.SetAttribute(attribute, value);
                }
                xn.AppendChild(xe);
            }
            doc.Save(path);
        }

        /// <summary>
        /// 在 node 下新建 element，带多个属性
        /// </summary>
        public static void Insert(string path, string node, string element, Dictionary<string, string> attributes)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode xn = doc.SelectSingleNode(node);
            XmlElement xe = doc.CreateElement(element);
            foreach (KeyValuePair<string, string> kv in attributes)
            {
                xe.SetAttribute(kv.Key, kv.Value);
            }
            xn.AppendChild(xe);
            doc.Save(path);
        }

        /// <summary>
        /// 删除属性 attribute 等于 value 的节点
        /// </summary>
        public static void DeleteNode(string path, string node, string attribute, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodes = doc.SelectNodes(node);
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                XmlElement xe = (XmlElement)nodes[i];
                if (xe.GetAttribute(attribute) == value)
                {
                    xe.ParentNode.RemoveChild(xe);
                }
            }
            doc.Save(path);
        }
    }
}
