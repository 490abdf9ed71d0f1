/*
 * Keeps a per-form bag of named values that can be turned into bytes and back, so a form's
 * settings survive in the saved layout. SaveTableHead raises StateSaving so subscribers can write
 * their values into State, then stores the serialized bag on the layout record unless a subscriber
 * set Cancel. LoadTableHeadAsync finds the record matching this form's type and bounds and passes
 * its bytes to LoadState, which merges them into State and raises StateLoaded. The extension
 * methods give typed reads over any IFormState and treat a missing key and a stored null alike.
 */
using GALMEZA.StockLibrary;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using GALMEZA.UI.Core.Forms;
using VTradePro.App_Code;
using System.Linq;

namespace VTradePro.FrmAbstract
{
    public static class IFormSatetExtension
    {
        /// <summary>
        /// Returns default(T) for a missing or null entry. A stored value of another type makes the
        /// cast throw, and for value types the boxed value must be exactly T.
        /// </summary>
        public static T GetValue<T>(this IFormState state, string index)
        {
            var obj = state[index];
            if (obj == null)
                return default;
            return (T)obj;
        }

        public static bool TryGetValue(this IFormState state, string index, out object value)
        {
            value = state[index];
            return value != null;
        }

        /// <summary>
        /// The class constraint lets null mean absent, so false comes back both for a missing key
        /// and for a null stored under it.
        /// </summary>
        public static bool TryGetValue<T>(this IFormState state, string index, out T value) where T : class
        {
            value = state.GetValue<T>(index);
            return value != null;
        }
    }
    public abstract class StatefulFrom : BaseForm
    {
        protected virtual IFormState State { get; } = new SampleFormState();

        protected event EventHandler StateLoaded;
        protected event EventHandler<SatateSaveEventsArgs> StateSaving;

        protected virtual void OnStateLoaded(object sender, EventArgs args)
        {
            StateLoaded?.Invoke(sender, args);
        }

        protected virtual void OnStateSaveing(object sender, SatateSaveEventsArgs args)
        {
            StateSaving?.Invoke(sender, args);
        }

        /// <summary>
        /// A null array is ignored. Any exception from deserializing, including a payload that is
        /// not the expected dictionary, is caught and discarded, which leaves State as it was.
        /// StateLoaded is raised directly rather than through OnStateLoaded, and only when at least
        /// one entry came in.
        /// </summary>
        public virtual void LoadState(byte[] byteState)
        {
            try
            {
                if (byteState != null)
                {
                    if (State.Deserialize(byteState))
                    {
                        StateLoaded?.Invoke(this, new EventArgs());
                    }
                }
            }
            catch { }
        }

        public virtual byte[] StoreState()
        {
            return State.Serialize();
        }

        /// <summary>
        /// Subscribers can put their values into State before it is serialized. If any of them sets
        /// Cancel, head.State keeps whatever the base method returned.
        /// </summary>
        public override GALMEZA.UI.ViewModel.FormInfoModel SaveTableHead()
        {
            var head = base.SaveTableHead();
            var eventArgs = new SatateSaveEventsArgs();

            StateSaving?.Invoke(this, eventArgs);
            if (!eventArgs.Cancel)
                head.State = StoreState();
            return head;
        }

        public override void LoadTableHeadAsync()
        {
            var heads = App_Code.Global.TableHeadLayout.TablesHead.Models;
            // A match needs both the model type and the exact current Bounds, so a form moved or
            // resized since saving finds no record and starts empty. The first match wins.
            var form = heads.Find(a => a.Type == Model.Type && a.Rect == this.Bounds);
            if (form != null)
            {
                LoadState(form.State);
            }
        }

        private class SampleFormState : IFormState
        {
            private Dictionary<string, object> _FormState = new Dictionary<string, object>();

            public int Count => _FormState.Count;

            public object this[string index]
            {
                get
                {
                    if (_FormState.TryGetValue(index, out var value))
                        return value;
                    return null;
                }
                set
                {
                    _FormState[index] = value;
                }
            }

            public void Remove(string index)
            {
                _FormState.Remove(index);
            }

            /// <summary>
            /// The bytes must hold a serialized Dictionary&lt;string, object&gt;, or the cast
            /// throws. An empty dictionary returns false, so no load event follows.
            /// </summary>
            public bool Deserialize(byte[] byteState)
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    stream.Write(byteState, 0, byteState.Length);
                    stream.Flush();
                    stream.Position = 0;
                    BinaryFormatter serializer = new BinaryFormatter();
                    var result = (Dictionary<string, object>)serializer.Deserialize(stream);
                    if (result.Count == 0)
                    {
                        return false;
                    }
                    MergeState(result);
                }
                return true;
            }

            public byte[] Serialize()
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(stream, _FormState);
                    stream.Flush();
                    return stream.ToArray();
                }
            }

            /// <summary>
            /// An empty bag takes the incoming dictionary itself. Otherwise existing keys win and
            /// only new ones are added: current {a:1} with incoming {a:2, b:3} gives {a:1, b:3}.
            /// </summary>
            private void MergeState(Dictionary<string, object> comeState)
            {
                if (_FormState.Count == 0)
                {
                    _FormState = comeState;
                    return;
                }
                foreach (var keyPair in comeState)
                {
                    if (!_FormState.ContainsKey(keyPair.Key))
                        _FormState.Add(keyPair.Key, keyPair.Value);
                }
            }
        }
    }

    /// <summary>
    /// Cancel defaults to false, so storing goes ahead unless a StateSaving handler sets it.
    /// </summary>
    public class SatateSaveEventsArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
