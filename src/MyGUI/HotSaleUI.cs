using System;
using UnityEngine;

namespace MyGUI
{
    /// <summary>
    /// The current hot-sale offer: its picture and the time left until it ends.
    /// </summary>
    public class HotSaleUI : WindowUIEx
    {
        private Texture2D image;
        private DateTime endTime;

        public HotSaleUI(Texture2D image, DateTime endTime, string type)
        {
            this.image = image;
            this.endTime = endTime;
            Rect rect = new Rect(0, 0, 431, 300);
            rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
            rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);
            Init(rect, "Hot Sale: " + type);
        }

        protected override void OnWindow(bool enabled)
        {
            // The picture is 830 x 420 at 2X, so it fills 415 x 210 of the window.
            GUI2X.DrawTexture(new Rect(0, 0, client.width, 210), image);
            GUI2X.Label(new Rect(0, 212, client.width, 18), "Ends in " + TimeUtil.getTimeRemainingStr(endTime), textStyleM);
            if (OnGUI_Bottom(new string[] { "Close" }, new bool[] { enabled }) != null)
            {
                Close();
            }
        }
    }
}
