using System.Linq;
using System.Xml.Linq;
using UnityEngine;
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

        /// <summary>
        /// Saves all the role's soldiers to PlayerPrefs under its RoleID. The only soldiers the client
        /// holds are the units in training (userData.SoldierJobs), stored as "JobID|||BuildID|||ETime|||ObjName"
        /// records joined by "||||", as SaveData stores its records.
        /// </summary>
        public static void SoldierSaveAll()
        {
            UserData user = GameData.gameData.userData;
            PlayerPrefs.SetString("soldier" + user.RoleID, string.Join("||||", user.SoldierJobs.Values.Select(j =>
                j.JobID + "|||" + j.BuildID + "|||" + j.ETime.ToString("yyyy-MM-dd HH:mm:ss") + "|||" + j.ObjName).ToArray()));
            PlayerPrefs.Save();
        }
    }
}
