/*
 * Sidebar for one ruin plot that sends My_BuildDel for its city and ruin when Clear is pressed.
 * The pending request's serial number both matches the reply and disables Clear until the reply
 * comes. A reply with code "0" calls Done, so the scene closes the panel.
 */
using UnityEngine;
using Data;

namespace MyGUI
{
    /// <summary>
    /// Sidebar of a ruin: clearing it (My_BuildDel) frees the plot for building.
    /// </summary>
    public class UnlockSidebar : Sidebar
    {
        private int cityID;
        private int ruinID;
        private int cityClass;
        private string serialNo;

        public UnlockSidebar(int cityID, int ruinID, int cityClass, UIResult.Callback callback)
        {
            setData(cityID, ruinID, cityClass, callback);
        }

        /// <summary>
        /// Also callable after construction to point the panel at another ruin; it sets the
        /// inherited callback that Done reports through.
        /// </summary>
        public void setData(int cityID, int ruinID, int cityClass, UIResult.Callback callback)
        {
            this.cityID = cityID;
            this.ruinID = ruinID;
            this.cityClass = cityClass;
            this.callback = callback;
        }

        protected override void OnSidebar(Rect client)
        {
            GUI2X.Label(new Rect(client.x, client.y, client.width, 20), "Ruin " + ruinID, GUIStyles.textFieldWhite);
            GUI2X.Label(new Rect(client.x, client.y + 20, client.width, 20), "City class: " + cityClass, GUIStyles.textFieldWhite);
            GUI2X.Label(new Rect(client.x, client.y + 40, client.width, 20), "Clear it to build here.", GUIStyles.textFieldWhite);
            // Saves the enabled state Sidebar chose for this frame, which is false while sliding,
            // and restores it after the Clear button.
            bool enabled = GUI.enabled;
            GUI.enabled = enabled && serialNo == null;
            if (SoundButton.OnGUI(new Rect(client.x, client.y + 66, client.width, 26), "Clear", GUIStyles.button2))
            {
                GameData.gameData.OnSendCmdReturn += OnBuildDel;
                serialNo = GameData.gameData.SendCmd(GameCmd.My_BuildDel, true, cityID, ruinID);
            }
            GUI.enabled = enabled;
        }

        private void OnBuildDel(GameEventArgs e)
        {
            if (e.serialNo == serialNo)
            {
                GameData.gameData.OnSendCmdReturn -= OnBuildDel;
                // Any reply clears serialNo, so after a failed clear the button is enabled again
                // for another try.
                serialNo = null;
                if (e.code == "0")
                {
                    Done();
                }
            }
        }
    }
}
