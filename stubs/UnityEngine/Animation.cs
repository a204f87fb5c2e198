// Stand-in for the Unity engine: Animator, Animation, clips and curves (keep their values and play time; move nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetBool(string name, bool value) => m_parameters[name] = value;
        // A trigger stays set until reset (no state machine consumes it here).
        public void SetTrigger(string name) => m_parameters[name] = true;
    }

    public partial struct AnimatorStateInfo { }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial class AnimationClip : Object
    {
        readonly Dictionary<string, AnimationCurve> m_curves = new Dictionary<string, AnimationCurve>();
        public bool legacy;
        public WrapMode wrapMode;
        [SerializeField] float m_length;
        // Length: the last key of its curves (or the length it was given).
        public float length
        {
            get
            {
                float l = m_length;
                foreach (var c in m_curves.Values) foreach (var k in c.keys) l = Math.Max(l, k.time);
                return l;
            }
        }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + type?.Name + "|" + propertyName;
            if (curve == null) m_curves.Remove(key); else m_curves[key] = curve;
        }
    }

    public sealed partial class AnimationState
    {
        internal float m_startTime;
        internal bool m_playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get => m_playing; set => m_playing = value; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time
        {
            get => m_playing ? (Time.time - m_startTime) * speed : 0f;
            set => m_startTime = Time.time - (speed != 0f ? value / speed : 0f);
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        // A clip that doesn't loop plays for its length.
        internal bool Playing
        {
            get
            {
                // ClampForever also counts as finished once time reaches length, unlike Unity,
                // where a ClampForever state keeps playing on its last frame and never stops.
                if (m_playing && wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && time >= length) m_playing = false;
                return m_playing;
            }
        }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;

        public AnimationState this[string name] => m_states.Find(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }
        public void RemoveClip(string clipName) => m_states.RemoveAll(s => s.name == clipName);
        public bool Play() => clip != null ? Play(clip.name) : false;
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in m_states) s.m_playing = false;
            state.m_playing = true;
            state.m_startTime = Time.time;
            return true;
        }
        public void Stop() { foreach (var s in m_states) s.m_playing = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.m_playing = false; }
        public bool IsPlaying(string name) => this[name]?.Playing ?? false;
        public bool isPlaying => m_states.Exists(s => s.Playing);
        public IEnumerator GetEnumerator() => m_states.ToArray().GetEnumerator();
    }

    [Serializable]
    public partial struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set { m_Curve = (Keyframe[])value.Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];

        // Hermite interpolation between keys with their tangents; clamped outside the keys.
        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            var last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe a = m_Curve[i - 1], b = m_Curve[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
}
