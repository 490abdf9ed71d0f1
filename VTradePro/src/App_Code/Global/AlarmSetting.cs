/*
 * Keeps the alarm reminder settings in a dictionary keyed by alarm type and persists them as JSON
 * under the user's application-data folder. The constructor first builds the built-in defaults and
 * then overlays whatever enabled flags and times the saved file holds, so types missing from the
 * file keep their defaults. Callers read options through Get, GetList or enumeration. Set replaces
 * an option and writes the whole dictionary straight back to disk, and OnSave lets listeners react
 * after each write attempt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Logs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace VTradePro.App_Code.Global
{
    public class AlarmSetting : IEnumerable<AlarmOptionBase>
    {
        public AlarmSetting()
        {
            // Defaults must exist before ReadFile runs, because ReadFile only updates entries
            // already in the dictionary.
            _dicOptions = InitDefault();
            ReadFile();
        }
        Dictionary<AlarmType, AlarmOptionBase> _dicOptions;
        public event EventHandler<EventArgs> OnSave;
        #region 属性
        readonly string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", "Alarm.Setup");
        readonly object saveLoker = new object();
        /// <summary>
        /// Supplies the time pattern for parsing the default reminder times in InitDefault.
        /// </summary>
        static DateTimeFormatInfo fmt = new DateTimeFormatInfo()
        {
            ShortTimePattern = "hh:mm:ss"
        };
        #endregion
        public T Get<T>(AlarmType alarm) where T : AlarmOptionBase
        {
            // Throws if the type has no entry, or if T does not match the stored option's class.
            return (T)_dicOptions[alarm];
        }
        public void Set<T>(AlarmType alarm, T value) where T : AlarmOptionBase
        {
            // Every change is written to disk at once, so a sequence of Set calls rewrites the
            // file once per call.
            _dicOptions[alarm] = value;
            Save();
        }
        public IEnumerable<T> GetList<T>() where T : AlarmOptionBase
        {
            // Compares exact runtime types, so options of a subclass of T are left out.
            return _dicOptions.Values.Where(m => m.GetType() == typeof(T)).Cast<T>();
        }
        public bool Save()
        {
            var filePath = Path.GetDirectoryName(_filePath);
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            try
            {
                Monitor.Enter(saveLoker);
                // File.Create overwrites any existing file, so the file always holds the full
                // current dictionary rather than a merge.
                using (var stream = new StreamWriter(File.Create(_filePath)))
                {
                    stream.Write(JsonConvert.SerializeObject(_dicOptions));
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("提醒配置保存失败", ex);
            }
            finally
            {
                // Raised in finally, so listeners are notified whether the write succeeded or
                // failed.
                OnSave?.Invoke(this, new EventArgs());
                Monitor.Exit(saveLoker);
            }
            return false;
        }
        public IEnumerator<AlarmOptionBase> GetEnumerator()
        {
            foreach (var item in _dicOptions.Values)
            {
                yield return item;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dicOptions.Values.GetEnumerator();
        }

        Dictionary<AlarmType, AlarmOptionBase> ReadFile()
        {
            if (!File.Exists(_filePath))
                return null;
            var reader = File.ReadAllText(_filePath);
            try
            {
                // The saved JSON is the serialized dictionary, so each top-level property value is
                // one option object whose Option field names its type.
                var items = JObject.Parse(reader).Values();
                foreach (var item in items)
                {
                    var type = (AlarmType)Enum.Parse(typeof(AlarmType), item.Value<string>("Option"));
                    if (_dicOptions.ContainsKey(type))
                    {
                        // Only time options carry a Value field, so its presence chooses between
                        // the time and sound option. The cached default instance is updated in
                        // place rather than replaced.
                        if (item["Value"] != null)
                        {
                            var value = (AlarmTimeOption)_dicOptions[type];
                            value.Value = item.Value<DateTime>("Value");
                            value.IsEnable = item.Value<bool>("IsEnable");
                        }
                        else
                        {
                            var value = (AlarmSoundOption)_dicOptions[type];
                            value.IsEnable = item.Value<bool>("IsEnable");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries applied before a parse error stay applied, and the rest keep their
                // defaults.
                Logger.Singleton.Error("读取提醒设置失败", ex);
            }
            return null;
        }
        Dictionary<AlarmType, AlarmOptionBase> InitDefault()
        {
            // Seven defaults, all enabled. Times parse as today's date at that clock time.
            // ToDictionary throws if two entries share an Option.
            return new List<AlarmOptionBase>()
            {
                new AlarmTimeOption(AlarmType.OpenRemind, DateTime.Parse("09:29:00",fmt),true),
                new AlarmTimeOption(AlarmType.CloseRemindOnMidday, DateTime.Parse("11:59:00",fmt),true),
                new AlarmTimeOption(AlarmType.OpenRemindOnMidday, DateTime.Parse("12:59:00",fmt),true),
                new AlarmTimeOption(AlarmType.CloseRemind, DateTime.Parse("15:59:00",fmt),true),
                new AlarmTimeOption(AlarmType.OpenRemindNight, DateTime.Parse("17:14:00",fmt),true),
                new AlarmTimeOption(AlarmType.CloseRemindNight, DateTime.Parse("02:59:00",fmt),true),
                new AlarmSoundOption(AlarmType.AlarmRemind, true)
            }.ToDictionary(m => m.Option);
        }
    }
}
