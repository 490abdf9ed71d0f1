// Stand-in for WinFormAnimation (falahati/WinFormAnimation, not served here): the members
// FrmLoginBase and FrmBarv4 use. An Animator walks its Paths on a timer thread and hands each
// value to its SafeInvokers on the thread that called Play (the UI thread), or on the thread of
// the control a SafeInvoker names.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace WinFormAnimation
{
    public enum FPSLimiterKnownValues
    {
        NoFPSLimit = -1,
        LimitOne = 1,
        LimitTen = 10,
        LimitTwenty = 20,
        LimitThirty = 30,
        LimitSixty = 60,
        LimitOneHundredTwenty = 120,
    }

    public enum AnimatorStatus
    {
        Stopped,
        Playing,
        Paused,
    }

    public static class AnimationFunctions
    {
        /// <summary>t: elapsed time, b: start value, c: change, d: duration.</summary>
        public delegate float Function(float t, float b, float c, float d);

        public static float Linear(float t, float b, float c, float d)
        {
            return c * t / d + b;
        }

        public static float SinusoidalEaseIn(float t, float b, float c, float d)
        {
            return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b;
        }

        public static float SinusoidalEaseOut(float t, float b, float c, float d)
        {
            return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
        }

        public static float CubicEaseOut(float t, float b, float c, float d)
        {
            t = t / d - 1;
            return c * (t * t * t + 1) + b;
        }
    }

    public class Path
    {
        public Path(float start, float end, ulong duration, AnimationFunctions.Function function)
            : this(start, end, duration, 0, function)
        {
        }

        public Path(float start, float end, ulong duration, ulong delay, AnimationFunctions.Function function)
        {
            Start = start;
            End = end;
            Duration = duration;
            Delay = delay;
            Function = function ?? AnimationFunctions.Linear;
        }

        public float Start { get; }
        public float End { get; }
        public ulong Duration { get; }
        public ulong Delay { get; }
        public AnimationFunctions.Function Function { get; }

        /// <summary>Value at ms milliseconds after this path began (its delay included).</summary>
        internal float ValueAt(double ms)
        {
            ms -= Delay;
            if (ms <= 0) return Start;
            if (Duration == 0 || ms >= Duration) return End;
            return Function((float)ms, Start, End - Start, Duration);
        }
    }

    public static class PathExtensions
    {
        public static Path[] ToArray(this Path path)
        {
            return new[] { path };
        }

        public static Path[] ContinueTo(this Path path, params Path[] paths)
        {
            return new[] { path }.Concat(paths).ToArray();
        }
    }

    /// <summary>A callback that runs on the thread of the control it belongs to.</summary>
    public class SafeInvoker
    {
        private readonly Delegate action;
        private readonly Control target;

        public SafeInvoker(Action action) : this(action, null)
        {
        }

        public SafeInvoker(Action action, object targetToInvokeOn) : this((Delegate)action, targetToInvokeOn)
        {
        }

        protected SafeInvoker(Delegate action, object targetToInvokeOn)
        {
            this.action = action;
            target = (targetToInvokeOn ?? action.Target) as Control;
        }

        public void Invoke()
        {
            Invoke(null);
        }

        protected void Invoke(object value)
        {
            object[] args = action.Method.GetParameters().Length == 0 ? new object[0] : new[] { value };
            if (target != null && target.InvokeRequired)
            {
                if (!target.IsDisposed)
                {
                    target.BeginInvoke(action, args);
                }
                return;
            }
            action.DynamicInvoke(args);
        }
    }

    public class SafeInvoker<T> : SafeInvoker
    {
        public SafeInvoker(Action<T> action) : base(action, null)
        {
        }

        public SafeInvoker(Action<T> action, object targetToInvokeOn) : base(action, targetToInvokeOn)
        {
        }

        public void Invoke(T value)
        {
            base.Invoke(value);
        }
    }

    public class Animator
    {
        private readonly object sync = new object();
        private readonly Stopwatch clock = new Stopwatch();
        private readonly int interval;
        private System.Threading.Timer timer;
        private SafeInvoker<float> frameCallback;
        private SafeInvoker endCallback;
        private SynchronizationContext context;

        public Animator() : this(FPSLimiterKnownValues.LimitSixty)
        {
        }

        public Animator(FPSLimiterKnownValues fpsLimiter)
        {
            interval = fpsLimiter == FPSLimiterKnownValues.NoFPSLimit ? 1 : Math.Max(1, 1000 / (int)fpsLimiter);
        }

        public Path[] Paths { get; set; } = new Path[0];

        public bool Repeat { get; set; }

        public AnimatorStatus CurrentStatus { get; private set; } = AnimatorStatus.Stopped;

        public void Play(SafeInvoker<float> frameCallback)
        {
            Play(frameCallback, null);
        }

        public void Play(SafeInvoker<float> frameCallback, SafeInvoker endCallback)
        {
            lock (sync)
            {
                Stop();
                this.frameCallback = frameCallback;
                this.endCallback = endCallback;
                context = SynchronizationContext.Current;
                CurrentStatus = AnimatorStatus.Playing;
                clock.Restart();
                timer = new System.Threading.Timer(Tick, null, 0, interval);
            }
        }

        public void Pause()
        {
            lock (sync)
            {
                if (CurrentStatus != AnimatorStatus.Playing) return;
                clock.Stop();
                CurrentStatus = AnimatorStatus.Paused;
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                if (CurrentStatus != AnimatorStatus.Paused) return;
                clock.Start();
                CurrentStatus = AnimatorStatus.Playing;
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
                clock.Reset();
                CurrentStatus = AnimatorStatus.Stopped;
            }
        }

        private void Tick(object state)
        {
            float value;
            bool ended = false;
            SafeInvoker end;
            SynchronizationContext post;
            SafeInvoker<float> frame;
            lock (sync)
            {
                if (CurrentStatus != AnimatorStatus.Playing || Paths.Length == 0) return;
                double ms = clock.Elapsed.TotalMilliseconds;
                double total = Paths.Sum(p => (double)(p.Delay + p.Duration));
                if (ms >= total && Repeat && total > 0)
                {
                    ms %= total;
                }
                else if (ms >= total)
                {
                    ended = true;
                }
                Path path = Paths[Paths.Length - 1];
                double begin = 0;
                foreach (Path p in Paths)
                {
                    if (ms < begin + p.Delay + p.Duration)
                    {
                        path = p;
                        break;
                    }
                    begin += p.Delay + p.Duration;
                }
                value = ended ? path.End : path.ValueAt(ms - begin);
                end = endCallback;
                post = context;
                frame = frameCallback;
                if (ended)
                {
                    Stop();
                }
            }
            Action callbacks = () =>
            {
                frame?.Invoke(value);
                if (ended)
                {
                    end?.Invoke();
                }
            };
            if (post != null)
            {
                post.Post(_ => callbacks(), null);
            }
            else
            {
                callbacks();
            }
        }
    }
}
