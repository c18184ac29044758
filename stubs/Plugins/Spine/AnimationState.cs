// Stand-in for the Spine runtime's AnimationState (2.x events): plays animations on tracks and raises Complete at their end.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        readonly AnimationStateData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            this.data = data;
        }

        public AnimationStateData Data
        {
            get { return data; }
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.skeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new System.ArgumentException("Animation not found: " + animationName);
            }
            TrackEntry entry = new TrackEntry();
            entry.Animation = animation;
            entry.endTime = animation.duration;
            entry.loop = loop;
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        /// <summary>
        /// Advances every track by delta seconds. A looping animation raises Complete each time it
        /// passes the end of a loop (loopCount = loops done); a single one raises it once when its
        /// end is reached and then stays on its last frame.
        /// </summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; ++i)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float lastTime = entry.time;
                entry.time += delta;
                float end = entry.endTime;
                bool complete;
                if (entry.loop)
                {
                    complete = end > 0f && (int)(entry.time / end) > (int)(lastTime / end);
                }
                else
                {
                    complete = !entry.completed && entry.time >= end;
                    if (complete)
                    {
                        entry.completed = true;
                    }
                }
                if (complete && Complete != null)
                {
                    int count = end > 0f ? (int)(entry.time / end) : 1;
                    Complete(this, i, count);
                }
            }
        }
    }
}
