using System;
using UnityEngine;
using Data;
using MyGUI;

namespace SystemUI
{
    /// <summary>
    /// The city's buttons: Back at the bottom left (right of an open sidebar), the system menu at
    /// the bottom right and, while the daily share is available, Share beside the menu.
    /// </summary>
    public class SystemBtns
    {
        public static SystemBtns systemBtns = new SystemBtns();

        private SystemMenu menu = new SystemMenu();
        private Rect backRect;
        private Rect shareRect;
        private bool shareAvailable;
        private string shareSerialNo;

        /// <summary>
        /// Asks the server when the role last shared; the share button shows when that was before
        /// today (server time). Every caller passes a null callback; it is not used.
        /// </summary>
        public void CheckShare(GlobalEventHandler callback)
        {
            GameData.gameData.OnSendCmdReturn -= OnGetLastDailyShareTime;
            GameData.gameData.OnSendCmdReturn += OnGetLastDailyShareTime;
            shareSerialNo = GameData.gameData.SendCmd(GameCmd.My_GetLastDailyShareTime, false);
        }

        private void OnGetLastDailyShareTime(GameEventArgs e)
        {
            if (e.serialNo != shareSerialNo)
            {
                return;
            }
            GameData.gameData.OnSendCmdReturn -= OnGetLastDailyShareTime;
            if (e.code == "0")
            {
                DateTime last = e.data.ElementOrDefault("UserDailyShare").ElementOrDefault("LastTime").DateTimeValue();
                shareAvailable = last.Date < GameData.gameData.ServerTime.Date;
            }
        }

        public bool IsOver(Vector2 pos)
        {
            return backRect.Contains(pos) || (shareAvailable && shareRect.Contains(pos)) || menu.IsOver(pos);
        }

        public void OnGUI(bool enabled, Rect sidebarRect, GlobalEventHandler callback)
        {
            backRect = new Rect(sidebarRect.xMax + 2, Game.screenHeight - 36 - 2, 60, 36);
            shareRect = new Rect(menu.rect.x - 60 - 4, menu.rect.y, 60, 36);
            GUI.enabled = enabled;
            if (SoundButton.OnGUI(backRect, "Back", GUIStyles.button) && callback != null)
            {
                callback();
            }
            if (shareAvailable && SoundButton.OnGUI(shareRect, "Share", GUIStyles.button2))
            {
                new ShareUI(null).AddToPopup();
            }
            GUI.enabled = true;
            menu.OnGUI(enabled, OnMenuItem);
        }

        private void OnMenuItem(SystemMenu.MenuItems item)
        {
            switch (item)
            {
                case SystemMenu.MenuItems.Option:
                    new OptionUI(false).AddToPopup();
                    break;
                case SystemMenu.MenuItems.Items:
                    new ItemUI().AddToPopup();
                    break;
                case SystemMenu.MenuItems.Compose:
                    new ComposeUI().AddToPopup();
                    break;
                case SystemMenu.MenuItems.Rank:
                    NativeManager.PPShowDashboard();
                    break;
            }
        }
    }
}
