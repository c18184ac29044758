// Stand-in for the Spine runtime's Animation: a named animation and its length in seconds.
namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }
}
