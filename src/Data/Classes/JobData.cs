using System;
using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A running job (building, technology or soldiers) that ends at ETime.
    /// </summary>
    public class JobData
    {
        public int JobID;
        public int BuildID;
        public DateTime ETime;
        public string ObjName;

        public JobData(XElement node)
        {
            JobID = node.ElementOrDefault("JobID").Int32Value();
            BuildID = node.ElementOrDefault("BuildID").Int32Value();
            ETime = node.ElementOrDefault("ETime").DateTimeValue();
            ObjName = node.ElementOrDefault("ObjName").StringValue();
        }
    }
}
