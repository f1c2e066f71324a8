// Stand-in for UnityEngine (the engine is not rebuilt): animators and animations record what they are told to play; an animator's state
// keeps time over its blank clip's length, from its first use, and loops; nothing is posed or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public sealed class AnimationEvent
    {
        public string stringParameter;
        public int intParameter;
    }

    public struct AnimatorStateInfo
    {
        internal string m_strName;

        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => m_strName == name;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Length of every state's clip: the art is blank here (long enough for the frames that the pray draw waits for).</summary>
        internal const float DefaultLength = 5f;

        readonly Dictionary<string, object> m_dicParameters = new Dictionary<string, object>();
        string m_strState;
        readonly AnimationClip m_clip = new AnimationClip { length = DefaultLength };
        float m_fSpeed = 1f;
        float m_fPlayed;
        float m_fSince = -1f;

        public float speed
        {
            get { return m_fSpeed; }
            set { Played(); m_fSpeed = value; }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_strState = stateName;
            m_fPlayed = normalizedTime * m_clip.length;
            m_fSince = Time.time;
        }

        // Seconds of the state's clip played so far: game time since the state began, times the speed it had. The controller's
        // default state plays from the animator's first use (a copy of a prefab starts its own time), also where the code only
        // sets parameters.
        float Played()
        {
            if (m_fSince < 0f)
                m_fSince = Time.time;
            m_fPlayed += (Time.time - m_fSince) * m_fSpeed;
            m_fSince = Time.time;
            return m_fPlayed;
        }

        // A parameter set true or a trigger is taken by the blank controller as a transition: the state it leads to starts from 0.
        void Moved()
        {
            Played();
            m_fPlayed = 0f;
        }

        public void SetBool(string name, bool value)
        {
            m_dicParameters[name] = value;
            if (value)
                Moved();
        }

        public void SetTrigger(string name)
        {
            m_dicParameters[name] = true;
            Moved();
        }

        // A state that has played through starts again (its exit-time transition): the read that finds it through answers that
        // pass (normalizedTime 1 and more), the next ones the new pass.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float normalizedTime = Played() / m_clip.length;
            if (normalizedTime >= 1f)
                m_fPlayed %= m_clip.length;
            return new AnimatorStateInfo { m_strName = m_strState, normalizedTime = normalizedTime };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = m_clip } };
    }

    // Has no clips, so Play plays nothing and answers false.
    public class Animation : Behaviour
    {
        public bool Play() => false;
    }
}
