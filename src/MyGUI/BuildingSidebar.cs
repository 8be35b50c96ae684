/*
 * Draws one building of one city from userData each frame, and shows nothing when the city or
 * building is missing. Upgrade subscribes OnBuildUp to OnSendCmdReturn and sends My_BuildUp as a
 * locking command, keeping its serial number. OnBuildUp acts only on the reply with that serial:
 * it unsubscribes, clears the serial, and calls Done() when the code is "0". Heroes opens a
 * HeroListUI for the city and building.
 */
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// Sidebar of a building: its name, level, status and the time left of its job, with Upgrade
    /// (My_BuildUp) and Heroes (the heroes of the city).
    /// </summary>
    public class BuildingSidebar : Sidebar
    {
        private int cityID;
        private int buildID;
        private string serialNo;

        public BuildingSidebar(int race, int cityID, int buildID, UIResult.Callback callback)
        {
            SetData(race, cityID, buildID, callback);
        }

        public void SetData(int race, int cityID, int buildID, UIResult.Callback callback)
        {
            this.cityID = cityID;
            this.buildID = buildID;
            this.callback = callback;
        }

        protected override void OnSidebar(Rect client)
        {
            CityData city;
            BuildData build;
            if (!GameData.gameData.userData.Citys.TryGetValue(cityID, out city) || !city.Builds.TryGetValue(buildID, out build))
            {
                return;
            }
            BuildResData res;
            // Without a BuildRes entry the raw id is shown instead, e.g. "12".
            string name = GameData.gameData.envData.BuildRes.TryGetValue(build.BuildRes, out res) ? res.Name : build.BuildRes.ToString();
            string timeLeft = string.Empty;
            // Build jobs are scanned for this building; the last match gives the time left, and
            // with no job the line stays blank.
            foreach (JobData job in GameData.gameData.userData.BuildJobs.Values)
            {
                if (job.BuildID == buildID)
                {
                    timeLeft = TimeUtil.getTimeRemainingStr(job.ETime);
                }
            }

            Rect r = new Rect(client.x, client.y, client.width, 20);
            GUI2X.Label(r, name, GUIStyles.textFieldWhite);
            r.y += 20;
            GUI2X.Label(r, "Level: " + build.Level, GUIStyles.textFieldWhite);
            r.y += 20;
            GUI2X.Label(r, "Status: " + build.Status, GUIStyles.textFieldWhite);
            r.y += 20;
            GUI2X.Label(r, "Time left: " + timeLeft, GUIStyles.textFieldWhite);
            r.y += 26;
            r.height = 26;

            bool enabled = GUI.enabled;
            // Upgrade works only on a building in Normal status with no upgrade reply pending.
            GUI.enabled = enabled && serialNo == null && build.Status == BuildData.BuildStatus.Normal;
            if (SoundButton.OnGUI(r, "Upgrade", GUIStyles.button2))
            {
                GameData.gameData.OnSendCmdReturn += OnBuildUp;
                serialNo = GameData.gameData.SendCmd(GameCmd.My_BuildUp, true, cityID, buildID);
            }
            r.y += 30;
            // Restored before Heroes, so Heroes stays usable during an upgrade.
            GUI.enabled = enabled;
            if (SoundButton.OnGUI(r, "Heroes", GUIStyles.button))
            {
                new HeroListUI(cityID, buildID).AddToPopup();
            }
        }

        private void OnBuildUp(GameEventArgs e)
        {
            // A non-"0" code, such as "error", only re-enables Upgrade.
            if (e.serialNo == serialNo)
            {
                GameData.gameData.OnSendCmdReturn -= OnBuildUp;
                serialNo = null;
                if (e.code == "0")
                {
                    Done();
                }
            }
        }
    }
}
