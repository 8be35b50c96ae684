using System.Xml.Linq;

namespace Data.Classes
{
    /// <summary>
    /// A mail. A guild mail whose Content is "GuildAdd" is a join request; Opr is 0 until it is
    /// answered.
    /// </summary>
    public class MailData
    {
        public enum MailType
        {
            Role,
            Guild,
            SYS,
        }

        public int ID;
        public string Sender;
        public string Title;
        public string Body;
        public MailType Type;
        public string Content;
        public int Opr { get; set; }

        public MailData(XElement node)
        {
            ID = node.ElementOrDefault("ID").Int32Value();
            Sender = node.ElementOrDefault("Sender").StringValue();
            Title = node.ElementOrDefault("Title").StringValue();
            Body = node.ElementOrDefault("Body").StringValue();
            Type = (MailType)node.ElementOrDefault("Type").Int32Value();
            Content = node.ElementOrDefault("Content").StringValue();
            Opr = node.ElementOrDefault("Opr").Int32Value();
        }
    }
}
