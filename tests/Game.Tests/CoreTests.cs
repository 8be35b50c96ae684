/*
 * Holds the base class of the city tests and checks of the city's layout, marks, selection and
 * camera. CityTest builds on GameTest. OpenCity enters, dismisses the prize box, waits for an
 * empty popup stack and then pulls the scene's private stage by reflection, so city and stage are
 * usable only after it. ToScreen maps a sprite's world position through the camera's transform,
 * and Tap and Drag turn screen points into the Player's commands. CoreTests compares the scene's
 * private dictionaries and sprites with the user's data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Core;
using Data;
using Data.Classes;
using Scene.City;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Opens the city with the daily prize box dismissed and reaches into the scene's stage.
	/// </summary>
	public abstract class CityTest : GameTest
	{
		/// <summary>
		/// Set by OpenCity; null until then.
		/// </summary>
		protected CityScene city;
		protected Stage stage;

		protected void OpenCity()
		{
			EnterCity();
			Click("OK");
			Assert.True(Until(() => Game.game.popupManager.Count == 0));
			city = (CityScene)Game.game.scene;
			stage = Field<Stage>(city, "stage");
		}

		protected static T Field<T>(object o, string name)
		{
			// Reads a private instance field by name. GetField gives null for an unknown name, so
			// the call then throws, and a wrong T throws on the cast.
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		protected Vector3 ToScreen(Sprite2D s, float dx = 0)
		{
			// Screen point of the sprite's world origin, shifted by dx world units along x.
			return stage.camera.Trans.MultiplyPoint3x4(new Vector3(s.X + dx, s.Y, 0));
		}

		protected void Drag(float x, float y, float dx, float dy)
		{
			// InvariantCulture writes a fractional coordinate with a dot whatever the current
			// culture. For example, Drag(300, 200, -100, -50) runs "drag 300 200 200 150".
			Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", x, y, x + dx, y + dy));
		}

		protected void Tap(Vector3 p)
		{
			Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
		}
	}

	public class CoreTests : CityTest
	{
		[Fact]
		public void TheCityShowsEachBuildingAtItsPlotAndItsRuins()
		{
			OpenCity();
			CityData data = Field<CityData>(city, "cityData");
			List<Sprite2D> sprites = stage.maps[0].sprites;
			foreach (BuildData b in data.Builds.Values)
			{
				// A plot sprite carries its plot's X*1000+Y in extra. For example, plot (1, 3)
				// gives 1003, the plot the selection test taps.
				Sprite2D plot = sprites.Single(s => s.extra == b.X * 1000 + b.Y);
				BuildingSpr spr = sprites.OfType<BuildingSpr>().Single(s => s.data.ID == b.ID);
				Assert.Equal((plot.X, plot.Y), (spr.X, spr.Y));
				// A plot under a building is hidden.
				Assert.False(plot.visible);
				// The building's texture is flushed as a quad that contains its screen origin.
				Assert.Contains(DrawBatch.batch.flushed, q => q.texture == spr.Image.texture && q.rect.Contains(ToScreen(spr)));
			}
			// Only ruins whose Count is 1 are shown. Several LockSpr may share an ID, hence
			// Distinct.
			Assert.Equal(data.RuinList.Where(r => r.Count == 1).Select(r => r.ID).OrderBy(id => id),
				sprites.OfType<LockSpr>().Select(s => s.data.ID).Distinct().OrderBy(id => id));
		}

		[Fact]
		public void MarksFollowUpgradesJobsAndDueResourcesAndLevelsShowWhenAsked()
		{
			OpenCity();
			UserData user = GameData.gameData.userData;
			// Buildings still being built or waiting to be built are left out of every expected
			// set.
			List<BuildData> built = Field<CityData>(city, "cityData").Builds.Values
				.Where(b => b.Status != BuildData.BuildStatus.Building && b.Status != BuildData.BuildStatus.BuildWait).ToList();
			Func<Func<BuildData, bool>, IEnumerable<int>> ids = rule => built.Where(rule).Select(b => b.ID).OrderBy(id => id);
			Func<string, IEnumerable<int>> marks = name => Field<Dictionary<int, Sprite2D>>(city, name).Keys.OrderBy(id => id);
			// Due once the next collect time is reached on the server clock.
			Func<BuildData, bool> due = b => TimeUtil.getTimeRemaining(b.NextCollectTime).TotalMilliseconds <= 0;
			// At least one upgrade mark, so the comparison below tests something.
			Assert.NotEmpty(marks("upingSprDic"));
			Assert.Equal(ids(b => b.Status == BuildData.BuildStatus.Uping || b.Status == BuildData.BuildStatus.UpWait), marks("upingSprDic"));
			Assert.Equal(ids(b => user.SoldierJobs.Values.Any(j => j.BuildID == b.ID)), marks("soldierSprDic"));
			Assert.Equal(ids(b => user.TechJobs.Values.Any(j => j.BuildID == b.ID)), marks("techSprDic"));
			Assert.Equal(ids(b => b.AddResID == 10001 && due(b)), marks("resSprDic10001"));
			Assert.Equal(ids(b => b.AddResID == 10002 && due(b)), marks("resSprDic10002"));

			Assert.DoesNotContain(EngineHost.Drawn, c => c.kind == "label" && c.text == "3");
			SaveData.saveData.ShowBuildingLv = true;
			Run("frames 1");
			// Only buildings in the camera whose screen origin lies on the screen are checked for
			// a level label.
			List<Vector3> shown = stage.maps[0].spritesInCamera.OfType<BuildingSpr>().Select(b => ToScreen(b)).Where(p => new Rect(0, 0, Screen.width, Screen.height).Contains(p)).ToList();
			Assert.NotEmpty(shown);
			foreach (BuildingSpr b in stage.maps[0].spritesInCamera.OfType<BuildingSpr>().Where(b => shown.Contains(ToScreen(b))))
			{
				Vector3 at = ToScreen(b);
				Assert.Contains(EngineHost.Drawn, c => c.kind == "label" && c.text == b.data.Level.ToString() && c.rect.Contains(at));
			}
		}

		[Fact]
		public void ATapSelectsTheSpriteUnderItsCollisionRectAndTheHaloFollows()
		{
			OpenCity();
			BuildingSpr center = stage.maps[0].sprites.OfType<BuildingSpr>().Single(s => s.data.BuildRes == 71001);
			// Plot code 1003, that is X 1 and Y 3.
			Sprite2D plot = stage.maps[0].sprites.First(s => s.extra == 1003);
			Sprite2D halo = Field<Sprite2D>(city, "haloSpr");

			Tap(ToScreen(center));
			Assert.True(WaitFor("Command Center"));
			Assert.Same(center, Field<Sprite2D>(city, "_selectSpr"));
			// The halo follows the selection onto the Command Center.
			Assert.True(halo.visible && halo.Y == center.Y);

			Tap(ToScreen(plot));
			Assert.Same(plot, Field<Sprite2D>(city, "_selectSpr"));
			Assert.Equal((plot.X, plot.Y), (halo.X, halo.Y));

			// On the building's picture but left of its collision rect: nothing is there.
			Tap(ToScreen(center, -45));
			// With nothing under the tap, the selection clears and the halo hides.
			Assert.Null(Field<Sprite2D>(city, "_selectSpr"));
			Assert.False(halo.visible);
		}

		[Fact]
		public void DragPansWithAFlingAndTheWheelZooms()
		{
			OpenCity();
			Camera2D camera = stage.camera;
			float x0 = camera.x, y0 = camera.y;
			Drag(300, 200, -100, -50);
			float x1 = camera.x;
			// The camera moves by at least the drag divided by its scale, less 1 for rounding. At
			// scale 2, x grows by 49 or more.
			Assert.True(x1 - x0 >= 100 / camera.scale - 1 && camera.y - y0 >= 50 / camera.scale - 1);
			Run("frames 3");
			// After release, the fling keeps moving the camera the same way for three frames.
			Assert.True(camera.x > x1);

			float scale = camera.scale;
			Run("wheel 1");
			Assert.True(camera.scale > scale);
		}
	}
}
