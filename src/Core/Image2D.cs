using UnityEngine;

namespace Core
{
    /// <summary>
    /// One frame of a sprite: a texture drawn over a rect given in world units relative to the
    /// sprite's anchor. zBuffer is the depth of the next quad; Game sets it to 0 every frame.
    /// </summary>
    public class Image2D
    {
        public static float zBuffer;

        public Texture texture;
        public Rect rect;

        public Image2D(Texture texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
        }

        /// <summary>
        /// The rect in world units for an anchor at (x, y), scaled about the anchor.
        /// </summary>
        public Rect WorldRect(float x, float y, Vector2 scale)
        {
            return new Rect(x + this.rect.x * scale.x, y + this.rect.y * scale.y, this.rect.width * scale.x, this.rect.height * scale.y);
        }

        public void Draw(Camera2D camera, float x, float y, Vector2 scale, string text)
        {
            Rect world = this.WorldRect(x, y, scale);
            Vector3 min = camera.Trans.MultiplyPoint3x4(new Vector3(world.xMin, world.yMin, 0f));
            Vector3 max = camera.Trans.MultiplyPoint3x4(new Vector3(world.xMax, world.yMax, 0f));
            DrawBatch.batch.Add(this.texture, Rect.MinMaxRect(min.x, min.y, max.x, max.y), zBuffer, text);
            zBuffer += 1f;
        }
    }
}
