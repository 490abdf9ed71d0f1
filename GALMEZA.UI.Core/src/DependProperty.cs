/*
 * Registers named properties and reads their values in the manner of WPF dependency properties.
 * Register records a hash of the name combined with the owner type in a process-wide set and
 * throws on a repeat. GetValue returns the registered default when no source type is given, and
 * otherwise asks Style.Current.
 */
using GALMEZA.UI.Core;
using System;
using System.Collections.Generic;

namespace GALMEZA.UI.Core
{
    /// <summary>
    /// 根据写法的属性定义类，模拟WPF的依赖属性
    /// </summary>
    public class DependProperty
    {
        /// <summary>
        /// Shared by every registration for the life of the process; holds the name hash XOR the
        /// owner hash.
        /// </summary>
        private static readonly HashSet<int> hashSet = new HashSet<int>();

        public int Hash = 0;

        public Type ValueType;

        public object DefaultValue;

        /// <summary>
        /// 注册依赖属性
        /// </summary>
        /// <param name="ptyName">依赖属性名称</param>
        /// <param name="valueType">属性类型类型</param>
        /// <param name="defautlValue">属性默认值</param>
        /// <param name="ownerType">属性所属类型类型</param>
        /// <returns></returns>
        public static DependProperty Register(string ptyName, Type valueType, object defautlValue = null, Type ownerType = null)
        {
            int hash = ptyName.GetHashCode();
            int pHash = hash;
            if (ownerType != null)
            {
                pHash ^= ownerType.GetHashCode();
            }
            if (!hashSet.Add(pHash))
            {
                throw new Exception("DependProperty已经存在");
            }
            // Hash stores only the name's hash, without the owner type, so two owners registering
            // the same name get equal Hash values.
            return new DependProperty() { ValueType = valueType, Hash = hash, DefaultValue = defautlValue };
        }

        private DependProperty() { }


        /// <summary>
        /// 获取属性的值
        /// </summary>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="sourceType">属性来源的类型</param>
        /// <returns></returns>
        public TValue GetValue<TValue>(Type sourceType)
        {
            if (sourceType == null)
            {
                if (DefaultValue != null)
                {
                    // A default whose type does not match TValue throws InvalidCastException here.
                    return (TValue)DefaultValue;
                }
                return default(TValue);
            }

            return Style.Current.GetValue<TValue>(this, sourceType);
        }
    }
}
