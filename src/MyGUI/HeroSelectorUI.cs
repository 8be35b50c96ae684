/*
 * A popup that lists a city's heroes passing a filter, highest level first, and reports the one
 * the player taps through a callback. OnGUI rebuilds the list every frame, sizes and centers the
 * window to fit it, and draws through the base class. If a hero was picked, it then calls back and
 * closes. With no matching hero it closes, and with exactly one it picks that hero without a tap.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Data;
using Data.Classes;

namespace MyGUI
{
	public class HeroSelectorUI : WindowUIEx
	{
		private const int MaxShow = 4;
		
	    private float oxMin;                                 // min ox
		private float ox = 0f;                                // scroll viewport origin x
		
		private int selectedHeroID;
		private int cityID;
		private CityData cityData;
		private Func<HeroData, bool> filter;
		private List<HeroData> heroDatas;
		private int listHeight;

		private HeroIcon heroIcon = new HeroIcon();
		private VList list = new VList(44, MaxShow);
		
		public delegate void OnHeroSelected(int heroID);
		private OnHeroSelected callback;

		public HeroSelectorUI(Rect rect, int cityID, Func<HeroData, bool> filter, OnHeroSelected onHeroSelected) : base(rect, "Select hero")
		{
			this.cityID = cityID;
			this.filter = filter;
			this.callback = onHeroSelected;
		}
		
		public override bool OnGUI(bool enabled)
		{
			if (!GameData.gameData.userData.Citys.TryGetValue(cityID, out cityData))
			{
				// A missing city returns true without drawing anything.
				return true;
			}
			heroDatas = new List<HeroData>(cityData.Heros.Values.Where(filter));
			// The comparator y - x sorts by level in descending order.
			heroDatas.Sort((x, y) => y.Level - x.Level);
			
			int heroCount = heroDatas.Count;
			if (heroCount <= 0)
			{
				Close();
			}
            else if (heroCount == 1 && !IsClosingOrClosed)
			{
				selectedHeroID = heroDatas[0].HeroID;
            }
			// The height shows 2 to 4 rows of 48 px, less the last gap: 1 hero gives 92, 3 give
			// 140, and 6 are capped at 188.
			listHeight = 48 * Mathf.Clamp(heroCount, 2, MaxShow) - 4;
			Rect clientRect = new Rect(client.x, client.y, 200, listHeight + bottomHeight);
			// The frame's extra width and height over the client area are kept while the client
			// becomes 200 wide, and the window is re-centered.
			rect.width = rect.width - client.width + clientRect.width;
			rect.x = (Game.screenWidth - rect.width) / 2f;
			rect.height = rect.height - client.height + clientRect.height;
			rect.y = (Game.screenHeight - rect.height) / 2f;
			client = clientRect;
			bool ret = base.OnGUI(enabled);
			
			if (selectedHeroID > 0)
			{
				if (callback != null)
				{
					callback(selectedHeroID);
				}
				// Resetting before Close means the callback fires once per pick.
				selectedHeroID = 0;
				Close();		
			}				
			return ret;
		}
		
		protected override void OnWindow(bool enabled)
		{
			#region body
			list.OnGUI(enabled, new Rect(0, 0, client.width, listHeight), heroDatas, OnGUIHeroItem, null);
			#endregion
			#region area
			#region bottom
			switch(OnGUI_Bottom(new string[] { "Close" }, new bool[] { enabled }))
			{
			case "Close":
				Close();
				break;
			}		
			#endregion
			#endregion
		}

		private void OnGUIHeroItem(bool enabled, Rect clip, Rect r, HeroData heroData)
		{			
			if (enabled && GUITouch.IsClick)
			{ 
				// A tap counts only inside the part of the row that is visible in the list.
				if (RectExtension.Intersect(r, clip).Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
				{
					selectedHeroID = heroData.HeroID;
				}
			}			
			GUI2X.BeginGroup(r, frameStyle);
			Rect iconRect = new Rect(4, 4, 36, 36);			
			heroIcon.OnGUI(iconRect, heroData.Head);
			
			iconRect.x = iconRect.xMax + 4;
			iconRect.width = r.width - iconRect.x - 4;
			iconRect.height = 12;
			QualityLabel.OnGUI(iconRect, heroData.HeroName + " (Lv: " + heroData.Level + ")", heroData.Quality, textStyleM);

		    Rect labelRect = new Rect(iconRect.x, iconRect.y + 12, iconRect.width / 2f, 12);
			GUI2X.Label(labelRect, "HP: " + heroData.HP, textStyleL);
			labelRect.x = labelRect.xMax;
			GUI2X.Label(labelRect, "EP: " + heroData.MP, textStyleL);

		    labelRect.x = iconRect.x;
			labelRect.y = labelRect.y + 12;
			GUI2X.Label(labelRect, "Atk: " + heroData.Attack, textStyleL);
			labelRect.x = labelRect.xMax;
			GUI2X.Label(labelRect, "Def: " + heroData.Armor, textStyleL);

			GUI2X.EndGroup();
		}			
	}
}
