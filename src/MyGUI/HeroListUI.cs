/*
 * Shows all heroes stationed in one city as a horizontal HList of cards, titled with a building's
 * name and level, and refreshes them every 3 s. Update looks up the city, the building and its
 * resource entry, then copies the city's heroes into heroList. OnWindow re-runs Update on each
 * timer tick before drawing. Each card shows the hero's stats and a Details button that opens that
 * hero's window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Core;
using Data;
using Data.Classes;

namespace MyGUI
{	
	public class HeroListUI : WindowUIEx
	{
	    private Rect descRect;
		private int cityID;									// city table id
		private int buildID;								// build table id
		private BuildData buildData;						// build data
		private BuildResData resData;
		private CityData cityData;							// city data
		private Rect boxRect;
		private Rect lineRect;
		private Rect blankRect;
		private Rect closeRect;
		private HList hlist;								// list to show
		private List<HeroData> heroList = new List<HeroData>();
		Timer timer;
		private GUIStyle expLabelStyle;
		
		private HeroIcon icon;								// view of hero icon

		public HeroListUI()
		{
		}
		
		public HeroListUI(int cityID, int buildID)
		{
			mono = true;			
			this.cityID = cityID;
			this.buildID = buildID;
			Rect rect = new Rect();
			rect.width = Game.screenWidth;
			rect.height = 234;
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);			
			// Update runs before Init because the title reads resData and buildData, and only
			// Update sets them.
			Update();
			Init(rect, resData.Name + " (Lv: " + buildData.Level + ")");
		}
		
		protected override void Init(Rect rect, string title)
		{			
			base.Init(rect, title);			
			
			// The card strip is 160 px high; the HList below makes each card 120 wide with 4 px
			// gaps.
			boxRect = new Rect(0, 0, client.width, 160);
			closeRect = new Rect(client.width - 80, client.height - 26, 80, 26);
			blankRect = new Rect(0, closeRect.y, closeRect.x - 4, 26);
			lineRect = new Rect(0, closeRect.y - 8, client.width, 4);
			
			hlist = new HList(120, 4);		
			expLabelStyle = new GUIStyle(GUIStyles.textFieldWhite);
			expLabelStyle.alignment = TextAnchor.MiddleCenter;
			icon = new HeroIcon();			
					
			timer = new Timer(3000);
			timer.Start();			
		}
		
		public bool Update() 
		{
			// Clearing these first means a failed lookup leaves them null rather than stale;
			// heroList keeps its previous contents.
			cityData = null;
			buildData = null;
			resData = null;
		    if (!GameData.gameData.userData.Citys.TryGetValue(cityID, out cityData))
			{
				return false;
			}
			if (!cityData.Builds.TryGetValue(buildID, out buildData))
			{
				return false;
			}
			if (!GameData.gameData.envData.BuildRes.TryGetValue(buildData.BuildRes, out resData))
			{
				return false;
			}
			// A new list is built each time instead of changing the one the HList is drawing.
			var uiDatas = new List<HeroData>();
			foreach (var kv in cityData.Heros)
			{
				uiDatas.Add(kv.Value);							
			}
			heroList = uiDatas;
			return true;
		}
		
		protected override void OnWindow(bool enabled)
		{
			if (timer.Logic()) 
			{
				Update();
			}
			
			base.OnWindow(enabled);
			// Update may have replaced heroList on a tick just above, while the HList keeps its
			// own scroll offset across refreshes.
			hlist.OnGUI(enabled, boxRect, heroList, ItemOnGUI, blankStyle);
			
			GUI2X.Box(lineRect, string.Empty, lineStyle);
			GUI2X.Box(blankRect, string.Empty, blankStyle);
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(closeRect, "Close", GUIStyles.button))
			{
				Close();
			}
			GUI.enabled = enabled;
		}
		
		public void ItemOnGUI(bool enabled, Rect clip, Rect itemRect, HeroData heroData)
		{
			// In a 160 px card the button sits at y 134 with the frame 130 high above it. Stat
			// columns are (120 - 16) / 2 = 52 wide, and the rows sit at 60, 76, 92 and 108.
			Rect btnRect = new Rect(0, itemRect.height - 26, itemRect.width, 26);
			Rect frameRect = new Rect(0, 0, itemRect.width, 0);			
			frameRect.height = btnRect.y - frameRect.y - 4;
			Rect iconRect = new Rect(16, 16, 40, 40);
			Rect nameRect = new Rect(iconRect.x + iconRect.width + 8, iconRect.y, 160, 20);
			Rect levelRect = new Rect(nameRect.x, nameRect.y + nameRect.height, 160, 16);
			int w = (int)((itemRect.width - 16) / 2);
			Rect hpRect = new Rect(8, iconRect.y + iconRect.height + 4, w, 16);
			Rect epRect = new Rect(hpRect.xMax, hpRect.y, w, 16);
			Rect atkRect = new Rect(hpRect.x, hpRect.yMax, w, 16);
			Rect defRect = new Rect(atkRect.xMax, atkRect.y, w, 16);
			Rect expRect = new Rect(hpRect.x, atkRect.yMax, frameRect.width, 16);
			Rect actionRect = new Rect(hpRect.x, expRect.y + expRect.height, frameRect.width, 16);
			GUI2X.BeginGroup(itemRect);
			// The two groups nest, so the stat rects are relative to the frame and btnRect is
			// relative to the card.
			GUI2X.BeginGroup(frameRect, frameStyle);
			icon.OnGUI(iconRect, heroData.Head, heroData.Quality);
			QualityLabel.OnGUI(nameRect, heroData.HeroName, heroData.Quality, GUIStyles.textFieldWhite);
			GUI2X.Label(levelRect, "Level: " + heroData.Level, GUIStyles.textFieldWhite);			
			GUI2X.Label(hpRect, "HP: " + heroData.HP, GUIStyles.textFieldWhite);
			GUI2X.Label(epRect, "EP: " + heroData.MP, GUIStyles.textFieldWhite);
			GUI2X.Label(atkRect, "Atk: " + heroData.Attack, GUIStyles.textFieldWhite);
			GUI2X.Label(defRect, "Def: " + heroData.Armor, GUIStyles.textFieldWhite);
			GUI2X.Label(expRect, "Exp: " + heroData.Exp + "/" + heroData.UpExp, GUIStyles.textFieldWhite);
			GUI2X.Label(actionRect, "Action: " + heroData.Action.ActionStr, GUIStyles.textFieldWhite);			
			GUI.enabled = enabled && !(GameData.gameData.userData.Money < heroData.Money);
			GUI2X.EndGroup();
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(btnRect, "Details", GUIStyles.button))
			{
				// Opens the hero's own window by ID, stacked through the popup manager.
				Game.game.popupManager.AddPopup(new HeroUI(heroData.HeroID));
			}
			GUI.enabled = enabled;					
			GUI2X.EndGroup();
		}
	}
}
