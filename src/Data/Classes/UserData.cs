using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// The role's current data, as the game server sends it in &lt;User&gt;.
    /// </summary>
    public class UserData
    {
        public int RoleID;
        public int Race;
        public int MainCityID;
        /// <summary>
        /// The city the client shows; set by the city scene, kept across refreshes.
        /// </summary>
        public int curCityID { get; set; }
        /// <summary>
        /// The tutorial step; 0 when the tutorial is over.
        /// </summary>
        public int CurNewerTask;
        public int Money;
        public int Point;
        public int Rep;
        /// <summary>
        /// The role's resources by id (10001 "a", 10002 "b").
        /// </summary>
        public Dictionary<int, IDCountData> Res = new Dictionary<int, IDCountData>();
        public Dictionary<int, CityData> Citys = new Dictionary<int, CityData>();
        public Dictionary<int, JobData> BuildJobs = new Dictionary<int, JobData>();
        public Dictionary<int, JobData> TechJobs = new Dictionary<int, JobData>();
        public Dictionary<int, JobData> SoldierJobs = new Dictionary<int, JobData>();
        public Dictionary<int, EquipData> Equips = new Dictionary<int, EquipData>();
        public Dictionary<int, IDCountData> Items = new Dictionary<int, IDCountData>();
        /// <summary>
        /// Heroes of the role that are marching.
        /// </summary>
        public List<HeroData> WarHint = new List<HeroData>();
        public string GameCenterID;
        public string FacebookID;
        public string TwitterID;

        public UserData(XElement node)
        {
            Load(node);
        }

        /// <summary>
        /// Replaces the data with the node's; curCityID stays.
        /// </summary>
        public void Load(XElement node)
        {
            RoleID = node.ElementOrDefault("RoleID").Int32Value();
            Race = node.ElementOrDefault("Race").Int32Value();
            MainCityID = node.ElementOrDefault("MainCityID").Int32Value();
            CurNewerTask = node.ElementOrDefault("CurNewerTask").Int32Value();
            Money = node.ElementOrDefault("Money").Int32Value();
            Point = node.ElementOrDefault("Point").Int32Value();
            Rep = node.ElementOrDefault("Rep").Int32Value();
            Res = DataUtil.PareseArrayNode<IDCountData>(node.Element("Res"), "row").ToDictionary(i => i.ID);
            Citys = DataUtil.PareseArrayNode<CityData>(node.Element("Citys"), "row").ToDictionary(c => c.CityID);
            BuildJobs = DataUtil.PareseArrayNode<JobData>(node.Element("BuildJobs"), "row").ToDictionary(j => j.JobID);
            TechJobs = DataUtil.PareseArrayNode<JobData>(node.Element("TechJobs"), "row").ToDictionary(j => j.JobID);
            SoldierJobs = DataUtil.PareseArrayNode<JobData>(node.Element("SoldierJobs"), "row").ToDictionary(j => j.JobID);
            Equips = DataUtil.PareseArrayNode<EquipData>(node.Element("Equips"), "row").ToDictionary(e => e.EquipID);
            Items = DataUtil.PareseArrayNode<IDCountData>(node.Element("Items"), "row").ToDictionary(i => i.ID);
            WarHint = DataUtil.PareseArrayNode<HeroData>(node.Element("WarHint"), "row");
            GameCenterID = node.ElementOrDefault("GameCenterID").StringValue();
            FacebookID = node.ElementOrDefault("FacebookID").StringValue();
            TwitterID = node.ElementOrDefault("TwitterID").StringValue();
            if (curCityID == 0 || !Citys.ContainsKey(curCityID))
                curCityID = MainCityID;
        }

        /// <summary>
        /// The pieces in the pack of the given type (NONE: every type), at most maxCount.
        /// </summary>
        public IEnumerable<EquipData> getPackEquipList(EquipData.EquipType type, int maxCount)
        {
            return Equips.Values.Where(e => type == EquipData.EquipType.NONE || e.equipType == type).Take(maxCount);
        }
    }
}
