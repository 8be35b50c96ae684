using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A function paid with points: its text (with {point}, {total}, {off}) and its price.
    /// </summary>
    public class PointFuncData
    {
        public enum FuncIDs
        {
            None,
            Hero_Rename,
            Build_Complete,
            Unit_Complete,
            Tech_Complete,
            War_MarchTimeHalf,
            Mission_Goods_Replenish,
        }

        public FuncIDs FuncID;
        public string Desc;
        public int Point;

        public PointFuncData(XElement node)
        {
            FuncID = (FuncIDs)node.ElementOrDefault("FuncID").Int32Value();
            Desc = node.ElementOrDefault("Desc").StringValue();
            Point = node.ElementOrDefault("Point").Int32Value();
        }
    }
}
