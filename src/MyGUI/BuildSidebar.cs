/*
 * Draws a build menu for one empty plot, given as a city and (x, index): one button per entry of
 * envData.BuildRes, in its order. A press subscribes OnBuildNew to OnSendCmdReturn and sends
 * My_BuildNew as a locking command, keeping the returned serial number. The buttons stay disabled
 * until the reply carrying that serial arrives; then the handler unsubscribes and clears the
 * serial, and only code "0" ends the sidebar through Done().
 */
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// Sidebar of an empty plot: one button per kind of building; a tap builds it there
    /// (My_BuildNew).
    /// </summary>
    public class BuildSidebar : Sidebar
    {
        private int cityID;
        private int x;
        private int index;
        private string serialNo;

        public BuildSidebar(int cityID, int x, int index, UIResult.Callback callback)
        {
            this.cityID = cityID;
            this.callback = callback;
            SetXY(x, index);
        }

        public void SetXY(int x, int index)
        {
            this.x = x;
            this.index = index;
        }

        protected override void OnSidebar(Rect client)
        {
            GUI2X.Label(new Rect(client.x, client.y, client.width, 20), "Build", GUIStyles.textFieldWhite);
            Rect r = new Rect(client.x, client.y + 24, client.width, 26);
            bool enabled = GUI.enabled;
            // Greyed out while a build waits for its reply, so only one handler is ever
            // subscribed; the caller's GUI.enabled is put back afterwards.
            GUI.enabled = enabled && serialNo == null;
            foreach (BuildResData res in GameData.gameData.envData.BuildRes.Values)
            {
                if (SoundButton.OnGUI(r, res.Name, GUIStyles.button))
                {
                    GameData.gameData.OnSendCmdReturn += OnBuildNew;
                    serialNo = GameData.gameData.SendCmd(GameCmd.My_BuildNew, true, cityID, x, index, res.ID);
                }
                r.y += 30;
            }
            GUI.enabled = enabled;
        }

        private void OnBuildNew(GameEventArgs e)
        {
            // Replies to every other command come through the same event, so only the serial kept
            // at the press counts. A failure, including "error" from transport, just re-enables
            // the buttons.
            if (e.serialNo == serialNo)
            {
                GameData.gameData.OnSendCmdReturn -= OnBuildNew;
                serialNo = null;
                if (e.code == "0")
                {
                    Done();
                }
            }
        }
    }
}
