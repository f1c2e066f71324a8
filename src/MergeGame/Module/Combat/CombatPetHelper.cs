/*
 * Plays a Spine animation on this object, spawns the configured effect prefabs once their delay
 * into a matching animation has passed, and destroys each spawned effect ten seconds later.
 * PlayAni starts the clip on track 0, rearms every entry in Plays and records the start time.
 * Update then compares the elapsed time against each entry until the track's Complete event clears
 * curAniName. Spawned objects are kept in goList with their spawn time so they can be cleaned up.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace MergeGame.Module.Combat
{
    [System.Serializable]
    public class CombatEffectPlayHelper
    {
        [Tooltip("绑定特效预制件")]
        public Object Prefab;
        [Tooltip("绑定的动作名称")]
        public string Action;
        [Tooltip("延迟多少秒")]
        public float Delay;
        [Tooltip("特效加BoneFollower绑定到哪个骨骼，可留空")]
        public string BoneFollower;
        [HideInInspector]
        public bool played = false;
    }
    public class GO_TIME_PAIR
    {
        public GameObject go;
        public float time;
    }
    public class CombatPetHelper : MonoBehaviour
    {
        public CombatEffectPlayHelper[] Plays;
        public float TimeScale = 1;
        protected string curAniName;
        protected float aniStartTime;
        protected List<GO_TIME_PAIR> goList = new List<GO_TIME_PAIR>();
        
        public void PlayAni(string aniName)
        {
            curAniName = aniName;
            var track = GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, aniName, false);
            foreach (var play in Plays)
            {
                play.played = false;
            }
            aniStartTime = Time.time;
            track.Complete += Track_Complete;

            // Time.timeScale is global, so this changes the speed of the whole game, and nothing
            // in this class sets it back.
            Time.timeScale = TimeScale;
        }

        void Track_Complete(Spine.TrackEntry trackEntry)
        {
            curAniName = null;
        }

        void Update()
        {
            foreach (var pair in goList)
            {
                // Time.time is scaled, so with TimeScale 0.5 an effect survives about 20 real
                // seconds.
                if (Time.time - pair.time > 10)
                {
                    GameObject.Destroy(pair.go);
                }
            }
            // Removal uses the same 10-second test as the destroy loop, so the entries removed are
            // the ones just destroyed. It runs after the loop because a list can't be changed
            // while it is being enumerated.
            goList.RemoveAll(pair => (Time.time - pair.time > 10));

            if (curAniName == null)
            {
                return;
            }

            float time = Time.time - aniStartTime;
            foreach (var play in Plays)
            {
                // The comparison is strict: with Delay 0.5 the effect spawns on the first frame
                // where more than 0.5 s has elapsed. The played flag keeps each entry to one spawn
                // per PlayAni call.
                if (!play.played && play.Delay < time && curAniName == play.Action)
                {
                    play.played = true;
                    GameObject go = Instantiate(play.Prefab, transform.parent, false) as GameObject;
                    // The effect is parented to this object's parent with worldPositionStays
                    // false, so copying localPosition places it at the pet's position.
                    go.transform.localPosition = transform.localPosition;
                    var newPair = new GO_TIME_PAIR { go = go, time = Time.time };

                    // A bone is attached only when the prefab already has a BoneFollower and the
                    // named bone exists in the skeleton data. Otherwise the effect stays where it
                    // was spawned.
                    if (go.GetComponent<BoneFollower>() != null
                        && !string.IsNullOrEmpty(play.BoneFollower)
                        && GetComponent<SkeletonAnimation>().Skeleton.Data.FindBone(play.BoneFollower) != null)
                    {
                        var bone = go.GetComponent<BoneFollower>();
                        if (bone == null)
                        {
                            bone = go.AddComponent<BoneFollower>();
                        }
                        bone.SkeletonRenderer = GetComponent<SkeletonRenderer>();
                        bone.SetBone(play.BoneFollower);
                    }

                    goList.Add(newPair);
                }
            }

        }
    }
}
