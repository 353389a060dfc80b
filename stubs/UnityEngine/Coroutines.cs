// Stand-in for UnityEngine's coroutine types: YieldInstruction, Coroutine, WaitForSeconds and
// WaitForSecondsRealtime. A Coroutine steps its IEnumerator; EngineHost decides when.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits that many seconds of scaled time (so never while Time.timeScale is 0).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Waits that many seconds of real (unscaled) time.
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        private readonly IEnumerator _routine;
        internal bool done;
        // The frame of the last step: a coroutine resumes at the earliest in the next frame.
        internal int stepFrame;

        // What the coroutine waits for after its last step (nothing: the next frame).
        private double _resumeAtTime = double.NegativeInfinity;
        private double _resumeAtRealtime = double.NegativeInfinity;
        private Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            _routine = routine;
            this.methodName = methodName;
        }

        internal bool IsReady
        {
            get
            {
                if (_waitFor != null && !_waitFor.done)
                {
                    return false;
                }
                return Time.timeD >= _resumeAtTime && Time.realtimeD >= _resumeAtRealtime;
            }
        }

        internal void Step()
        {
            stepFrame = Time.frameCount;
            _waitFor = null;
            _resumeAtTime = double.NegativeInfinity;
            _resumeAtRealtime = double.NegativeInfinity;

            bool moved;
            try
            {
                moved = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.ReportException(e);
                done = true;
                return;
            }
            if (!moved)
            {
                done = true;
            }
            if (done)
            {
                return;
            }

            switch (_routine.Current)
            {
                case WaitForSeconds wait:
                    _resumeAtTime = Time.timeD + wait.seconds;
                    break;
                case WaitForSecondsRealtime wait:
                    _resumeAtRealtime = Time.realtimeD + wait.seconds;
                    break;
                case Coroutine other:
                    _waitFor = other;
                    break;
                case IEnumerator nested:
                    // As Unity: the nested routine starts now (its first step runs at once).
                    _waitFor = EngineHost.StartCoroutine(owner, nested, null);
                    break;
            }
        }
    }
}
