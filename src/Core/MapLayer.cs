using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// One layer of a stage: its sprites in drawing order, the later ones on top.
    /// </summary>
    public class MapLayer
    {
        private Camera2D camera;

        public List<Sprite2D> sprites = new List<Sprite2D>();

        public MapLayer(Camera2D camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// The sprites whose current frame overlaps the camera's view, in drawing order.
        /// </summary>
        public IEnumerable<Sprite2D> spritesInCamera
        {
            get
            {
                Rect view = this.camera.view;
                return this.sprites.Where(spr =>
                {
                    Rect r = spr.Bounds;
                    return r.xMax >= view.xMin && r.xMin <= view.xMax && r.yMax >= view.yMin && r.yMin <= view.yMax;
                });
            }
        }
    }
}
