using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Data.Classes;
using MyGUI;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class GuiTests : CityTest
	{
		/// <summary>
		/// Draws what a test gives it after Game's OnGUI, under Game's GUI scale.
		/// </summary>
		public class Probe : MonoBehaviour
		{
			public Action draw;

			private void OnGUI()
			{
				GUI.matrix = Matrix4x4.Scale(Game.game.guiScale);
				draw();
			}
		}

		private static void Host(Action draw)
		{
			new GameObject("Probe").AddComponent<Probe>().draw = draw;
		}

		[Fact]
		public void ListsAndScrollingLabelsFollowADragAndStayWithinBounds()
		{
			OpenCity();	// ItemLabel names the item from the game's data
			VList vList = new VList(30, 0);
			HList hList = new HList(30, 0);
			ScrollLabel label = new ScrollLabel();
			ItemLabel item = new ItemLabel();
			List<int> ten = Enumerable.Range(0, 10).ToList();
			IDCountData token = new IDCountData(XElement.Parse("<row><ID>50001</ID><Count>1</Count></row>"));
			Host(() =>
			{
				GUI2X.BeginGroup(new Rect(0, 100, 480, 120));
				vList.OnGUI(true, new Rect(10, 10, 100, 100), ten, (e, clip, r, d) => GUI2X.Label(r, "v" + d, GUIStyles.textFieldWhite), null);
				hList.OnGUI(true, new Rect(120, 10, 100, 100), ten, (e, clip, r, d) => GUI2X.Label(r, "h" + d, GUIStyles.textFieldWhite), null);
				label.OnGUI(new Rect(230, 10, 100, 60), string.Join("\n", ten), new RectOffset(), null, null, true);
				item.OnGUI(new Rect(340, 10, 130, 36), token, new RectOffset(), null, true);	// the text box is 126..146 on the screen
				GUI2X.EndGroup();
			});
			Func<float[]> offsets = () => new[] { vList.oy, hList.ox, label.scrollPosition, item.scrollPosition };

			Drag(60, 160, 0, -10);
			Drag(170, 160, -10, 0);
			Drag(280, 140, 0, -10);
			Drag(400, 140, 0, -10);
			Assert.Equal(new[] { -10f, -10f, 10f, 10f }, offsets());

			// Far past the ends (10 items of 30 in 100; 10 lines of 16 in 60; 2 lines of 16 in 20) and back.
			Drag(60, 205, 0, -200);
			Drag(215, 160, -200, 0);
			Drag(280, 165, 0, -150);
			Drag(400, 145, 0, -100);
			Assert.Equal(new[] { -200f, -200f, 100f, 12f }, offsets());
			Drag(60, 115, 0, 200);
			Drag(125, 160, 200, 0);
			Drag(280, 115, 0, 150);
			Drag(400, 130, 0, 100);
			Assert.Equal(new[] { 0f, 0f, 0f, 0f }, offsets());
		}
	}
}
