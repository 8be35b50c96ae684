/*
 * Holds the game configuration parsed from the server's Env node. ParamsData keeps the rule
 * numbers and NewerTaskResData the tutorial steps. EnvData gathers both with lookup tables for
 * point functions, equipment, items, building kinds and user events. Each table is a list of row
 * elements turned into a dictionary keyed by each record's id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// Numbers of the game's rules.
    /// </summary>
    public class ParamsData
    {
        /// <summary>
        /// Bonus factor on purchased points (1 means none).
        /// </summary>
        public float AddPointRate;
        public int DailySharePoint;

        public ParamsData(XElement node)
        {
            AddPointRate = node.ElementOrDefault("AddPointRate").SingleValue();
            DailySharePoint = node.ElementOrDefault("DailySharePoint").Int32Value();
        }
    }

    /// <summary>
    /// A tutorial step with its guide text.
    /// </summary>
    public class NewerTaskResData
    {
        public int ID;
        public string Guide;

        public NewerTaskResData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            Guide = node.ElementOrDefault("Guide").StringValue();
        }
    }

    /// <summary>
    /// The game configuration the game server sends in &lt;Env&gt; with EnterGame.
    /// </summary>
    public class EnvData
    {
        public ParamsData Params;
        public Dictionary<PointFuncData.FuncIDs, PointFuncData> PointFuncs;
        public Dictionary<int, EquipData> EquipRes;
        public Dictionary<int, ItemResData> ItemRes;
        public Dictionary<int, BuildResData> BuildRes;
        public Dictionary<int, UserEventResData> EnvUserEvent;
        public Dictionary<int, NewerTaskResData> NewerTasks;

        public EnvData(XElement node)
        {
            Params = new ParamsData(node.ElementOrDefault("Params"));
            // ToDictionary throws ArgumentException when two rows share a key, so each table needs
            // unique ids. PointFuncs is keyed by the FuncIDs enum cast from the row's integer.
            PointFuncs = DataUtil.PareseArrayNode<PointFuncData>(node.Element("PointFuncs"), "row").ToDictionary(f => f.FuncID);
            EquipRes = DataUtil.PareseArrayNode<EquipData>(node.Element("EquipRes"), "row").ToDictionary(e => e.ResID);
            ItemRes = DataUtil.PareseArrayNode<ItemResData>(node.Element("ItemRes"), "row").ToDictionary(i => i.ID);
            BuildRes = DataUtil.PareseArrayNode<BuildResData>(node.Element("BuildRes"), "row").ToDictionary(b => b.ID);
            // Keyed by EventID, the same number UserEventData.EventID holds, so a reached event
            // can find its hint and points here.
            EnvUserEvent = DataUtil.PareseArrayNode<UserEventResData>(node.Element("EnvUserEvent"), "row").ToDictionary(u => u.EventID);
            NewerTasks = DataUtil.PareseArrayNode<NewerTaskResData>(node.Element("NewerTasks"), "row").ToDictionary(t => t.ID);
        }
    }
}
