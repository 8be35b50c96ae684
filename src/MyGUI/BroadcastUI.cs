using UnityEngine;
using Data;

namespace MyGUI
{
    /// <summary>
    /// The latest broadcast from the game server (sent with the heartbeat), as a line under the
    /// top bar; nothing when there is none.
    /// </summary>
    public class BroadcastUI
    {
        private GUIStyle style;

        public BroadcastUI()
        {
            style = new GUIStyle(GUIStyles.textFieldWhite);
            style.alignment = TextAnchor.MiddleCenter;
        }

        public void OnGUI(bool enabled)
        {
            string text = GameData.gameData.Broadcast;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Rect r = new Rect(0, 24, Game.screenWidth, 20);
            GUI2X.Box(r, string.Empty, GUIStyles.blankStyle);
            GUI2X.Label(r, text, style);
        }
    }
}
