/*
 * Shows any hero by id, fetched from the server rather than taken from the role's data. The
 * constructor subscribes OnHeroInfo, then sends View_HeroInfo and keeps the returned serial number
 * to recognise the reply. Until a hero arrives the window shows Loading..., then it draws through
 * HeroUI.Details.
 */
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// Details of any hero, asked of the server (View_HeroInfo).
    /// </summary>
    public class InfoHeroUI : WindowUIEx
    {
        private HeroData hero;
        private HeroIcon icon;
        private string serialNo;

        public InfoHeroUI(int heroID)
        {
            Rect rect = new Rect(0, 0, 260, 200);
            rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
            rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);
            Init(rect, "Hero");
            icon = new HeroIcon();
            GameData.gameData.OnSendCmdReturn += OnHeroInfo;
            serialNo = GameData.gameData.SendCmd(GameCmd.View_HeroInfo, false, heroID);
        }

        private void OnHeroInfo(GameEventArgs e)
        {
            // Replies to other commands come through the same event, so only the matching serial
            // is handled. The handler then unsubscribes whatever the code, and a non-zero code
            // leaves hero null, so Loading... stays.
            if (e.serialNo == serialNo)
            {
                GameData.gameData.OnSendCmdReturn -= OnHeroInfo;
                if (e.code == "0")
                {
                    hero = new HeroData(e.data.Element("Hero"));
                }
            }
        }

        protected override void OnWindow(bool enabled)
        {
            if (hero != null)
            {
                HeroUI.Details(client, hero, icon, textStyleL);
            }
            else
            {
                GUI2X.Label(new Rect(0, 0, client.width, 20), "Loading...", textStyleL);
            }
            if (OnGUI_Bottom(new string[] { "Close" }, new bool[] { enabled }) != null)
            {
                Close();
            }
        }
    }
}
