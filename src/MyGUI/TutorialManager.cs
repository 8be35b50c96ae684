using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// The tutorial: while the role has a newer task (CurNewerTask > 0) its guide text shows in a
    /// dialog whose button submits the task (My_NewerTaskSubmit); the rest of the GUI takes no input
    /// meanwhile, the map does. Not before the game is entered.
    /// </summary>
    public static class TutorialManager
    {
        private static string serialNo;

        private static bool Running
        {
            get
            {
                return GameData.gameData != null && GameData.gameData.Logined && GameData.gameData.userData != null
                    && GameData.gameData.userData.CurNewerTask > 0;
            }
        }

        /// <summary>
        /// True when the scene may take input: during the tutorial everywhere but on the guide, so
        /// the player can do what it asks (the city itself keeps its camera still meanwhile).
        /// </summary>
        public static bool Logic()
        {
            return !Running || !GuideRect.Contains(Touch.position);
        }

        private static Rect GuideRect
        {
            get { return new Rect(20, Game.screenHeight - 150, Game.screenWidth - 40, 100); }
        }

        /// <summary>
        /// True when the GUI under the tutorial may take input.
        /// </summary>
        public static bool CheckOnGUI()
        {
            return !Running;
        }

        public static void OnGUI()
        {
            if (!Running)
            {
                return;
            }
            int task = GameData.gameData.userData.CurNewerTask;
            NewerTaskResData res;
            string guide = GameData.gameData.envData.NewerTasks.TryGetValue(task, out res) ? res.Guide : string.Empty;

            Rect rect = GuideRect;
            GUI2X.BeginGroup(rect, GUIStyles.frameStyle);
            GUI2X.Label(new Rect(8, 6, rect.width - 16, 60), guide, GUIStyles.textFieldWhite);
            GUI.enabled = serialNo == null;
            if (SoundButton.OnGUI(new Rect(rect.width - 88, rect.height - 32, 80, 26), "OK", GUIStyles.button2))
            {
                GameData.gameData.OnSendCmdReturn += OnNewerTaskSubmit;
                serialNo = GameData.gameData.SendCmd(GameCmd.My_NewerTaskSubmit, true, task);
            }
            GUI.enabled = true;
            GUI2X.EndGroup();
        }

        private static void OnNewerTaskSubmit(GameEventArgs e)
        {
            if (e.serialNo == serialNo)
            {
                GameData.gameData.OnSendCmdReturn -= OnNewerTaskSubmit;
                serialNo = null;
            }
        }
    }
}
