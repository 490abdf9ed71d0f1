using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace CommonLb
{
    /// <summary>
    /// DataTable 扩展
    /// </summary>
    public static class DataTableExtend
    {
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
