// Stand-in for UnityEngine's Keyframe and AnimationCurve: keys kept sorted by time, evaluated by
// cubic Hermite between neighbouring keys and clamped outside them.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this one has no weightedMode, inWeight, outWeight or tangentMode,
    /// so Evaluate treats every segment as an unweighted cubic Hermite between the two keys'
    /// tangents.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys = Array.Empty<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set
            {
                // copied and sorted by time (OrderBy is stable)
                _keys = (value ?? Array.Empty<Keyframe>()).OrderBy(k => k.time).ToArray();
            }
        }

        // Adds a key with smooth tangents; -1 (nothing added) if a key already exists at that time.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangents(index);
                SmoothTangents(index - 1);
                SmoothTangents(index + 1);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < _keys.Length && _keys[index].time < key.time)
            {
                index++;
            }
            if (index < _keys.Length && _keys[index].time == key.time)
            {
                return -1;
            }
            Keyframe[] result = new Keyframe[_keys.Length + 1];
            Array.Copy(_keys, 0, result, 0, index);
            result[index] = key;
            Array.Copy(_keys, index, result, index + 1, _keys.Length - index);
            _keys = result;
            return index;
        }

        // Interior keys get the slope between their neighbours, end keys a flat tangent.
        private void SmoothTangents(int index)
        {
            if (index < 0 || index >= _keys.Length)
            {
                return;
            }
            float slope = 0f;
            if (index > 0 && index < _keys.Length - 1)
            {
                Keyframe prev = _keys[index - 1];
                Keyframe next = _keys[index + 1];
                slope = (next.value - prev.value) / (next.time - prev.time);
            }
            _keys[index].inTangent = slope;
            _keys[index].outTangent = slope;
        }

        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            // This stub has no preWrapMode or postWrapMode. A time before the first key always
            // gives the first key's value, and a time after the last key gives the last key's
            // value, as Unity's default clamping does, while Unity can also loop or ping-pong.
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            if (time >= _keys[n - 1].time)
            {
                return _keys[n - 1].value;
            }
            int i = 0;
            while (time >= _keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = _keys[i];
            Keyframe k1 = _keys[i + 1];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value; // stepped
            }
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
