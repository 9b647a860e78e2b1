// Stand-in for the DOTween tweening plug-in (not the real package): the entry points and the manager that
// advances every running tween by Time.deltaTime on the player's Updating event and drops them all on Resetting.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityStandIn;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This stub advances by the scaled Time.deltaTime, unlike DOTween, whose DelayedCall
        /// ignores the time scale by default.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            Tween t = new Tweener(null, delay, null, null, null);
            t.m_ease = Ease.Linear;
            t.m_onComplete = callback;
            return t;
        }
    }

    internal sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween m_tween;

        public TweenWait(Tween tween)
        {
            m_tween = tween;
        }

        public override bool keepWaiting => !m_tween.m_killed && !m_tween.m_completed;
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static readonly List<Exception> s_errors = new List<Exception>();
        static bool s_updating;

        static TweenManager()
        {
            Player.Updating += Update;
            Player.Resetting += Reset;
        }

        internal static void Add(Tween t)
        {
            s_tweens.Add(t);
        }

        // Callbacks run during the frame's update keep the other tweens going when they throw; the first
        // error is thrown again once every tween has been advanced.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            if (!s_updating)
            {
                callback();
                return;
            }
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                s_errors.Add(ex);
            }
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.m_owner == null)
                {
                    count += KillIn(t, target, complete);
                }
            }
            return count;
        }

        static int KillIn(Tween t, object target, bool complete)
        {
            if (t.m_killed || t.m_completed)
            {
                return 0;
            }
            if (ReferenceEquals(t.m_target, target))
            {
                t.Kill(complete);
                return 1;
            }
            int count = 0;
            if (t is Sequence s)
            {
                foreach (Tween nested in s.Nested())
                {
                    count += KillIn(nested, target, complete);
                }
            }
            return count;
        }

        static void Update()
        {
            double dt = Time.deltaTime;
            Tween[] running = s_tweens.ToArray();
            s_updating = true;
            try
            {
                foreach (Tween t in running)
                {
                    if (t.m_owner == null && !t.m_killed && !t.m_completed)
                    {
                        t.Goto(t.m_elapsed + dt);
                    }
                }
            }
            finally
            {
                s_updating = false;
                s_tweens.RemoveAll(t => t.m_killed || t.m_completed || t.m_owner != null);
            }
            if (s_errors.Count > 0)
            {
                Exception[] errors = s_errors.ToArray();
                s_errors.Clear();
                if (errors.Length == 1)
                {
                    ExceptionDispatchInfo.Capture(errors[0]).Throw();
                }
                throw new AggregateException(errors);
            }
        }

        static void Reset()
        {
            foreach (Tween t in s_tweens)
            {
                t.MarkKilled();
            }
            s_tweens.Clear();
            s_errors.Clear();
        }
    }
}
