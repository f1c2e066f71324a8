// Stand-in for UnityEngine (the engine is not rebuilt): animators and animations record what they are told to play; nothing plays.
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
        readonly Dictionary<string, object> m_dicParameters = new Dictionary<string, object>();
        string m_strState;
        readonly AnimationClip m_clip = new AnimationClip();

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_strState = stateName;
        }

        public void SetBool(string name, bool value) => m_dicParameters[name] = value;
        public void SetTrigger(string name) => m_dicParameters[name] = true;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_strName = m_strState };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = m_clip } };
    }

    // Has no clips, so Play plays nothing and answers false.
    public class Animation : Behaviour
    {
        public bool Play() => false;
    }
}
