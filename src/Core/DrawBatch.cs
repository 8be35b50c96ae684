using System.Collections.Generic;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// Collects the quads the sprites draw during a frame; Flush hands the frame's quads over (kept
    /// in flushed, in drawing order) and starts the next frame empty.
    /// </summary>
    public class DrawBatch
    {
        /// <summary>
        /// One textured quad: its rect on the screen in GUI units, its depth and, for text sprites,
        /// the text it shows.
        /// </summary>
        public class Quad
        {
            public Texture texture;
            public Rect rect;
            public float depth;
            public string text;
        }

        public static DrawBatch batch = new DrawBatch();

        private List<Quad> quads = new List<Quad>();

        public List<Quad> flushed = new List<Quad>();

        public void Add(Texture texture, Rect rect, float depth, string text)
        {
            this.quads.Add(new Quad { texture = texture, rect = rect, depth = depth, text = text });
        }

        public void Flush()
        {
            this.flushed = this.quads;
            this.quads = new List<Quad>();
        }
    }
}
