using UnityEngine;

namespace Core
{
    /// <summary>
    /// The view onto the world: (x, y) is the world point at the top-left of the screen and scale
    /// the screen units per world unit. The screen is Game's logical screen (320 high, y down),
    /// the units Touch.position and the GUI use.
    /// </summary>
    public class Camera2D
    {
        public float scale { get; private set; }
        public float x { get; private set; }
        public float y { get; private set; }

        public Camera2D()
        {
            this.scale = 1f;
        }

        /// <summary>
        /// The part of the world on the screen.
        /// </summary>
        public Rect view
        {
            get { return new Rect(this.x, this.y, Game.screenWidth / this.scale, Game.screenHeight / this.scale); }
        }

        /// <summary>
        /// World to screen.
        /// </summary>
        public Matrix4x4 Trans
        {
            get { return Matrix4x4.TRS(new Vector3(-this.x * this.scale, -this.y * this.scale, 0f), Quaternion.identity, new Vector3(this.scale, this.scale, 1f)); }
        }

        public void SetPos(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void MovePos(float dx, float dy)
        {
            this.SetPos(this.x + dx, this.y + dy);
        }

        /// <summary>
        /// Puts the world point (x, y) at the centre of the screen.
        /// </summary>
        public void SetPosCenter(float x, float y)
        {
            this.SetPos(x - Game.screenWidth / (2f * this.scale), y - Game.screenHeight / (2f * this.scale));
        }

        /// <summary>
        /// Zooms about the centre of the screen.
        /// </summary>
        public void SetScale(float scale)
        {
            Vector2 center = this.view.center;
            this.scale = scale;
            this.SetPosCenter(center.x, center.y);
        }
    }
}
