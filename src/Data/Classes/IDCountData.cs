using System;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A resource id with a count: an item in the pack, a recipe material or a ruin of a city.
    /// Sorted by id.
    /// </summary>
    public class IDCountData : IComparable
    {
        public int ID;
        public int Count;

        public IDCountData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            Count = node.ElementOrDefault("Count").Int32Value();
        }

        public int CompareTo(object obj)
        {
            IDCountData other = obj as IDCountData;
            return other == null ? -1 : ID.CompareTo(other.ID);
        }
    }
}
