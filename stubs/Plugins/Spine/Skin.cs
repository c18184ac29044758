// Stand-in for the Spine runtime's Skin: a named set of attachments (only the name is kept).
namespace Spine
{
    public class Skin
    {
        public string name;

        public Skin(string name)
        {
            this.name = name;
        }
    }
}
