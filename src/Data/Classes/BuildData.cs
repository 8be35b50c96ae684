/*
 * Builds one building's state from a server XML node, reading each field from the child element of
 * the same name; CityData keys its Builds dictionary by the ID read here.
 */
using System;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A building of a city at its plot (X, Y).
    /// </summary>
    public class BuildData
    {
        /// <summary>
        /// Status arrives as an integer that is cast to this enum, so the member order is the wire
        /// format: 0 Normal, 1 Building, 2 BuildWait, 3 Uping, 4 UpWait.
        /// </summary>
        public enum BuildStatus
        {
            Normal,
            Building,
            BuildWait,
            Uping,
            UpWait,
        }

        public int ID;
        public int X;
        public int Y;
        public BuildStatus Status;
        public int AddResID;
        public DateTime NextCollectTime;
        public int BuildRes;
        public int Level;

        public BuildData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            X = node.ElementOrDefault("X").Int32Value();
            Y = node.ElementOrDefault("Y").Int32Value();
            Status = (BuildStatus)node.ElementOrDefault("Status").Int32Value();
            AddResID = node.ElementOrDefault("AddResID").Int32Value();
            NextCollectTime = node.ElementOrDefault("NextCollectTime").DateTimeValue();
            BuildRes = node.ElementOrDefault("BuildRes").Int32Value();
            Level = node.ElementOrDefault("Level").Int32Value();
        }
    }
}
