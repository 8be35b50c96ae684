using System;
using System.Xml.Linq;

namespace Data.Classes.ActionData
{
    public enum ActionStatus
    {
        None,
        Run,
    }

    public enum ActionType
    {
        None,
        Attack,
        HelpAgainst,
        Transport,
    }

    /// <summary>
    /// What a hero is doing: a march towards DestCity that ends at ETime, or its stay there.
    /// </summary>
    public class ActionInfo
    {
        public ActionType Action;
        public ActionStatus Status;
        public int DestCity;
        public string DestName;
        public DateTime ETime;
        public string ActionStr;
        public string StatusStr;

        /// <summary>
        /// Time left until ETime, by server time.
        /// </summary>
        public string TimeStr
        {
            get { return TimeUtil.getTimeRemainingStr(ETime); }
        }

        public ActionInfo(XElement node)
        {
            Action = (ActionType)node.ElementOrDefault("Action").Int32Value();
            Status = (ActionStatus)node.ElementOrDefault("Status").Int32Value();
            DestCity = node.ElementOrDefault("DestCity").Int32Value();
            DestName = node.ElementOrDefault("DestName").StringValue();
            ETime = node.ElementOrDefault("ETime").DateTimeValue();
            ActionStr = node.ElementOrDefault("ActionStr").StringValue();
            StatusStr = node.ElementOrDefault("StatusStr").StringValue();
        }
    }
}
