using System.Collections.Generic;

using Core;
using Data.Classes;

namespace Scene.City
{
    /// <summary>
    /// A building of the city. It looks like the seed "b_" + its BuildRes, or the generic
    /// "b_building" when the stage has none for it, and like the site "b_construct" while it is
    /// being built or waits to be built.
    /// </summary>
    public class BuildingSpr : Sprite2D
    {
        public BuildData data;

        public BuildingSpr(BuildData data, Dictionary<string, Sprite2D> seeds, int cityClass)
        {
            this.Update(data, seeds, cityClass);
        }

        /// <summary>
        /// Takes the building's new data; the look changes only when the seed does, so an
        /// animation keeps playing across refreshes.
        /// </summary>
        public void Update(BuildData data, Dictionary<string, Sprite2D> seeds, int cityClass)
        {
            this.data = data;
            Sprite2D seed;
            if (data.Status == BuildData.BuildStatus.Building || data.Status == BuildData.BuildStatus.BuildWait)
            {
                seed = seeds["b_construct"];
            }
            else if (!seeds.TryGetValue("b_" + data.BuildRes, out seed))
            {
                seed = seeds["b_building"];
            }
            if (this.name != seed.name)
            {
                this.CopyLook(seed);
            }
        }

        public void Logic()
        {
            this.NextFrameLoop();
        }
    }
}
