using System.Xml.Linq;

namespace Data
{
    /// <summary>
    /// A reply of the game server: the command, its code ("0" success, "error" when the request
    /// failed in transport), the message to show, the serial number of the request and the Result
    /// element (null after a transport failure).
    /// </summary>
    public class GameEventArgs
    {
        public GameCmd cmd;
        public string code;
        public string message;
        public string serialNo;
        public XElement data;

        public GameEventArgs(GameCmd cmd, string code, string message, string serialNo, XElement data)
        {
            this.cmd = cmd;
            this.code = code;
            this.message = message;
            this.serialNo = serialNo;
            this.data = data;
        }
    }
}
