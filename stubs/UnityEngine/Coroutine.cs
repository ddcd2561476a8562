/*
 * Stand-in for UnityEngine.Coroutine: a running coroutine of a MonoBehaviour. It keeps the
 * stack of nested enumerators and what the top one waits for; the frame loop (Engine) resumes it
 * when that is over (next frame, seconds of game time, end of frame, another coroutine, an
 * AsyncOperation, a CustomYieldInstruction, or anything with an isDone property).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Condition }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;

        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        int waitFrame;
        float waitUntil;
        Func<bool> condition;
        /// <summary>The coroutine this one waits for (it resumes as soon as that one ends).</summary>
        internal Coroutine waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        /// <summary>Whether it may resume now: in the end-of-frame phase or in the normal one.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done)
                return false;
            switch (wait)
            {
                case Wait.EndOfFrame:
                    return endOfFrame && Engine.frame >= waitFrame;
                case Wait.NextFrame:
                    return !endOfFrame && Engine.frame > waitFrame;
                case Wait.Seconds:
                    return !endOfFrame && Engine.frame > waitFrame && Time.time >= waitUntil;
                default:
                    return !endOfFrame && condition();
            }
        }

        /// <summary>Runs the coroutine up to its next yield (or its end).</summary>
        internal void Run()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        Engine.CoroutineFinished(this);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                SetWait(y);
                return;
            }
        }

        void SetWait(object y)
        {
            waitFrame = Engine.frame;
            condition = null;
            waitingOn = null;
            if (y == null)
                wait = Wait.NextFrame;
            else if (y is WaitForSeconds)
            {
                wait = Wait.Seconds;
                waitUntil = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                wait = Wait.EndOfFrame;
                if (Engine.inEndOfFrame)
                    waitFrame = Engine.frame + 1;
            }
            else if (y is Coroutine)
            {
                Coroutine other = (Coroutine)y;
                waitingOn = other;
                wait = Wait.Condition;
                condition = () => other.done;
            }
            else if (y is CustomYieldInstruction)
            {
                CustomYieldInstruction c = (CustomYieldInstruction)y;
                wait = Wait.Condition;
                condition = () => !c.keepWaiting;
            }
            else if (y is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)y;
                wait = Wait.Condition;
                condition = () => op.isDone;
            }
            else
            {
                PropertyInfo isDone = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (isDone != null && isDone.PropertyType == typeof(bool))
                {
                    wait = Wait.Condition;
                    condition = () => (bool)isDone.GetValue(y, null);
                }
                else
                    wait = Wait.NextFrame;
            }
        }
    }
}
