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
        /// 对象列表转为 DataTable（只取公有实例属性），列名取属性的 DisplayName，没有时取属性名
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> list)
        {
            DataTable table = new DataTable();
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in props)
            {
                DisplayNameAttribute attr = (DisplayNameAttribute)Attribute.GetCustomAttribute(prop, typeof(DisplayNameAttribute));
                table.Columns.Add(attr == null ? prop.Name : attr.DisplayName, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            foreach (T item in list)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < props.Length; i++)
                {
                    row[i] = props[i].GetValue(item, null) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
