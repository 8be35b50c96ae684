using System.Xml.Linq;
using Data.Classes.ActionData;

namespace Data.Classes
{
    /// <summary>
    /// A hero, with what it is doing now (Action).
    /// </summary>
    public class HeroData
    {
        public int HeroID;
        public int RoleID;
        public int CityID;
        public string HeroName;
        public int Level;
        public int Head;
        public int Quality;
        public int HP;
        public int MP;
        public int Attack;
        public int Armor;
        public int Exp;
        public int UpExp;
        public int Money;
        public ActionInfo Action;

        public HeroData(XElement node)
        {
            HeroID = node.ElementOrDefault("HeroID").Int32Value();
            RoleID = node.ElementOrDefault("RoleID").Int32Value();
            CityID = node.ElementOrDefault("CityID").Int32Value();
            HeroName = node.ElementOrDefault("HeroName").StringValue();
            Level = node.ElementOrDefault("Level").Int32Value();
            Head = node.ElementOrDefault("Head").Int32Value();
            Quality = node.ElementOrDefault("Quality").Int32Value();
            HP = node.ElementOrDefault("HP").Int32Value();
            MP = node.ElementOrDefault("MP").Int32Value();
            Attack = node.ElementOrDefault("Attack").Int32Value();
            Armor = node.ElementOrDefault("Armor").Int32Value();
            Exp = node.ElementOrDefault("Exp").Int32Value();
            UpExp = node.ElementOrDefault("UpExp").Int32Value();
            Money = node.ElementOrDefault("Money").Int32Value();
            Action = new ActionInfo(node.ElementOrDefault("Action"));
        }
    }
}
