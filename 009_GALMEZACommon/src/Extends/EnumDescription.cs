using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace GALMEZA.Common.Extends
{
    /// <summary>
    /// 枚举描述及常用扩展
    /// </summary>
    public static class EnumDescription
    {
        /// <summary>
        /// 取枚举成员的 Description，没有时返回成员名
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            if (field == null)
            {
                return name;
            }
            DescriptionAttribute attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? name : attr.Description;
        }

        /// <summary>
        /// 有则更新，无则添加
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            dic[key] = value;
        }

        /// <summary>
        /// DataTable 按列名转为对象列表
        /// </summary>
        public static List<T> ToList<T>(this DataTable table) where T : new()
        {
            List<T> list = new List<T>();
            if (table == null)
            {
                return list;
            }
            PropertyInfo[] props = typeof(T).GetProperties();
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                foreach (PropertyInfo prop in props)
                {
                    if (!prop.CanWrite || !table.Columns.Contains(prop.Name) || row[prop.Name] == DBNull.Value)
                    {
                        continue;
                    }
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    object value = row[prop.Name];
                    prop.SetValue(item, type.IsEnum ? Enum.Parse(type, value.ToString()) : Convert.ChangeType(value, type), null);
                }
                list.Add(item);
            }
            return list;
        }
    }
}
