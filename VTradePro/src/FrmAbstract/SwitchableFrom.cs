/*
 * Lets a stock form and the futures form of the same kind replace each other while carrying over
 * their stored state. Each form keeps named values in separate buckets per species, and reads and
 * writes always go to the bucket of the form's own Species. Switch looks up the counterpart type
 * for the target species and the current Domain and resolves it from the service provider. It then
 * merges this form's buckets into the new form, raises the save and load events, shows the new
 * form at the old position and can close the old one. SwitchAsync then runs a symbol search on the
 * new form.
 */
using GALMEZA.StockLibrary;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace VTradePro.FrmAbstract
{
    public abstract class SwitchableFrom : StatefulFrom
    {

        public enum FormSpecies
        {
            /// <summary>
            /// Species values are keys in the serialized state, so renumbering them would attach
            /// saved buckets to the other species.
            /// </summary>
            Sotck = 0,
            Futures = 1,
        }

        public enum FormDomain
        {
            Tos,
            Level2,
            KLine,
            OrderPanle
        }

        public string frmId { get; set; }
        public abstract FormSpecies Species { get; }
        public abstract FormDomain Domain { get; }

        /// <summary>
        /// State is overridden to return this field, so every read, write and serialization in this
        /// class goes through the per-species buckets.
        /// </summary>
        private MultipleFormState _state;
        protected override IFormState State => _state;
        protected readonly IServiceProvider service;

        /// <summary>
        /// Every species and domain pair maps to one concrete form type. Switch keys it by the
        /// target species and the current Domain, so a futures KLine form switching to stock gets
        /// FrmChart.
        /// </summary>
        static Dictionary<(FormSpecies, FormDomain), Type> switchTable = new Dictionary<(FormSpecies, FormDomain), Type>()
        {
            [(FormSpecies.Sotck, FormDomain.Tos)] = typeof(FrmTos),
            [(FormSpecies.Sotck, FormDomain.KLine)] = typeof(VTradePro.FrmCommon.FrmChart),
            [(FormSpecies.Sotck, FormDomain.Level2)] = typeof(VTradePro.FrmStock.FrmL2),
            [(FormSpecies.Sotck, FormDomain.OrderPanle)] = typeof(FrmTrade),

            [(FormSpecies.Futures, FormDomain.Tos)] = typeof(FrmTosFutures),
            [(FormSpecies.Futures, FormDomain.Level2)] = typeof(FrmL2Futures),
            [(FormSpecies.Futures, FormDomain.KLine)] = typeof(FrmChartFutures),
            [(FormSpecies.Futures, FormDomain.OrderPanle)] = typeof(FrmTradeFutures),
        };

        public SwitchableFrom(IServiceProvider service)
        {
            this.service = service;
            _state = new MultipleFormState(this);
        }

        protected SwitchableFrom Switch(FormSpecies species, bool isClose = true)
        {
            // Switching to the form's own species is refused with an exception.
            if (this.Species == species)
                throw new ArgumentOutOfRangeException($"无法切换相同的窗体类型，从{Species}切换到{species}类型的窗体");
            var type = switchTable[(species, this.Domain)];
            // Resolution fails if the type is not registered with the provider, and the cast
            // requires the resolved form to derive from SwitchableFrom.
            var newFrm = (SwitchableFrom)service.GetRequiredService(type);
            newFrm.GroupId = GroupId;
            // The merge runs before the existence check, so isExistcurrState is true if either
            // form already had a bucket for the new form's species.
            _state.FlowTo(newFrm); //合并状态
            bool isExistcurrState = _state.IsExistState(newFrm.Species);
            // This is raised on the old form after the merge, with a fresh args object whose
            // Cancel is not read here.
            OnStateSaveing(this, new SatateSaveEventsArgs());
            if (isExistcurrState)
            {
                // The new form is told its state loaded only when carried state exists for its
                // species.
                newFrm.OnStateLoaded(this, new EventArgs());
            }
            newFrm.Show();
            // An empty client size leaves the new form at its default placement and size.
            if (ClientSize != System.Drawing.Size.Empty)
                SetFormLocation(newFrm, Location, ClientSize);
            // Closing comes last, after the new form is shown and placed.
            if (isClose)
                Close();
            return newFrm;
        }


        /// <summary>
        /// When isClose is true the old form is already closed before the search runs. A new form
        /// that does not implement ISearchableFrom therefore throws after the switch is complete.
        /// </summary>
        protected async Task<SwitchableFrom> SwitchAsync(FormSpecies species, string symbol, bool isClose = true)
        {
            var newForm = this.Switch(species, isClose);
            if (newForm != null)
            {
                if (newForm is ISearchableFrom newSearchable)
                    await newSearchable.SearchAsync(symbol, false);
                else
                    throw new InvalidOperationException("尝试在" + newForm.GetType().Name + "进行搜索，但是该窗体并未实现ISearchableFrom接口.");
            }
            return newForm;
        }

        private void SetFormLocation(Form frm, Point location, Size clinetSize)
        {
            // When X is at or below -32000 nothing is copied, and the new form keeps its own
            // position and size.
            if (location.X <= -32000)
                return;
            frm.Location = location;
            frm.ClientSize = clinetSize;
        }


        /// <summary>
        /// One dictionary per species means a form that switches to futures and back still finds
        /// its stock values.
        /// </summary>
        private class MultipleFormState : IFormState
        {
            public readonly SwitchableFrom parent;
            private Dictionary<FormSpecies, Dictionary<string, object>> _FormState
                = new Dictionary<FormSpecies, Dictionary<string, object>>();

            public int Count
            {
                get
                {
                    if (_FormState.TryGetValue(parent.Species, out var state))
                        return state.Count;
                    return 0;
                }
            }

            /// <summary>
            /// The getter never creates buckets. The setter creates the current species' bucket on
            /// its first write.
            /// </summary>
            public object this[string index]
            {
                get
                {
                    if (_FormState.TryGetValue(parent.Species, out var state))
                        if (state.TryGetValue(index, out var value))
                            return value;
                    return null;
                }
                set
                {
                    if (!_FormState.TryGetValue(parent.Species, out var state))
                    {
                        state = new Dictionary<string, object>();
                        _FormState.Add(parent.Species, state);
                    }
                    state[index] = value;
                }
            }

            internal MultipleFormState(SwitchableFrom parent)
            {
                this.parent = parent;
            }

            internal bool IsExistState(FormSpecies species)
            {
                return _FormState.ContainsKey(species);
            }

            /// <summary>
            /// The argument is the form receiving the state. If its state is empty, it adopts this
            /// very dictionary, and both forms then share the same buckets.
            /// </summary>
            public void FlowTo(SwitchableFrom from)
            {
                from._state.MergeState(this._FormState);
            }

            /// <summary>
            /// Bytes are handled the same way as in the single-bag state, but the payload must be
            /// the per-species dictionary.
            /// </summary>
            public bool Deserialize(byte[] byteState)
            {
                Dictionary<FormSpecies, Dictionary<string, object>> state;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    stream.Write(byteState, 0, byteState.Length);
                    stream.Flush();
                    stream.Position = 0;
                    var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    state = (Dictionary<FormSpecies, Dictionary<string, object>>)serializer.Deserialize(stream);
                }
                if (state.Count == 0)
                {
                    return false;
                }
                MergeState(state);
                return true;
            }

            public byte[] Serialize()
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    serializer.Serialize(stream, _FormState);
                    stream.Flush();
                    return stream.ToArray();
                }
            }

            public void Remove(string index)
            {
                if (_FormState.TryGetValue(parent.Species, out var state))
                    state.Remove(index);
            }

            /// <summary>
            /// For each species, a missing bucket is added, an empty bucket is replaced, and a
            /// non-empty bucket gains only the keys it lacks. For example, current {Sotck:{a:1},
            /// Futures:{}} with incoming {Sotck:{a:2,b:3}, Futures:{c:4}} gives {Sotck:{a:1,b:3},
            /// Futures:{c:4}}. Added buckets are the incoming dictionary objects, not copies.
            /// </summary>
            private void MergeState(Dictionary<FormSpecies, Dictionary<string, object>> comeState)
            {
                if (this._FormState.Count == 0)
                {
                    this._FormState = comeState;
                    return;
                }
                foreach (var keyPair in comeState)
                {
                    var formState = keyPair.Key;
                    if (!this._FormState.TryGetValue(formState, out var currState))
                        this._FormState.Add(formState, keyPair.Value);
                    else if (currState.Count == 0)
                        this._FormState[formState] = keyPair.Value;
                    else
                        CopyState(ref currState, keyPair.Value);
                }
            }

            /// <summary>
            /// Fills currState in place. Keys it already has keep their values.
            /// </summary>
            private void CopyState(ref Dictionary<string, object> currState, Dictionary<string, object> comeState)
            {
                if (comeState.Count == 0)
                    return;
                foreach (var comeKey in comeState)
                {
                    if (!currState.ContainsKey(comeKey.Key))
                        currState.Add(comeKey.Key, comeKey.Value);
                }
            }
        }
    }

    /// <summary>
    /// IsInit is fixed at construction.
    /// </summary>
    public class SwitchEventArgs : EventArgs
    {
        public bool IsInit { get; }
        public SwitchEventArgs(bool isInit)
        {
            this.IsInit = isInit;
        }
    }

}
