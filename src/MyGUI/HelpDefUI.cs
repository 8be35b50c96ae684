/*
 * Shows the heroes helping defend one of the player's cities at a time, with a column of city
 * toggles on the left and a scrolling list of hero rows on the right. Update sends a list request,
 * and the matching reply handler fills heros from the server rows plus heroes still marching there
 * from the war hints. A 3 s timer re-runs Update; it is paused while a list request is out and
 * restarted when that reply arrives. Each row offers a march speed-up while time is left and an
 * invite-back command once the time has run out.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Core;

using Data;
using Data.Classes;
using Data.Classes.ActionData;

namespace MyGUI
{	
	public class HelpDefUI : WindowUIEx
	{
	    private int selectCityID = 0;                          // currently selected city ID		
		CityData cityData;
		List<HeroData> heros = new List<HeroData>();
		Timer timer;

		private Rect boxFrameRect;
		private Rect lineRect;
		private Rect blankRect;
		private Rect closeRect;
		
		#region cmd
		private string serialNo;
		#endregion
		
		private HeroIcon icon;						 // view of hero icon
		private Rect btnRect;                        // city button rect
		private Rect blankRect2;
		private VList list;
		private Rect iconRect;
		private Rect labelRect;
		private Rect labelRect2;        
		private Rect labelRect3; 
		private Rect returnRect;        
		private Rect speedRect;

		public HelpDefUI()
		{
			mono = true;
		    // Falls back to the main city when no current city is set (an ID of 0 or below).
		    selectCityID = GameData.gameData.userData.curCityID > 0 ? GameData.gameData.userData.curCityID : GameData.gameData.userData.MainCityID;
			Rect rect = new Rect();
			rect.width = Game.screenWidth;
			rect.height = Game.screenHeight;
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);
			Init(rect, "Help Defense");
			Update();
		}
		
		protected override void Init(Rect rect, string title)
		{
			base.Init(rect, title);

			closeRect = new Rect(client.width - 80, client.height - 26, 80, 26);
			blankRect = new Rect(0, closeRect.y, closeRect.x - 4, 26);
			lineRect = new Rect(0, closeRect.y - 8, client.width, 4);

			boxFrameRect = new Rect(84, 0, client.width - 84, 0);
			boxFrameRect.height = lineRect.y - 4 - boxFrameRect.y;
			
			iconRect = new Rect(8, 4, 32, 32);
			// Rows are 50 px high (the VList below), so the 32 px icon is centered at y 9 and the
			// 26 px buttons at y 12.
			iconRect.y =  Mathf.FloorToInt((50 - iconRect.height) / 2);
			
			speedRect = new Rect(0, 0, 64, 26);
			speedRect.x = boxFrameRect.width - 4 - speedRect.width;
			speedRect.y = Mathf.FloorToInt((50 - speedRect.height) / 2);
			
			returnRect = new Rect(0, speedRect.y, 64, 26);
			returnRect.x = speedRect.x - 4 - returnRect.width;
			
			// Three 14 px label rows at y 4, 18 and 32 fill the space between the icon and the
			// buttons.
			labelRect = new Rect(iconRect.xMax + 4, 4, 0, 14);
			labelRect.width = speedRect.x - 4 - labelRect.x;
			labelRect2 = new Rect(labelRect.x, labelRect.y + labelRect.height, labelRect.width, labelRect.height);
			labelRect3 = new Rect(labelRect.x, labelRect2.y + labelRect2.height, labelRect.width, labelRect.height);
			
			icon = new HeroIcon();
			
			timer = new Timer(3000);
			
			list = new VList(50, 1);            
		    
			heros = new List<HeroData>();
		}
		
		public bool Update() 
		{
		    // If the city is no longer in the player's list, the window closes and no request is
		    // sent.
		    if (!GameData.gameData.userData.Citys.TryGetValue(selectCityID, out cityData))
			{
				Close();
				return false;
			}
			// Pausing stops OnWindow from re-requesting until On_My_CityHelpAgainstList restarts
			// the timer with the reply.
			timer.Pause();
			// command -- get heros
			GameData.gameData.OnSendCmdReturn += On_My_CityHelpAgainstList;
			serialNo = GameData.gameData.SendCmd(GameCmd.My_CityHelpAgainstList, false, selectCityID); 
			return true;
		}
		
		protected override void OnWindow (bool enabled)
		{
			if (timer.Logic()) 
			{
				Update();
			}
			base.OnWindow (enabled);
			//--------
			btnRect = new Rect(0, 0, 80, 26);
			GUI.enabled = enabled;
		    foreach (var item in Data.GameData.gameData.userData.Citys.Values)
			{
				if(SoundToggle.OnGUI(btnRect, item.CityID == selectCityID, item.CityName, GUIStyles.button))
				{
				    if (selectCityID != item.CityID)
				    {
				    selectCityID = item.CityID;
				        Update();
				    }
				}
				btnRect.y += btnRect.height + 4;
			}
		    GUI.enabled = true;
            // Fills the column below the last city button down to the separator line.
            blankRect2 = btnRect;
            blankRect2.height = lineRect.y - 4 - blankRect2.y;
            GUI2X.Box(blankRect2, string.Empty, blankStyle);
			//--------
			list.OnGUI<HeroData>(enabled, boxFrameRect, heros, MyOnGUI, blankStyle);
			//----------
			GUI2X.Box(lineRect, string.Empty, lineStyle);
			GUI2X.Box(blankRect, string.Empty, blankStyle);
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(closeRect, "Close", GUIStyles.button))
			{
				Close();
			}
			GUI.enabled = true;
		}
		
		private void MyOnGUI(bool enabled, Rect clip, Rect itemRect, HeroData heroData)
		{
			double timeLeft = TimeUtil.getTimeRemaining(heroData.Action.ETime).TotalMilliseconds;
			
			GUI.enabled = true;
			Color oldColor = GUI.backgroundColor;
			// Heroes of the player's own role keep the normal tint; heroes sent by other roles are
			// tinted green.
			GUI.backgroundColor = heroData.RoleID == GameData.gameData.userData.RoleID ? Color.white : Color.green;
			GUI2X.BeginGroup(itemRect, frameStyle);
			//--------
			icon.OnGUI(iconRect, heroData.Head, heroData.Quality);
			if (enabled && GUITouch.IsClick)
			{ 
				if (RectExtension.Intersect(iconRect, clip).Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
				{
					Game.game.popupManager.AddPopup(new InfoHeroUI(heroData.HeroID)); 
				}			
			}			
			
			// Speed-up is only available while the march has time left, and its consume dialog
			// reloads the list when it reports back.
			GUI.enabled = enabled && timeLeft > 0;
			if (SoundButton.OnGUI(speedRect, "Shortcut", GUIStyles.button2)) 
			{
				Game.game.popupManager.AddPopup(new ConsumeUI(PointFuncData.FuncIDs.War_MarchTimeHalf, (GameEventArgs e) => {
					Update();
				}, new object[] { heroData.CityID, heroData.HeroID }));
			}

			GUI.enabled = enabled && timeLeft <= 0;
			// This button is drawn only for heroes whose action status is Run. A click counts only
			// when no command lock is held, and the command is sent only on Yes.
			if (heroData.Action.Status == ActionStatus.Run && SoundButton.OnGUI(returnRect, "Invite Back", GUIStyles.button) && !GameData.gameData.cmdLock)
			{
				MessageBox.Show("Invite Back?", null, (MessageBox.Result r) => {
					if (r.result == "Yes")
					{
				        GameData.gameData.OnSendCmdReturn += On_My_CityHelpAgainstKick;
						serialNo = GameData.gameData.SendCmd(GameCmd.My_CityHelpAgainstKick, true, cityData.CityID, heroData.HeroID);
					}
				} , "Yes", "No");
			}									
			GUI.enabled = true;               			
			//--------			
			GUI2X.Label(labelRect, heroData.HeroName + "(Lv: " + heroData.Level + ")", textStyleL);
			GUI2X.Label(labelRect2, heroData.Action.ActionStr + " " + heroData.Action.DestName, textStyleL);
			// The status line with the remaining time shows only while the march is still under
			// way.
			if (timeLeft > 0) 
			{
				GUI2X.Label(labelRect3, heroData.Action.StatusStr + " " + heroData.Action.TimeStr, textStyleL);
			}
			GUI2X.EndGroup();			
			GUI.backgroundColor = oldColor;
		}
		
		protected void On_My_CityHelpAgainstKick(GameEventArgs e)
		{
			// Only the reply carrying the last sent serial number is handled, and the handler then
			// unsubscribes itself.
			if (serialNo == e.serialNo)
			{	
				GameData.gameData.OnSendCmdReturn -= On_My_CityHelpAgainstKick;				
				if (e.code == "0")
				{
					heros = new List<HeroData>();
					heros = DataUtil.PareseArrayNode<HeroData>(e.data.Element("HelpAgainst"), "row").ToList();
					// Heroes still marching toward this city are appended from the war hints. Only
					// those with time left are kept, as the arrived ones are in the server's list.
					heros.AddRange(GameData.gameData.userData.WarHint.Where(item => item.Action.Action == ActionType.HelpAgainst && item.Action.DestCity == selectCityID && TimeUtil.getTimeRemaining(item.Action.ETime).TotalMilliseconds > 0).ToList());
				}
			}			
		}
		
		private void On_My_CityHelpAgainstList(GameEventArgs e)
		{
			if (serialNo == e.serialNo)
			{	
				GameData.gameData.OnSendCmdReturn -= On_My_CityHelpAgainstList;				
				if (e.code == "0")
				{
					heros = new List<HeroData>();
					heros = DataUtil.PareseArrayNode<HeroData>(e.data.Element("HelpAgainst"), "row").ToList();
					heros.AddRange(GameData.gameData.userData.WarHint.Where(item => item.Action.Action == ActionType.HelpAgainst && item.Action.DestCity == selectCityID && TimeUtil.getTimeRemaining(item.Action.ETime).TotalMilliseconds > 0).ToList());
				}
                // The timer restarts whether or not the reply succeeded, so periodic refresh
                // resumes after a failed request too.
                timer.Start();
			}			
		}
	}
}
