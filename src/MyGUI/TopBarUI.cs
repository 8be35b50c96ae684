using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// The bar across the top of the city: the role's money, points, reputation and the two
    /// resources "a" (10001) and "b" (10002). It starts right of an open sidebar.
    /// </summary>
    public class TopBarUI
    {
        private Rect rect;

        public TopBarUI()
        {
            rect = new Rect(0, 0, Game.screenWidth, 22);
        }

        public bool IsOver(Vector2 pos)
        {
            return rect.Contains(pos);
        }

        public void OnGUI(bool enabled, Rect sidebarRect)
        {
            UserData user = GameData.gameData.userData;
            rect = new Rect(sidebarRect.xMax, 0, Game.screenWidth - sidebarRect.xMax, 22);
            string[] texts = new string[]
            {
                "Money " + user.Money,
                "C " + user.Point,
                "Rep " + user.Rep,
                "a " + ResCount(user, 10001),
                "b " + ResCount(user, 10002),
            };
            GUI2X.Box(rect, string.Empty, GUIStyles.bannerStyle);
            float w = rect.width / texts.Length;
            for (int i = 0; i < texts.Length; i++)
            {
                GUI2X.Label(new Rect(rect.x + 4 + w * i, rect.y, w - 4, rect.height), texts[i], GUIStyles.textFieldWhite);
            }
        }

        private static int ResCount(UserData user, int resID)
        {
            IDCountData res;
            return user.Res.TryGetValue(resID, out res) ? res.Count : 0;
        }
    }
}
