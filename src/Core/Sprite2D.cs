using System;
using System.Collections.Generic;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// A sprite of a stage: an anchor (X, Y) in world units, named animations of frames drawn
    /// around the anchor, and collision groups of rects relative to the anchor. Sprites sort by
    /// depth: the one further down (larger Y) comes later and draws on top.
    /// </summary>
    public class Sprite2D : IComparable<Sprite2D>
    {
        public string name;
        public float X;
        public float Y;
        public bool visible = true;
        public bool mouseEnabled = true;
        public Vector2 scale = Vector2.one;
        public int extra;
        public Rect[][] cdGroups;
        public Dictionary<string, Image2D[]> anims;
        public string anim;
        public int frame;

        public Sprite2D()
        {
        }

        /// <summary>
        /// A sprite that looks like the seed.
        /// </summary>
        protected Sprite2D(Sprite2D seed)
        {
            this.CopyLook(seed);
        }

        /// <summary>
        /// Takes the seed's name, animations and collision rects, starting its current animation
        /// from the first frame.
        /// </summary>
        protected void CopyLook(Sprite2D seed)
        {
            this.name = seed.name;
            this.anims = seed.anims;
            this.anim = seed.anim;
            this.frame = 0;
            this.cdGroups = seed.cdGroups;
            this.scale = seed.scale;
        }

        public Image2D Image
        {
            get { return this.anims[this.anim][this.frame]; }
        }

        /// <summary>
        /// Where the current frame lies in the world.
        /// </summary>
        public Rect Bounds
        {
            get { return this.Image.WorldRect(this.X, this.Y, this.scale); }
        }

        public Sprite2D Clone()
        {
            return (Sprite2D)this.MemberwiseClone();
        }

        public void ChangeAnim(string anim)
        {
            this.anim = anim;
            this.frame = 0;
        }

        public void NextFrameLoop()
        {
            this.frame = (this.frame + 1) % this.anims[this.anim].Length;
        }

        public virtual void Render(Camera2D camera)
        {
            this.Image.Draw(camera, this.X, this.Y, this.scale, null);
        }

        public int CompareTo(Sprite2D other)
        {
            int c = this.Y.CompareTo(other.Y);
            return c != 0 ? c : this.X.CompareTo(other.X);
        }
    }
}
