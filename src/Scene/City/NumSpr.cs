using System.Collections.Generic;

using UnityEngine;

using Core;

namespace Scene.City
{
    /// <summary>
    /// A floating text such as "a+20" (seed "s_num"): it rises 40 units over one second from
    /// where it was made, then Logic() says it is done.
    /// </summary>
    public class NumSpr : Sprite2D
    {
        private const float Rise = 40f;
        private const float Duration = 1f;

        public string str;
        private float startY;
        private float startTime;

        public NumSpr(float x, float y, Dictionary<string, Sprite2D> seeds) : base(seeds["s_num"])
        {
            this.X = x;
            this.Y = y;
            this.startY = y;
            this.startTime = Time.time;
        }

        public bool Logic()
        {
            float t = Time.time - this.startTime;
            this.Y = this.startY - Rise * Mathf.Min(t / Duration, 1f);
            return t >= Duration;
        }

        public override void Render(Camera2D camera)
        {
            this.Image.Draw(camera, this.X, this.Y, this.scale, this.str);
        }
    }
}
