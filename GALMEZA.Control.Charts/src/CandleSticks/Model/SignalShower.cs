/*
 * Lazily creates one instance per concrete TInstance and gates its drawing behind
 * EnableShowSignal. Instance builds the object under a lock on first use and runs
 * InitStaticInstance once; GcCollect drops it so the next Instance access builds a fresh one.
 */
namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 买卖点显示Controller
    /// </summary>
    abstract class SignalShower<TControl, TInstance> where TInstance : SignalShower<TControl, TInstance>
    {
        static readonly object _instancceLock = new object();
        static TInstance _Instance;

        protected abstract void DrawInner( TControl control, System.Drawing.Graphics gp );

        public static TInstance Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_instancceLock)
                    {
                        if (_Instance == null)
                        {
                            // The true argument lets Activator call the subclasses' private
                            // constructors.
                            _Instance = (TInstance)System.Activator.CreateInstance(typeof(TInstance), true);
                            _Instance.InitStaticInstance();
                        }
                    }
                }
                return _Instance;
            }
        }

        protected virtual void InitStaticInstance()
        {
        }

        public bool EnableShowSignal { get; set; } = false;

        public virtual void GcCollect()
        {
            // Clears the static slot and disables this object, so callers still holding it draw
            // nothing.
            _Instance = default;
            System.GC.Collect();
            EnableShowSignal = false;
        }

        public void DrawSignal( TControl control, System.Drawing.Graphics gp )
        {
            if (!this.EnableShowSignal)
                return;
            DrawInner(control, gp);
        }
    }
}
