using System.Collections.Generic;
using UnityEngine;
using Data;
using Data.Classes;
using MyGUI;

namespace Scene.Space
{
    /// <summary>
    /// All the role's cities as a list; tapping one enters it.
    /// </summary>
    public class SpaceScene : IScene
    {
        private List<CityData> cities;

        public string SceneName { get { return "Space"; } }

        public void Init(object args)
        {
            Logic(false);
        }

        public void Release()
        {
            // The scene holds nothing beyond its list.
        }

        /// <summary>
        /// Takes the cities afresh, as replies from the server replace them.
        /// </summary>
        public void Logic(bool enabled)
        {
            cities = new List<CityData>(GameData.gameData.userData.Citys.Values);
        }

        public void Render()
        {
            // Nothing is drawn outside the GUI.
        }

        public void OnGUI(bool enabled)
        {
            GUI2X.Label(new Rect(10, 10, Game.screenWidth - 20, 20), "Space: choose a city", GUIStyles.textFieldWhite);
            GUI.enabled = enabled;
            Rect r = new Rect(10, 36, Game.screenWidth - 20, 26);
            foreach (CityData city in cities)
            {
                if (SoundButton.OnGUI(r, city.CityName, GUIStyles.button))
                {
                    Game.game.ChangeScene(new Scene.City.CityScene(), city.CityID);
                    break;
                }
                r.y += 30;
            }
            GUI.enabled = true;
        }
    }
}
