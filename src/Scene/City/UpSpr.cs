using System.Collections.Generic;

using Core;
using Data.Classes;

namespace Scene.City
{
    /// <summary>
    /// The upgrade mark over a building: "s_up" while it is upgrading, "s_upwait" while the
    /// upgrade waits its turn.
    /// </summary>
    public class UpSpr : Sprite2D
    {
        private Dictionary<string, Sprite2D> seeds;

        public UpSpr(int buildID, BuildData.BuildStatus status, Dictionary<string, Sprite2D> seeds)
        {
            this.seeds = seeds;
            this.Update(buildID, status);
        }

        public void Update(int buildID, BuildData.BuildStatus status)
        {
            Sprite2D seed = this.seeds[status == BuildData.BuildStatus.UpWait ? "s_upwait" : "s_up"];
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
