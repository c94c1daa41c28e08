// Part of the stand-in for the Unity engine: coroutines and what they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready => waitingFor switch
        {
            WaitForSeconds _ => Time.time >= resumeAt,
            Coroutine c => c.done,
            WWW w => w.isDone,
            _ => true,
        };

        // Runs the routine (and any IEnumerator it yields) up to its next wait.
        internal void Step()
        {
            steppedFrame = Time.frameCount;
            while (!done && stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                try
                {
                    if (!e.MoveNext()) { stack.Pop(); continue; }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                waitingFor = e.Current;
                if (waitingFor is IEnumerator nested) { stack.Push(nested); continue; }
                if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }
}
