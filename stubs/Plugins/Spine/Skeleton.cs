// Stand-in for the Spine runtime's Skeleton: its data, current skin and running time.
namespace Spine
{
    public class Skeleton
    {
        public SkeletonData data;
        public Skin skin;
        public float Time;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
        }

        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            if (found == null)
            {
                throw new System.ArgumentException("Skin not found: " + skinName);
            }
            skin = found;
        }

        public void Update(float delta)
        {
            Time += delta;
        }
    }
}
