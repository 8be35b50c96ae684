using UnityEngine;
using Data;
using Data.Classes;
using MyGUI;

namespace Scene.Planet
{
    /// <summary>
    /// The planet of a city (the int given to Init): the city to tap to enter it, and Back, placed as
    /// the city's, up to the space scene.
    /// </summary>
    public class PlanetScene : IScene
    {
        private int cityID;

        public string SceneName { get { return "Planet"; } }

        public void Init(object args)
        {
            cityID = (int)args;
        }

        public void Release()
        {
            // The scene holds nothing beyond the city's id.
        }

        public void Logic(bool enabled)
        {
            // The city is read from the role's data when drawn.
        }

        public void Render()
        {
            // Nothing is drawn outside the GUI.
        }

        public void OnGUI(bool enabled)
        {
            CityData city;
            if (!GameData.gameData.userData.Citys.TryGetValue(cityID, out city))
            {
                return;
            }
            GUI2X.Label(new Rect(10, 10, Game.screenWidth - 20, 20), "Planet: choose a city", GUIStyles.textFieldWhite);
            GUI.enabled = enabled;
            if (SoundButton.OnGUI(new Rect(10, 36, Game.screenWidth - 20, 26), city.CityName, GUIStyles.button))
            {
                Game.game.ChangeScene(new Scene.City.CityScene(), cityID);
            }
            else if (SoundButton.OnGUI(new Rect(2, Game.screenHeight - 36 - 2, 60, 36), "Back", GUIStyles.button))
            {
                Game.game.ChangeScene(new Scene.Space.SpaceScene(), null);
            }
            GUI.enabled = true;
        }
    }
}
