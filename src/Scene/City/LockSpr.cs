using System.Collections.Generic;

using Core;
using Data.Classes;

namespace Scene.City
{
    /// <summary>
    /// A ruin on a plot of the city (seed "r_ruin"); data is the ruin as the city data lists it.
    /// </summary>
    public class LockSpr : Sprite2D
    {
        public IDCountData data;

        public LockSpr(IDCountData ruin, int cityClass, Dictionary<string, Sprite2D> seeds) : base(seeds["r_ruin"])
        {
            this.data = ruin;
        }
    }
}
