/*
 * Contract for drawing GUI from city and building data, plus Release.
 */
using Data;
using Data.Classes;

namespace MyGUI.BuildingClasses
{
    interface IBuildingView
    {
        void OnGUI(CityData cityData, BuildData buildData, bool enabled);
        void Release();
    }
}
