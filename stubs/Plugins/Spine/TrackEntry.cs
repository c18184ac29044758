// Stand-in for the Spine runtime's TrackEntry: one animation playing on a track.
namespace Spine
{
    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public float endTime;
        internal float time;
        internal bool loop;
        internal bool completed;
    }
}
