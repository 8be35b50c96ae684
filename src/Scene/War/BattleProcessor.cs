using System.Xml.Linq;
using Data;

namespace Scene.War
{
    /// <summary>
    /// While started, asks the server every 10 s for the role's battles (War_StatusCheck) and
    /// shows the result of each finished one.
    /// </summary>
    public class BattleProcessor
    {
        private global::Core.Timer timer = new global::Core.Timer(10000);
        private string serialNo;

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void Logic()
        {
            if (timer.Logic())
            {
                // One subscription at a time; a reply to an earlier check is ignored.
                GameData.gameData.OnSendCmdReturn -= OnStatusCheck;
                GameData.gameData.OnSendCmdReturn += OnStatusCheck;
                serialNo = GameData.gameData.SendCmd(GameCmd.War_StatusCheck, false);
            }
        }

        private void OnStatusCheck(GameEventArgs e)
        {
            if (e.serialNo != serialNo)
            {
                return;
            }
            GameData.gameData.OnSendCmdReturn -= OnStatusCheck;
            if (e.code == "0")
            {
                foreach (XElement row in e.data.ElementOrDefault("Battles").Elements("row"))
                {
                    MessageBox.Show(row.ElementOrDefault("Result").StringValue(), null, null, "OK");
                }
            }
        }
    }
}
