/*
 * Shows one of the role's own heroes, looked up by id. Each frame OnWindow searches the role's
 * cities for the hero and draws it through the static Details, which InfoHeroUI reuses for
 * server-fetched heroes. It offers Rename, which opens HeroRenameUI with the city it found, and
 * Close.
 */
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    /// <summary>
    /// Details of one of the role's heroes, found in the role's cities, with Rename.
    /// </summary>
    public class HeroUI : WindowUIEx
    {
        private int heroID;
        private HeroIcon icon;

        public HeroUI(int heroID)
        {
            mono = true;
            this.heroID = heroID;
            // Centres the 260 x 200 window; on a 480 wide screen x is floor(220 / 2) = 110.
            Rect rect = new Rect(0, 0, 260, 200);
            rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
            rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);
            Init(rect, "Hero");
            icon = new HeroIcon();
        }

        protected override void OnWindow(bool enabled)
        {
            // Read afresh each frame, as replies (a rename) replace the role's data.
            HeroData hero = null;
            int cityID = 0;
            // The loop does not stop at a match, so the last city holding the id wins; if none
            // holds it, hero stays null and cityID stays 0.
            foreach (CityData city in GameData.gameData.userData.Citys.Values)
            {
                if (city.Heros.ContainsKey(heroID))
                {
                    hero = city.Heros[heroID];
                    cityID = city.CityID;
                }
            }
            if (hero != null)
            {
                Details(client, hero, icon, textStyleL);
            }
            // Rename stays disabled while the hero is missing, so HeroRenameUI only receives a
            // cityID taken from a city that held the hero.
            string btn = OnGUI_Bottom(new string[] { "Rename", "Close" }, new bool[] { enabled && hero != null, enabled });
            if (btn == "Rename")
            {
                new HeroRenameUI(cityID, heroID, null).AddToPopup();
            }
            else if (btn == "Close")
            {
                Close();
            }
        }

        /// <summary>
        /// Draws a hero's icon, name, level and stats in the window's client area.
        /// </summary>
        internal static void Details(Rect client, HeroData hero, HeroIcon icon, GUIStyle style)
        {
            icon.OnGUI(new Rect(0, 0, 40, 40), hero.Head, hero.Quality);
            QualityLabel.OnGUI(new Rect(48, 0, client.width - 48, 20), hero.HeroName, hero.Quality, style);
            GUI2X.Label(new Rect(48, 20, client.width - 48, 20), "Level: " + hero.Level, style);
            // Stats sit in two half-width columns below the 40 high header; a 248 wide client
            // gives w = 124, so EP and Def start at x 124.
            float w = client.width / 2;
            GUI2X.Label(new Rect(0, 44, w, 18), "HP: " + hero.HP, style);
            GUI2X.Label(new Rect(w, 44, w, 18), "EP: " + hero.MP, style);
            GUI2X.Label(new Rect(0, 62, w, 18), "Atk: " + hero.Attack, style);
            GUI2X.Label(new Rect(w, 62, w, 18), "Def: " + hero.Armor, style);
            GUI2X.Label(new Rect(0, 80, client.width, 18), "Exp: " + hero.Exp + "/" + hero.UpExp, style);
            GUI2X.Label(new Rect(0, 98, client.width, 18), "Action: " + hero.Action.ActionStr, style);
        }
    }
}
