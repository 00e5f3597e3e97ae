// Stand-in for UnityEngine.Texture2D (Unity engine): a 2D image of a given size.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        // For copies made by Instantiate.
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
