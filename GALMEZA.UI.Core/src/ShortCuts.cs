/*
 * Keeps a registry of keyboard shortcuts found by reflection, saves user changes to a per-user
 * settings file, and dispatches keys either per window type or through a process-wide low-level
 * keyboard hook. Start must run first: it installs the hook, which creates the system action
 * table, then scans the given assemblies with Load and applies the saved file with LoadSetup.
 * Every path that changes key assignments ends in ReGroup, which rebuilds the system, per-window
 * and group lookups from DicCut. Editing happens in two phases: a UI sets PreSetKeys,
 * TryFindFirstRepeatKeys checks the pending keys for clashes, and Save commits them or Restore
 * returns to the defaults.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public static class ShortCuts
    {
        #region 快捷键加载

        /// <summary>
        /// Treats two shortcut objects as equal when their Name values match; ReGroup uses it so a
        /// group holds at most one object per name.
        /// </summary>
        private class _ShortCutNameComparer : IEqualityComparer<ShortCutObject>
        {
            bool IEqualityComparer<ShortCutObject>.Equals(ShortCutObject x, ShortCutObject y)
            {
                return x.Name == y.Name;
            }
            int IEqualityComparer<ShortCutObject>.GetHashCode(ShortCutObject obj)
            {
                return obj.Name.GetHashCode();
            }
        }
        /// <summary>
        /// Treats two shortcut objects as equal when their BrackHashCode values match, and uses
        /// that code directly as the hash.
        /// </summary>
        private class _ShortCutBrackHashCodeComparer : IEqualityComparer<ShortCutObject>
        {
            bool IEqualityComparer<ShortCutObject>.Equals(ShortCutObject x, ShortCutObject y)
            {
                return x.BrackHashCode == y.BrackHashCode;
            }
            int IEqualityComparer<ShortCutObject>.GetHashCode(ShortCutObject obj)
            {
                return obj.BrackHashCode;
            }
        }
        private static readonly _ShortCutNameComparer ComparerName = new _ShortCutNameComparer();

        /// <summary>
        /// 全部快捷键对象集合
        /// </summary>
        public static readonly Dictionary<int, ShortCutObject> DicCut = new Dictionary<int, ShortCutObject>();
        /// <summary>
        /// 每个窗口类型
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<Keys, ShortCutObject>> DicType = new Dictionary<Type, Dictionary<Keys, ShortCutObject>>();
        /// <summary>
        /// 系统级快捷键集合
        /// </summary>
        private static readonly Dictionary<int, ShortCutObject> DicSystem = new Dictionary<int, ShortCutObject>();
        /// <summary>
        /// 分组的快捷键类
        /// </summary>
        public static readonly Dictionary<string, HashSet<ShortCutObject>> DicManager = new Dictionary<string, HashSet<ShortCutObject>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// 快捷键引擎
        /// </summary>
        private static readonly SKHook _KeyHook = new SKHook();

        /// <summary>
        /// 快捷键文件
        /// </summary>
        private static string FileName => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + $"\\VTradePro\\HotKeys.Setup";
        /// <summary>
        /// Duplicate assemblies in the argument list are collapsed by the HashSet, so no type is
        /// scanned twice. The hook is installed before loading because ReGroup, reached through
        /// LoadSetup, registers system shortcuts into the hook's table, which InstallHook creates.
        /// </summary>
        public static void Start(params Assembly[] assemblyS)
        {
            //安装Hook
            StartHook();

            // 获取程序集的所有类
            HashSet<Assembly> assemblySet = new HashSet<Assembly>();
            foreach (Assembly item in assemblyS)
            {
                assemblySet.Add(item);
            }
            List<Type> list = new List<Type>();
            foreach (Assembly item in assemblySet)
            {
                foreach (Type type in item.GetTypes())
                {
                    list.Add(type);
                }
            }

            //加载快捷键
            Load(list.ToArray());

            //加载文件
            LoadSetup();
        }

        /// <summary>
        /// 加载快捷键
        /// </summary>
        /// <param name="tpS"></param>
        private static void Load(params Type[] tpS)
        {
            // Both static and instance methods of any visibility are scanned; DeclaredOnly skips
            // inherited methods, so a base factory's handlers are picked up only when the base
            // type itself is in the list.
            var tag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in tpS)
            {
                // Only types marked with ShortCutFactoryAttribute are searched; the attribute must
                // be on the type itself, not inherited.
                if (type.GetCustomAttribute<ShortCutFactoryAttribute>(false) == null)
                {
                    continue;
                }
                var mS = type.GetMethods(tag | BindingFlags.DeclaredOnly);
                foreach (var met in mS)
                {
                    var attr = met.GetCustomAttribute<ShortCutObject>(false);
                    if (attr == null)
                    {
                        continue;
                    }
                    // A handler may take no parameters or exactly one ShortCutObject; any other
                    // signature leaves action null and the method is skipped. For instance methods
                    // the target comes from the object passed to the action at run time.
                    var paraS = met.GetParameters();
                    Action<object> action = null;
                    if (paraS.Length == 0)
                    {
                        if (met.IsStatic)
                        {
                            action = (obj) => { met.Invoke(null, null); };
                        }
                        else
                        {
                            action = (obj) => { met.Invoke(obj, null); };
                        }
                    }
                    else if (paraS.Length == 1)
                    {
                        if (paraS[0].ParameterType == typeof(ShortCutObject))
                        {
                            if (met.IsStatic)
                            {
                                // The lambda captures the variable attr rather than its current
                                // value, so if attr is reassigned to an existing entry below, the
                                // handler receives that shared entry when invoked.
                                action = (obj) => { met.Invoke(null, new object[] { attr }); };
                            }
                            else
                            {
                                action = (obj) => { met.Invoke(obj, new object[] { attr }); };
                            }
                        }
                    }
                    if (action != null)
                    {
                        // ShortCutObject同名的可以不用重建
                        if (DicCut.ContainsKey(attr.BrackHashCode))
                        {
                            var head = DicCut[attr.BrackHashCode];
                            // A system shortcut keeps only the form types of its first
                            // declaration, since it is not dispatched per window.
                            if (!head.IsSystem)
                            {
                                head.FormTypeS.AddRange(attr.FormTypeS);
                            }
                            attr = head;
                        }
                        else
                        {
                            DicCut.Add(attr.BrackHashCode, attr);
                            // A newly added entry starts on its default keys; LoadSetup later
                            // overwrites this from the file.
                            attr.Keys = attr.DefaultKey;
                        }
                        attr.AddAction(type, action);
                    }
                }
            }
        }
        /// <summary>
        /// 加载设置文件
        /// </summary>
        private static void LoadSetup()
        {
            // 恢复默认快捷键
            foreach (var item in DicCut.Values)
            {
                // Every entry is reset to its default before the file is read, so a shortcut
                // missing from the file ends up on its default.
                item.Keys = item.DefaultKey;
            }
            try
            {
                if (File.Exists(FileName))
                {
                    var lineS = File.ReadAllLines(FileName);
                    var dic = new Dictionary<int, string[]>();
                    // Each line is split on a full-width colon or a comma. The first field names
                    // the shortcut, either as its numeric BrackHashCode or as text turned into
                    // that code with GetBarkHash; the whole field array is then handed to
                    // LoadValue.
                    var delimiterS = new string[] { "：", "," };
                    foreach (var line in lineS)
                    {
                        var valueS = line.Split(delimiterS, StringSplitOptions.RemoveEmptyEntries);
                        // A line with fewer than two fields ends the reading of the file at that
                        // point, before any value is applied.
                        if (valueS.Length < 2) return;
                        if (!int.TryParse(valueS[0], out int hash))
                        {
                            hash = ShortCutObject.GetBarkHash(valueS[0]);
                        }
                        dic.Add(hash, valueS);
                    }

                    //按文件加载设值
                    foreach (var item in DicCut.Values)
                    {
                        // Only entries that exist in DicCut are updated; file lines for unknown
                        // shortcuts are ignored.
                        if (dic.TryGetValue(item.BrackHashCode, out var valueS))
                        {
                            item.LoadValue(valueS);
                        }
                    }
                }
            }
            catch
            {
                // 无需处理
            }
            finally
            {
                // 分组
                ReGroup();
            }
        }
        /// <summary>
        /// 重新分组
        /// </summary>
        private static void ReGroup()
        {
            // All derived tables are emptied first so the rebuild reflects only the current Keys
            // of the entries in DicCut.
            _KeyHook.DicSysKeysAction?.Clear();
            DicSystem.Clear();
            DicManager.Clear();
            DicType.Clear();
            foreach (var item in DicCut.Values)
            {
                if (item.IsSystem)
                {
                    // 注册系统级全局快捷键
                    RegisterHotKey(item.Keys, item.GetAction(null));
                    DicSystem.AddOrUpdate(item.BrackHashCode, item);
                }
                else
                {
                    // 每个窗口
                    foreach (var t in item.FormTypeS)
                    {
                        // Each form type gets its own key-to-shortcut map. When two shortcuts for
                        // the same form share a key, the one enumerated first from DicCut keeps it
                        // and the other is not reachable through that map.
                        if (!DicType.TryGetValue(t, out var keysDic))
                        {
                            keysDic = new Dictionary<Keys, ShortCutObject>();
                            DicType.Add(t, keysDic);
                        }
                        if (!keysDic.ContainsKey(item.Keys))
                        {
                            keysDic.Add(item.Keys, item);
                        }
                    }
                }
                // Only entries with both a group name and a name are listed for management; group
                // names are matched without regard to case.
                if (!string.IsNullOrEmpty(item.GroupName) && !string.IsNullOrEmpty(item.Name))
                {
                    if (!DicManager.TryGetValue(item.GroupName, out var itemS))
                    {
                        itemS = new HashSet<ShortCutObject>(ComparerName);
                        DicManager.Add(item.GroupName, itemS);
                    }
                    itemS.Add(item);
                }
            }
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        /// <param name="stS"></param>
        public static void Restore(IEnumerable<ShortCutObject> stS)
        {
            foreach (var st in stS)
            {
                Restore(st);
            }
            // Restoring sets Keys, and then PreSetKeys is copied from Keys so pending edits on
            // these shortcuts are dropped before the lookups are rebuilt.
            ClearPreKeys(stS);
            ReGroup();
        }
        private static void Restore(ShortCutObject st)
        {
            st.Keys = st.DefaultKey;
            // int.MinValue marks a shortcut with no default volume or price parameter, so those
            // values are restored only when a default exists.
            if (st.ParaDefaultVol != int.MinValue)
            {
                st.SetParaVol(st.ParaDefaultVol);
            }
            if (st.ParaDefaultPrice != int.MinValue)
            {
                st.SetParaPrice(st.ParaDefaultPrice);
            }
        }
        /// <summary>
        /// 保存快捷键设置
        /// </summary>
        /// <param name="stS"></param>
        public static void Save(IEnumerable<ShortCutObject> stS)
        {
            // Each object first commits its pending PreSetKeys into Keys, and only then is the
            // file written, so the saved text reflects the new assignments.
            foreach (var st in stS)
            {
                Save(st);
            }


            //保存新设置
            StringBuilder sb = new StringBuilder();
            // The file is written from every entry in DicCut, not just the edited ones, so it
            // always describes the full set of shortcuts.
            foreach (var item in DicCut.Values)
            {
                sb.AppendLine(item.SaveValue());
            }
            File.WriteAllText(FileName, sb.ToString());


            //清除
            ClearPreKeys(stS);
            // 分组
            ReGroup();
        }
        /// <summary>
        /// Here PreSetKeys is the pending new key and Keys is the key in force. For example, moving
        /// a form shortcut from F5 to F6 removes F5 from each of its forms' maps only if F5 still
        /// points to this object, then adds F6 only if no other shortcut already holds F6 for that
        /// form.
        /// </summary>
        private static void Save(ShortCutObject st)
        {
            if (st.PreSetKeys != st.Keys)
            {
                var pre = st.PreSetKeys;
                var key = st.Keys;
                if (st.IsSystem)
                {
                    // For a system shortcut, the hook entry is moved from the old key to the new
                    // one; None on either side means there is nothing to remove or add.
                    if (key != Keys.None)
                    {
                        UnregisterHotKey(key, st.GetAction(null));
                    }
                    if (pre != Keys.None)
                    {
                        RegisterHotKey(pre, st.GetAction(null));
                    }
                }
                else
                {
                    foreach (var item in st.FormTypeS)
                    {
                        if (!DicType.TryGetValue(item, out var keysDic))
                        {
                            keysDic = new Dictionary<Keys, ShortCutObject>();
                            DicType.Add(item, keysDic);
                        }

                        if (keysDic.TryGetValue(key, out var val))
                        {
                            if (val == st)
                            {
                                keysDic.Remove(key);
                            }
                        }
                        if (!keysDic.ContainsKey(pre))
                        {
                            keysDic.Add(pre, st);
                        }
                    }
                }
                //更新当前键
                st.Keys = pre;
            }
        }


        /// <summary>
        /// 清除暂存的设置
        /// </summary>
        public static void ClearPreKeys()
        {
            // Throws away every pending edit by copying each entry's current Keys into PreSetKeys.
            ClearPreKeys(DicCut.Values);
        }
        private static void ClearPreKeys(IEnumerable<ShortCutObject> stS)
        {
            // 清除暂存的设置
            foreach (var item in stS)
            {
                item.PreSetKeys = item.Keys;
            }
        }


        /// <summary>
        /// 尝试找到一个重复的快捷键
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static bool TryFindFirstRepeatKeys(out ShortCutObject stRepeat, Keys keys, ShortCutObject stTest)
        {
            // Clashes are checked against PreSetKeys, the pending values, so two unsaved edits
            // that collide are reported. Returns true with stRepeat null when keys is None,
            // meaning an empty key is not usable.
            var isSystem = stTest.IsSystem;
            stRepeat = null;
            if (keys == Keys.None)
            {
                return true;
            }
            // A form shortcut with no form types cannot be compared, so it is reported as having
            // no clash.
            if (!isSystem && stTest.FormTypeS == null)
            {
                return false;
            }
            // 与系统快捷键重复
            foreach (var item in DicSystem.Values)
            {
                if (item.PreSetKeys == keys)
                {
                    stRepeat = item;
                    return true;
                }
            }
            // 与功能快捷键重复
            foreach (var item in DicCut.Values)
            {
                if (item.PreSetKeys == keys)
                {
                    // A system shortcut under test clashes with any shortcut using the key,
                    // because the hook sees keys in every window.
                    if (isSystem)
                    {
                        stRepeat = item;
                        return true;
                    }
                    else if (item.FormTypeS != null)
                    {
                        foreach (var type in item.FormTypeS)
                        {
                            foreach (var type1 in stTest.FormTypeS)
                            {
                                // Two form shortcuts clash only when one of their form types can
                                // be assigned from the other in either direction. For example, a
                                // key used on a base form clashes with the same key on a derived
                                // form, but not with the same key on an unrelated form.
                                if (type.IsAssignableFrom(type1) || type1.IsAssignableFrom(type))
                                {
                                    stRepeat = item;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 尝试根据类型和按键获取执行方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="keys"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool TryGetAction(object obj, Keys keys, out Action<object> action)
        {
            // Scans DicCut in enumeration order and returns the first shortcut on these keys that
            // has an action for the runtime type of obj; a matching key with no action for that
            // type is passed over.
            action = null;
            var type = obj.GetType();
            foreach (var item in DicCut.Values)
            {
                if (item.Keys == keys)
                {
                    var tem = item.GetAction(type);
                    if (tem != null)
                    {
                        action = tem;
                        return true;
                    }
                    continue;
                }
            }
            return false;
        }

        #endregion

        #region HOOK 处理

        private static void StartHook()
        {
            _KeyHook.InstallHook();
        }
        private static bool RegisterHotKey(Keys keys, Action<object> action)
        {
            return _KeyHook.RegisterHotKey(keys, action);
        }
        private static void UnregisterHotKey(Keys keys, Action<object> action = null)
        {
            _KeyHook.UnregisterHotKey(keys, action);
        }
        public static void UnInstallHook()
        {
            _KeyHook.UnInstallHook();
        }

        #region Hook函数、结构体、常用方法宣告
        /// <summary>
        /// Mirrors the fields of the low-level keyboard hook data in order so
        /// Marshal.PtrToStructure can copy them out of lParam; only vkCode is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public int dwExtraInfo;
        }
        private delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        #endregion

        private class SKHook
        {
            /// <summary>
            /// Maps a key combination, modifier flags included, to the actions run when it is
            /// pressed; created by InstallHook and read on every hook callback.
            /// </summary>
            public Dictionary<Keys, HashSet<Action<object>>> DicSysKeysAction;

            #region 常用方法的使用，来自Win32API
            [DllImport("C:\\Windows\\System32\\user32.dll", CallingConvention = CallingConvention.StdCall)]
            public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

            [DllImport("C:\\Windows\\System32\\user32.dll", CallingConvention = CallingConvention.StdCall)]
            public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr pInstance, int threadId);

            [DllImport("C:\\Windows\\System32\\user32.dll", CallingConvention = CallingConvention.StdCall)]
            public static extern bool UnhookWindowsHookEx(IntPtr pHookHandle);

            [DllImport("C:\\Windows\\System32\\user32.dll", CallingConvention = CallingConvention.StdCall)]
            public static extern Int32 CallNextHookEx(IntPtr pHookHandle, Int32 nCode, Int32 wParam, IntPtr lParam);

            [DllImport("C:\\Windows\\System32\\user32.dll")]
            public static extern int ToAscii(uint uVirtKey, uint uScanCode, byte[] lpbKeyState, byte[] lpwTransKey, uint fuState);

            [DllImport("C:\\Windows\\System32\\user32.dll")]
            public static extern int GetKeyboardState(byte[] pbKeyState);

            [DllImport("C:\\Windows\\System32\\kernel32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
            public static extern IntPtr GetModuleHandle(string lpModuleName);
            #endregion

            private readonly byte[] m_KeyState = new byte[256];
            /// <summary>
            /// Holding the delegate in a field keeps it from being garbage collected while native
            /// code still calls it through the hook.
            /// </summary>
            HookProc m_KeyboardHookProcedure;
            const int WH_KEYBOARD_LL = 13;
            const int WM_KEYDOWN = 0x100;
            const int WM_KEYUP = 0x101;
            const int WM_SYSKEYDOWN = 0x0104;
            const int WM_SYSKEYUP = 0x0105;
            private IntPtr _HookHandle = IntPtr.Zero;

            /// <summary>
            /// Modifier keys currently held down, added on key down and removed on key up, used to
            /// build the combination for the next key press.
            /// </summary>
            private List<Keys> preKeysList = new List<Keys>();
            public SKHook()
            {
                GetKeyboardState(m_KeyState);
            }
            public bool InstallHook()
            {
                if (DicSysKeysAction == null)
                {
                    DicSysKeysAction = new Dictionary<Keys, HashSet<Action<object>>>();
                }
                // A second call while the hook is installed does nothing and returns true. Thread
                // id 0 with WH_KEYBOARD_LL makes the hook see keyboard input for the whole
                // desktop, not just this application.
                if (_HookHandle == IntPtr.Zero)
                {
                    IntPtr moudle = GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName);
                    m_KeyboardHookProcedure = new HookProc(KeyboardHookProc);
                    _HookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, m_KeyboardHookProcedure, moudle, 0);
                    if (_HookHandle == IntPtr.Zero)
                    {
                        UnInstallHook();
                        Logger.Singleton.Info("键盘钩子安装失败");
                        return false;
                    }
                }
                return true;
            }
            private int KeyboardHookProc(int nCode, Int32 wParam, IntPtr lParam)
            {
                // A negative nCode must be passed on without processing. The callback always calls
                // CallNextHookEx, so keys reach other hooks and applications whether or not an
                // action ran.
                if (nCode >= 0)
                {
                    //首先，把Lparam按照KeyBoardHookStruct的格式读出来。
                    if (DicSysKeysAction.Count > 0)
                    {
                        KeyboardHookStruct MyKeyBoardHookStruct = (KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyboardHookStruct));
                        Keys key = (Keys)MyKeyBoardHookStruct.vkCode;
                        _HookReceive(wParam, key);
                    }
                }
                return CallNextHookEx(_HookHandle, nCode, wParam, lParam);
            }
            public bool UnInstallHook()
            {
                bool retKeyboard = true;
                // Returns true when no hook is installed, and the handle is cleared even if
                // unhooking fails so a later InstallHook starts over.
                if (_HookHandle != IntPtr.Zero)
                {
                    retKeyboard = UnhookWindowsHookEx(_HookHandle) && retKeyboard;
                    _HookHandle = IntPtr.Zero;
                }
                return retKeyboard;
            }
            public bool RegisterHotKey(Keys keys, Action<object> action)
            {
                // Keys.None is never registered. Adding the same delegate twice for a key returns
                // false, since the set holds it once.
                if (keys == Keys.None)
                {
                    return false;
                }
                if (!DicSysKeysAction.TryGetValue(keys, out var actS))
                {
                    actS = new HashSet<Action<object>>();
                    DicSysKeysAction.Add(keys, actS);
                }
                return actS.Add(action);
            }
            /// <summary>
            /// A null action clears every action for the key. A key whose action set becomes empty
            /// is removed, so the hook callback skips it.
            /// </summary>
            public void UnregisterHotKey(Keys keys, Action<object> action = null)
            {
                if (keys == Keys.None)
                {
                    return;
                }
                // Nothing is changed while the hook is not installed.
                if (_HookHandle == IntPtr.Zero || DicSysKeysAction == null)
                {
                    return;
                }
                if (!DicSysKeysAction.TryGetValue(keys, out var actS))
                {
                    return;
                }
                if (action == null)
                {
                    actS.Clear();
                }
                else
                {
                    actS.Remove(action);
                }
                if (actS.Count == 0)
                {
                    DicSysKeysAction.Remove(keys);
                }
            }

            private void _HookReceive(Int32 wParam, Keys key)
            {
                // System variants of the key messages are handled too, so combinations involving
                // Alt are seen as well.
                if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                {
                    if (IsCtrlAltShiftKeys(key))
                    {
                        if (preKeysList.IndexOf(key) == -1)
                        {
                            preKeysList.Add(key);
                        }
                    }

                    // The combination is looked up on every key down, including the modifiers
                    // themselves, so pressing Ctrl alone yields Control combined with LControlKey.
                    Keys downKeys = GetDownKeys(key);
                    if (DicSysKeysAction.TryGetValue(downKeys, out var actS))
                    {
                        foreach (var act in actS) // 执行与按键匹配的方法
                        {
                            act(null);
                        }
                    }
                }
                if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                {
                    if (IsCtrlAltShiftKeys(key))
                    {
                        // Walks backwards so RemoveAt does not shift entries that have not been
                        // checked yet.
                        for (int i = preKeysList.Count - 1; i >= 0; i--)
                        {
                            if (preKeysList[i] == key)
                            {
                                preKeysList.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Folds the held left or right modifier keys into the Keys modifier flags and adds the
            /// pressed key. For example, with LControlKey and RShiftKey held, pressing S gives
            /// Control, Shift and S together, the same form as a shortcut stored in Keys.
            /// </summary>
            private Keys GetDownKeys(Keys key)
            {
                Keys rtnKey = Keys.None;
                foreach (Keys keyDown in preKeysList)
                {
                    if (keyDown == Keys.LControlKey || keyDown == Keys.RControlKey)
                    {
                        rtnKey |= Keys.Control;
                    }
                    if (keyDown == Keys.LMenu || keyDown == Keys.RMenu)
                    {
                        rtnKey |= Keys.Alt;
                    }
                    if (keyDown == Keys.LShiftKey || keyDown == Keys.RShiftKey)
                    {
                        rtnKey |= Keys.Shift;
                    }
                }
                return rtnKey | key;
            }
            /// <summary>
            /// Only the left and right Control, Alt and Shift keys count as modifiers here.
            /// </summary>
            private bool IsCtrlAltShiftKeys(Keys key)
            {
                if (key == Keys.LControlKey || key == Keys.RControlKey || key == Keys.LMenu ||
                key == Keys.RMenu || key == Keys.LShiftKey || key == Keys.RShiftKey)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
    }
}
