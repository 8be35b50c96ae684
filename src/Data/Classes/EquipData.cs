using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// What a recipe takes: materials and gold.
    /// </summary>
    public class Recipe
    {
        public List<IDCountData> Items;
        public int Money;

        public Recipe(XElement node)
        {
            Items = DataUtil.PareseArrayNode<IDCountData>(node.Element("Items"), "row");
            Money = node.ElementOrDefault("Money").Int32Value();
        }
    }

    /// <summary>
    /// A piece of equipment, a skill or an item: an entry of the configuration (EquipRes, by ResID)
    /// or one in the role's pack (Equips, by EquipID). Sorted by quality, then by resource id.
    /// </summary>
    public class EquipData : IComparable
    {
        public enum EquipType
        {
            NONE,
            Weapon,
            Gloves,
            Cuff,
            Helmet,
            Chest,
            Pants,
            Boots,
            Amulet,
            Skill,
            Item,
            Mount,
        }

        public int EquipID;
        public int ResID;
        public string EquipName;
        public EquipType equipType;
        public int Quality;
        public int Count;
        public int Class;
        public int HeroLevel;
        public int MoneySell;
        public int PointSell;
        /// <summary>
        /// The recipe that makes it; null when it can't be made.
        /// </summary>
        public Recipe Rel;

        public EquipData(XElement node)
        {
            EquipID = node.ElementOrDefault("EquipID").Int32Value();
            ResID = node.ElementOrDefault("ResID").Int32Value();
            EquipName = node.ElementOrDefault("EquipName").StringValue();
            equipType = (EquipType)node.ElementOrDefault("equipType").Int32Value();
            Quality = node.ElementOrDefault("Quality").Int32Value();
            Count = node.ElementOrDefault("Count").Int32Value();
            Class = node.ElementOrDefault("Class").Int32Value();
            HeroLevel = node.ElementOrDefault("HeroLevel").Int32Value();
            MoneySell = node.ElementOrDefault("MoneySell").Int32Value();
            PointSell = node.ElementOrDefault("PointSell").Int32Value();
            XElement rel = node.Element("Rel");
            Rel = rel == null ? null : new Recipe(rel);
        }

        public int CompareTo(object obj)
        {
            EquipData other = obj as EquipData;
            if (other == null)
                return -1;
            return Quality != other.Quality ? other.Quality - Quality : ResID - other.ResID;
        }
    }
}
