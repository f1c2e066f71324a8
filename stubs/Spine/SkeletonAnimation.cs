// Stand-in for the Spine Unity runtime (Spine.Unity), an outside skeletal-animation library that can't be had here: skeleton components whose tracks advance each frame; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Holds the skeleton; its data is blank here (no bones, no skins).</summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        Skeleton m_skeleton;

        public Skeleton Skeleton
        {
            get
            {
                if (m_skeleton == null)
                {
                    m_skeleton = new Skeleton(new SkeletonData());
                }
                return m_skeleton;
            }
        }
    }

    /// <summary>
    /// Plays animations on its AnimationState, advanced in Update by Time.deltaTime.
    /// AnimationName sets track 0 (looping as the loop field says) and reads what track 0 plays.
    /// </summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;

        [SerializeField]
        string m_strAnimationName;

        readonly AnimationState m_state = new AnimationState();

        public AnimationState AnimationState
        {
            get { return m_state; }
        }

        public string AnimationName
        {
            get
            {
                TrackEntry entry = m_state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (value == AnimationName)
                {
                    return;
                }
                m_strAnimationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    m_state.ClearTrack(0);
                }
                else
                {
                    m_state.SetAnimation(0, value, loop);
                }
            }
        }

        void Awake()
        {
            // A copy made by Instantiate starts the animation its original was set to.
            if (!string.IsNullOrEmpty(m_strAnimationName) && m_state.GetCurrent(0) == null)
            {
                m_state.SetAnimation(0, m_strAnimationName, loop);
            }
        }

        void Update()
        {
            m_state.Update(Time.deltaTime);
        }
    }

    /// <summary>Would keep its object on a bone; the skeleton data is blank, so no bone is found.</summary>
    public class BoneFollower : MonoBehaviour
    {
        [SerializeField]
        string m_strBoneName;

        SkeletonRenderer m_skeletonRenderer;

        public SkeletonRenderer SkeletonRenderer
        {
            get { return m_skeletonRenderer; }
            set { m_skeletonRenderer = value; }
        }

        public bool SetBone(string name)
        {
            m_strBoneName = name;
            return m_skeletonRenderer != null && m_skeletonRenderer.Skeleton.Data.FindBone(name) != null;
        }
    }
}

namespace Spine.Unity.Modules
{
    // The Modules namespace is imported by the callers; none of its types is used.
}
