// Stand-in for the Spine runtime (Spine, Spine.Unity): keeps the animations set on the tracks and
// the time scale; there are no skeleton files, so every animation name answers with a fixed length.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public float duration = 1f;
    }

    public class SkeletonData
    {
        /// <summary>
        /// Any name gives a one-second animation; Spine returns null for a name the skeleton lacks.
        /// </summary>
        public Animation FindAnimation(string animationName) { return new Animation(); }
    }

    public class AnimationStateData { public SkeletonData skeletonData = new SkeletonData(); }

    public class TrackEntry { public string animationName; }

    public class AnimationState
    {
        public readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public float TimeScale = 1f;
        public AnimationStateData Data { get; } = new AnimationStateData();
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry { animationName = animationName };
        }
        /// <summary>
        /// Replaces the track at once, ignoring the delay; Spine queues it after the current entry.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return SetAnimation(trackIndex, animationName, loop); }
        public void ClearTracks() { tracks.Clear(); }
    }

    public class Slot { public string name; public float a = 1f; }

    public class Skeleton
    {
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        public void SetSlotsToSetupPose() { foreach (Slot s in slots.Values) s.a = 1f; }
        public Slot FindSlot(string slotName)
        {
            if (!slots.TryGetValue(slotName, out Slot slot)) slots[slotName] = slot = new Slot { name = slotName };
            return slot;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state { get; } = new Spine.AnimationState();
        public Spine.Skeleton skeleton { get; } = new Spine.Skeleton();
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
        public Spine.Skeleton Skeleton { get; } = new Spine.Skeleton();
    }
}
