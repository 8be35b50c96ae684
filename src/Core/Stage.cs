using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// A 2D world read from a stage file (Resources group/name, XML): its height, the seeds its
    /// sprites are cloned from, and its map layers, drawn in order through the camera.
    /// <code>
    /// &lt;Stage width="1720" height="1100"&gt;
    ///   &lt;Seeds&gt;
    ///     &lt;Sprite name="b_cityBasic1" cd="-50,-50,100,60"&gt;   (collision groups split by '|', their rects by ';')
    ///       &lt;Anim name="normal"&gt;&lt;Frame texture="city/b_cityBasic1" rect="-60,-60,120,80"/&gt;&lt;/Anim&gt;
    ///     &lt;/Sprite&gt;
    ///   &lt;/Seeds&gt;
    ///   &lt;Map&gt;&lt;Sprite seed="b_cityBasic1" x="860" y="200" extra="1001"/&gt;&lt;/Map&gt;
    /// &lt;/Stage&gt;
    /// </code>
    /// The first animation of a seed is the one it starts with.
    /// </summary>
    public class Stage
    {
        public Camera2D camera = new Camera2D();
        public float worldHeight;
        public List<MapLayer> maps = new List<MapLayer>();
        public Dictionary<string, Sprite2D> spriteSeeds = new Dictionary<string, Sprite2D>();

        public void LoadStage(string group, string name)
        {
            TextAsset asset = (TextAsset)Resources.Load(group + "/" + name, typeof(TextAsset));
            XElement root = XElement.Parse(asset.text);
            this.worldHeight = Number(root.Attribute("height").Value);
            foreach (XElement node in root.Element("Seeds").Elements("Sprite"))
            {
                Sprite2D seed = new Sprite2D();
                seed.name = node.Attribute("name").Value;
                seed.anims = new Dictionary<string, Image2D[]>();
                foreach (XElement animNode in node.Elements("Anim"))
                {
                    seed.anims.Add(animNode.Attribute("name").Value, animNode.Elements("Frame").Select(frame =>
                        new Image2D((Texture)Resources.Load(frame.Attribute("texture").Value, typeof(Texture)), ReadRect(frame.Attribute("rect").Value))).ToArray());
                }
                seed.anim = node.Element("Anim").Attribute("name").Value;
                string cd = (string)node.Attribute("cd");
                seed.cdGroups = cd == null ? new Rect[0][] : cd.Split('|').Select(group => group.Split(';').Select(ReadRect).ToArray()).ToArray();
                this.spriteSeeds.Add(seed.name, seed);
            }
            foreach (XElement mapNode in root.Elements("Map"))
            {
                MapLayer map = new MapLayer(this.camera);
                foreach (XElement node in mapNode.Elements("Sprite"))
                {
                    Sprite2D spr = this.spriteSeeds[node.Attribute("seed").Value].Clone();
                    spr.X = Number(node.Attribute("x").Value);
                    spr.Y = Number(node.Attribute("y").Value);
                    spr.extra = (int?)node.Attribute("extra") ?? 0;
                    map.sprites.Add(spr);
                }
                this.maps.Add(map);
            }
        }

        /// <summary>
        /// Draws the visible sprites in the camera's view, layer by layer.
        /// </summary>
        public void Render()
        {
            foreach (MapLayer map in this.maps)
            {
                foreach (Sprite2D spr in map.spritesInCamera)
                {
                    if (spr.visible)
                    {
                        spr.Render(this.camera);
                    }
                }
            }
        }

        private static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static Rect ReadRect(string s)
        {
            float[] v = s.Split(',').Select(Number).ToArray();
            return new Rect(v[0], v[1], v[2], v[3]);
        }
    }
}
