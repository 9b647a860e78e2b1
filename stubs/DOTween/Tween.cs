// Stand-in for the DOTween tweening plug-in (not the real package): tweens and sequences that move their
// values over game time, advanced once a frame by the Unity stand-in's player.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Unset, Linear and OutQuad are declared here. The real DOTween Ease enum also has many
    /// more curves, such as InOutSine and OutBack.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
    }

    public abstract class Tween
    {
        internal const double Epsilon = 1e-5;

        internal readonly object m_target;
        internal float m_duration;
        internal float m_delay;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onUpdate;
        internal TweenCallback m_onComplete;
        internal Sequence m_owner;
        internal double m_elapsed;
        internal bool m_started;
        internal bool m_completed;
        internal bool m_killed;

        internal Tween(object target, float duration)
        {
            m_target = target;
            m_duration = Math.Max(0f, duration);
            TweenManager.Add(this);
        }

        public void Kill(bool complete = false)
        {
            if (m_killed)
            {
                return;
            }
            if (complete && !m_completed)
            {
                Goto(m_delay + m_duration);
            }
            MarkKilled();
        }

        internal virtual void MarkKilled()
        {
            m_killed = true;
        }

        internal bool TargetDestroyed()
        {
            return m_target is UnityEngine.Object o && o == null;
        }

        internal Tween Root()
        {
            Tween t = this;
            while (t.m_owner != null)
            {
                t = t.m_owner;
            }
            return t;
        }

        // Moves the tween to `time` seconds after it was started (its delay included) and calls its callbacks.
        internal void Goto(double time)
        {
            if (m_killed || m_completed)
            {
                return;
            }
            if (TargetDestroyed())
            {
                Root().MarkKilled();
                return;
            }
            m_elapsed = time;
            if (time < m_delay - Epsilon)
            {
                return;
            }
            double position = time - m_delay < Epsilon ? 0.0 : time - m_delay;
            if (!m_started)
            {
                m_started = true;
                OnStart();
                if (m_killed)
                {
                    return;
                }
            }
            bool done = position >= m_duration - Epsilon;
            Apply(done ? m_duration : position, done);
            if (m_killed)
            {
                return;
            }
            TweenManager.Call(m_onUpdate);
            if (m_killed || !done)
            {
                return;
            }
            m_completed = true;
            TweenManager.Call(m_onComplete);
        }

        internal virtual void OnStart()
        {
        }

        internal abstract void Apply(double position, bool done);
    }

    public class Tweener : Tween
    {
        readonly Action m_capture;
        readonly Action<float> m_set;
        readonly Action m_setEnd;

        internal Tweener(object target, float duration, Action capture, Action<float> set, Action setEnd)
            : base(target, duration)
        {
            m_capture = capture;
            m_set = set;
            m_setEnd = setEnd;
        }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return new Tweener(target, duration,
                () => from = getter(),
                k => setter(lerp(from, endValue, k)),
                () => setter(endValue));
        }

        internal override void OnStart()
        {
            if (m_capture != null)
            {
                m_capture();
            }
        }

        internal override void Apply(double position, bool done)
        {
            if (done)
            {
                if (m_setEnd != null)
                {
                    m_setEnd();
                }
            }
            else if (m_set != null)
            {
                m_set(Evaluate(m_ease, (float)(position / m_duration)));
            }
        }

        static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return k;
                default:
                    return -k * (k - 2f);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public double at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> m_items = new List<Item>();

        internal Sequence()
            : base(null, 0f)
        {
        }

        internal void AddTween(Tween t)
        {
            if (t == null || t == this || t.m_owner != null || t.m_killed)
            {
                return;
            }
            t.m_owner = this;
            if (m_killed)
            {
                t.MarkKilled();
            }
            m_items.Add(new Item { at = m_duration, tween = t });
            m_duration += t.m_delay + t.m_duration;
        }

        internal void AddInterval(float interval)
        {
            m_duration += Math.Max(0f, interval);
        }

        internal void AddCallback(TweenCallback callback)
        {
            m_items.Add(new Item { at = m_duration, callback = callback });
        }

        internal IEnumerable<Tween> Nested()
        {
            foreach (Item item in m_items)
            {
                if (item.tween != null)
                {
                    yield return item.tween;
                }
            }
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (Item item in m_items)
            {
                if (item.tween != null)
                {
                    item.tween.MarkKilled();
                }
            }
        }

        // Plays the items one after another; several may finish in one frame, in order.
        internal override void Apply(double position, bool done)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                Item item = m_items[i];
                double local = position - item.at;
                if (local < -Epsilon)
                {
                    break;
                }
                if (item.tween != null)
                {
                    item.tween.Goto(Math.Max(0.0, local));
                }
                else if (!item.fired)
                {
                    item.fired = true;
                    TweenManager.Call(item.callback);
                }
                if (m_killed)
                {
                    return;
                }
            }
        }
    }
}
