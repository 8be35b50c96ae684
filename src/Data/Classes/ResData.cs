using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// An item of the configuration.
    /// </summary>
    public class ItemResData
    {
        public int ID;
        public string Name;
        public string Desc;

        public ItemResData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            Name = node.ElementOrDefault("Name").StringValue();
            Desc = node.ElementOrDefault("Desc").StringValue();
        }
    }

    /// <summary>
    /// A kind of building of the configuration.
    /// </summary>
    public class BuildResData
    {
        public int ID;
        public string Name;

        public BuildResData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            Name = node.ElementOrDefault("Name").StringValue();
        }
    }

    /// <summary>
    /// A user event of the configuration: the hint shown when sharing it and the points it gives.
    /// </summary>
    public class UserEventResData
    {
        public int EventID;
        public string Hint;
        public int Point;
        public string Share;

        public UserEventResData(XElement node)
        {
            EventID = node.ElementOrDefault("EventID").Int32Value();
            Hint = node.ElementOrDefault("Hint").StringValue();
            Point = node.ElementOrDefault("Point").Int32Value();
            Share = node.ElementOrDefault("Share").StringValue();
        }
    }

    /// <summary>
    /// An event the role has reached.
    /// </summary>
    public class UserEventData
    {
        public int ID;
        public int EventID;

        public UserEventData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            EventID = node.ElementOrDefault("EventID").Int32Value();
        }
    }
}
