using System;
using System.Collections.Generic;

namespace System.Windows.Forms
{
    /// <summary>
    /// 快捷键工厂的自定义属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class ShortCutFactoryAttribute : Attribute
    {

    }

    /// <summary>
    /// 快捷键对象的自定义属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ShortCutObject : Attribute
    {
        /// <summary>
        /// One converter is shared by every instance; it turns saved key text back into a Keys
        /// value.
        /// </summary>
        private static KeysConverter converter = new KeysConverter();

        Action<object> _SystemAction;

        List<OwenerTypeAction> ownerList = new List<OwenerTypeAction>();

        /// <summary>
        /// Values of zero or below mean no price parameter has been set, so ParaPrice falls back to
        /// ParaDefaultPrice.
        /// </summary>
        private int _paraPrce = -1;

        /// <summary>
        /// Values of zero or below mean no volume parameter has been set, so ParaVol falls back to
        /// ParaDefaultVol.
        /// </summary>
        private int _paraVol = -1;
        /// <summary>
        /// Gets or sets the name of the action.
        /// </summary>
        /// <value>
        /// The name of the action.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the keys.
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        public Keys Keys { get; set; }
        /// <summary>
        /// The default keys
        /// </summary>
        public Keys DefaultKey { get; private set; }
        /// <summary>
        /// The pre set keys
        /// </summary>
        public Keys PreSetKeys;
        /// <summary>
        /// Gets the names of keys
        /// </summary>
        public string KeyName
        {
            get
            {
                return GetKeysString(PreSetKeys);
            }
        }
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Desription
        {
            get
            {
                // A zero value or Keys.NoName counts as unassigned, the same test GetKeysString
                // uses.
                if ((int)PreSetKeys != 0 && PreSetKeys != Keys.NoName)
                {
                    return "正常";
                }
                return "未设置";
            }
        }
        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <param name="owerType">Type of the ower.</param>
        /// <returns></returns>
        public Action<object> GetAction(Type owerType)
        {
            // A system shortcut has one action with no owner type, so asking with a non-null owner
            // type always returns null.
            if (IsSystem && (owerType != (Type)null))
            {
                return null;
            }
            if (IsSystem)
            {
                return _SystemAction;
            }
            // The first registered owner that matches wins, and a subclass also matches its base
            // owner type. For a non-system shortcut, a null owerType throws when it reaches
            // IsSubclassOf.
            foreach (OwenerTypeAction e in ownerList)
            {
                if (e.OwnerType == owerType || owerType.IsSubclassOf(e.OwnerType))
                {
                    return e.Action;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds the action.
        /// </summary>
        /// <param name="ownerType">Type of the owner.</param>
        /// <param name="value">The value.</param>
        public void AddAction(Type ownerType, Action<object> value)
        {
            // For a system shortcut each call replaces the single action and ownerType is ignored.
            // Otherwise actions pile up in registration order.
            if (IsSystem)
            {
                _SystemAction = value;
            }
            else
            {
                ownerList.Add(new OwenerTypeAction() { Action = value, OwnerType = ownerType });
            }
        }
        /// <summary>
        /// Gets the para price.
        /// </summary>
        /// <value>
        /// The para price.
        /// </value>
        public int ParaPrice
        {
            get
            {
                // int.MinValue in the default marks a shortcut that takes no price parameter; that
                // sentinel is passed through unchanged.
                if (this.ParaDefaultPrice == int.MinValue)
                {
                    return int.MinValue;
                }
                // Zero or a negative stored value falls back to the default, and the default is
                // then cached into the field.
                if (this._paraPrce <= 0)
                {
                    this._paraPrce = this.ParaDefaultPrice;
                }
                return this._paraPrce;
            }
        }

        /// <summary>
        /// Gets the para vol.
        /// </summary>
        /// <value>
        /// The para vol.
        /// </value>
        public int ParaVol
        {
            get
            {
                // int.MinValue in the default marks a shortcut that takes no volume parameter.
                if (this.ParaDefaultVol == int.MinValue)
                {
                    return int.MinValue;
                }
                if (this._paraVol <= 0)
                {
                    this._paraVol = this.ParaDefaultVol;
                }
                return this._paraVol;
            }
        }

        public int ParaDefaultPrice = int.MinValue;  //默认价格参数
        public int ParaDefaultVol = int.MinValue;    //默认数量参数

        /// <summary>
        /// Sets the para price.
        /// </summary>
        /// <param name="para">The para.</param>
        public void SetParaPrice(int para)
        {
            this._paraPrce = para;
        }
        /// <summary>
        /// Sets the para vol.
        /// </summary>
        /// <param name="para">The para.</param>
        public void SetParaVol(int para)
        {
            this._paraVol = para;
        }
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Equal flags give equal hashes. With no flag the value stays 0, so such shortcuts all
            // collide.
            return BrackHashCode;
        }

        /// <summary>
        /// Loads the value.
        /// </summary>
        /// <param name="words">The words.</param>
        public void LoadValue(string[] words)
        {
            // The expected layout is "hash,keys[,vol,price]", the same order SaveValue writes.
            // Word 0 (the hash) is not read here.
            if (words.Length < 2)
            {
                return;
            }
            // An unparseable key string throws from KeysConverter; nothing here catches it.
            Keys = ParseStringToKeys(words[1]);
            PreSetKeys = this.Keys;
            // The volume and price words are applied only when this shortcut has a default for
            // them, and each must parse as an int. Otherwise the current value stays.
            if (words.Length >= 4)
            {
                int a;
                if (this.ParaDefaultVol != int.MinValue)
                {
                    if (int.TryParse(words[2], out a))
                    {
                        this._paraVol = a;
                    }
                }
                if (this.ParaDefaultPrice != int.MinValue)
                {
                    if (int.TryParse(words[3], out a))
                    {
                        this._paraPrce = a;
                    }
                }
            }
        }
        /// <summary>
        /// Saves the value.
        /// </summary>
        /// <returns></returns>
        public string SaveValue()
        {
            // The field order here must match LoadValue: volume before price.
            if (this.ParaDefaultVol == int.MinValue && this.ParaDefaultPrice == int.MinValue)
            {
                return string.Format("{0},{1}", BrackHashCode, KeyName);
            }
            // The raw fields are written, so an unset value is saved as -1 rather than as the
            // default.
            return string.Format("{0},{1},{2},{3}", BrackHashCode, this.KeyName, this._paraVol, this._paraPrce);
        }

        /// <summary>
        /// Parses the string to keys.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        public static Keys ParseStringToKeys(string line)
        {
            // The display text for "none" (see GetKeysString) maps back to Keys.None so that a
            // saved unassigned key can be loaded again.
            if (line == "无效" || line == "未启用")
            {
                return Keys.None;
            }
            return (Keys)converter.ConvertFromString(line);
        }

        /// <summary>
        /// Gets the keys string.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <returns></returns>
        public static string GetKeysString(Keys keys)
        {
            if ((int)keys == 0 || keys == Keys.NoName)
            {
                return "未启用";
            }
            // Modifiers are written in Ctrl, Alt, Shift order before the remaining key code, e.g.
            // Control|Shift|A gives "Ctrl+Shift+A".
            return string.Format("{0}{1}{2}{3}",
                                 ((Enum)keys).HasFlag(Keys.Control) ? "Ctrl+" : "",
                                 ((Enum)keys).HasFlag(Keys.Alt) ? "Alt+" : "",
                                 ((Enum)keys).HasFlag(Keys.Shift) ? "Shift+" : "", keys & ~Keys.Control & ~Keys.Alt & ~Keys.Shift
                                 );
        }

        public static Keys GetKeyWithoutModifies(Keys keys)
        {
            return keys & ~Keys.Control & ~Keys.Alt & ~Keys.Shift;
        }

        /// <summary>
        /// Gets the bark hash.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns></returns>
        public static int GetBarkHash(string str)
        {
            // This is a polynomial string hash with base 131 that wraps on overflow. Clearing the
            // sign bit keeps it non-negative, e.g. "AB" gives 65*131+66 = 8581.
            int prime = 131;
            int result = 0;
            foreach (char ch in str.ToCharArray())
            {
                result = result * prime + ch;
            }
            return result & int.MaxValue;
        }
        /// <summary>
        /// Gets the barck hash code.
        /// </summary>
        /// <value>
        /// The barck hash code.
        /// </value>
        public int BrackHashCode
        {
            get;
            private set;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ShortCutObject"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultKey">The default key.</param>
        /// <param name="flag">The flag.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="isSystem">if set to <c>true</c> [is system].</param>
        /// <param name="formType">Type of the form.</param>
        public ShortCutObject(string name, Keys defaultKey, string flag, string groupName, bool isSystem, Type formType)
        {
            this.IsSystem = isSystem;
            this.Name = name;
            this.DefaultKey = defaultKey;
            this.Keys = defaultKey;
            this.PreSetKeys = defaultKey;
            this.GroupName = groupName;
            if (!isSystem)
            {
                this.FormTypeS = new List<Type>() { formType };
            }
            // A null or empty flag leaves BrackHashCode at 0.
            if (!string.IsNullOrEmpty(flag))
            {
                BrackHashCode = GetBarkHash(flag);
            }
        }
        /// <summary>
        /// 系统快捷键：不绑定窗体
        /// </summary>
        public ShortCutObject(string name, Keys defaultKey, string flag, string groupName) : this(name, defaultKey, flag, groupName, true, null)
        {
        }
        /// <summary>
        /// 指示是否为系统快捷键
        /// </summary>
        public readonly bool IsSystem;

        public string GroupName; //注册本快捷键的组名，由键盘管理器设置

        public List<Type> FormTypeS; //哪个窗体列表需要添加本快捷键

        private class OwenerTypeAction
        {
            public Type OwnerType;
            public Action<object> Action;
        }
    }
}
