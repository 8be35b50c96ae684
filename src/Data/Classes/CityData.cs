/*
 * Builds a city from a server XML node: the scalar fields come from child elements of the same
 * name, then the Builds, Heros and RuinList row lists are parsed with DataUtil.PareseArrayNode.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A city of the role with its buildings, heroes and ruins.
    /// </summary>
    public class CityData
    {
        public int CityID;
        public string CityName;
        public int Class;
        public int OldRoleID;
        public Dictionary<int, BuildData> Builds = new Dictionary<int, BuildData>();
        public Dictionary<int, HeroData> Heros = new Dictionary<int, HeroData>();
        public List<IDCountData> RuinList;

        public CityData(XElement node)
        {
            CityID = node.ElementOrDefault("CityID").Int32Value();
            CityName = node.ElementOrDefault("CityName").StringValue();
            Class = node.ElementOrDefault("Class").Int32Value();
            OldRoleID = node.ElementOrDefault("OldRoleID").Int32Value();
            // Builds and Heros are filled by indexer assignment keyed by each record's own ID, so
            // a duplicate ID keeps the last row instead of throwing as ToDictionary would.
            foreach (BuildData build in DataUtil.PareseArrayNode<BuildData>(node.Element("Builds"), "row"))
                Builds[build.ID] = build;
            foreach (HeroData hero in DataUtil.PareseArrayNode<HeroData>(node.Element("Heros"), "row"))
                Heros[hero.HeroID] = hero;
            RuinList = DataUtil.PareseArrayNode<IDCountData>(node.Element("RuinList"), "row");
        }
    }
}
