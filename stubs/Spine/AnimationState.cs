// Stand-in for the Spine runtime (Spine), an outside skeletal-animation library that can't be had here: animation tracks that keep time and fire Complete; nothing is posed or drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        /// <summary>Length given to every animation: the skeleton data is blank here.</summary>
        internal const float DefaultDuration = 1f;

        public string Name { get; private set; }
        public float Duration { get; private set; }

        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool Loop;
        internal float TrackTime;
        internal int m_nCompletes;

        /// <summary>Raised at the end of each loop, or once at the end when not looping.</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }
    }

    /// <summary>
    /// The tracks of a skeleton. SetAnimation puts an animation on a track (by name: any name is
    /// found, with a default length); Update moves the tracks' time and fires Complete.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly List<TrackEntry> m_listTracks = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry
            {
                Animation = new Animation(animationName, Animation.DefaultDuration),
                Loop = loop,
            };
            while (m_listTracks.Count <= trackIndex)
            {
                m_listTracks.Add(null);
            }
            m_listTracks[trackIndex] = entry;
            return entry;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_listTracks.Count ? m_listTracks[trackIndex] : null;
        }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < m_listTracks.Count)
            {
                m_listTracks[trackIndex] = null;
            }
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in m_listTracks.ToArray())
            {
                if (entry == null)
                {
                    continue;
                }
                entry.TrackTime += delta;
                float fDuration = entry.Animation.Duration;
                // A looping entry completes after each whole loop, a plain one once.
                while (entry.TrackTime >= fDuration * (entry.m_nCompletes + 1) && (entry.Loop || entry.m_nCompletes == 0))
                {
                    entry.m_nCompletes++;
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                    if (fDuration <= 0f)
                    {
                        break;
                    }
                }
            }
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }

        internal Skeleton(SkeletonData data)
        {
            Data = data;
        }
    }

    public class SkeletonData
    {
        /// <summary>The data is blank here, so it holds no bones.</summary>
        public BoneData FindBone(string boneName)
        {
            return null;
        }
    }

    public class BoneData
    {
    }
}
