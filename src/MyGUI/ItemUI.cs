/*
 * Runs a full-screen pack window. Tab buttons choose a category, Update rebuilds the items list
 * for it from user data, and a grid of toggles lets the user pick one entry, whose details are
 * drawn by the label that matches its type. Update runs at construction, on a tab change, after a
 * successful sell and whenever the timer fires, so the list follows changes in the user data. The
 * selection is kept both as an object and as an index, so after a rebuild the entry at the same
 * position is picked again. Selling sends a remove command and waits for the reply that carries
 * the same serial number.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Data.Classes;
using Core;
using Data;

namespace MyGUI
{
	/// <summary>
	/// in game pop version item ui
	/// </summary>
	public class ItemUI : WindowUIEx
	{
		/// <summary>
		/// Restarted at the end of every Update, so the 3000 ms refresh is counted from the last
		/// rebuild.
		/// </summary>
		Timer timer;
		readonly string[] gridStrings = new string[] { "Equip", "SKill", "Item"};
		/// <summary>
		/// Index of the current tab, which selects the switch case in Update; the constructor
		/// argument sets the starting tab.
		/// </summary>
		int btnInt = 0;
		Rect btnGridRect;
		Rect boxRect;
		Rect boxFrameRect;
		Rect lineRect;
		Rect blankRect;
		Rect blankRect2;
		Rect closeRect;
		Rect sellRect;
		
		Rect selectEquipRect;
		List<object> items;
		Button.EquipToggle equipToggle;
		string serialNo;
		object selectedItem;
		VGrid grid;
		EquipLabel equipLabel;
		SkillLabel skillLabel;
		ItemLabel itemLabel;
		ScrollLabel label;
		
		/// <summary>
		/// Position of the selection in items, kept so a new list can pick the entry at the same
		/// spot.
		/// </summary>
		int selectedIndex = 0;

		public ItemUI (int index = 0)
		{
			mono = true; // use monobehaviour to catch OnLevelWasLoaded, close page before scene reload to overcome GUI draw error
			Rect rect = new Rect ();
			rect.width = Game.screenWidth;
			rect.height = Game.screenHeight;
			// The width equals the screen width, so x and y both come out as 0.
			rect.x = Mathf.FloorToInt ((Game.screenWidth - rect.width) / 2.0f);
			rect.y = Mathf.FloorToInt ((Game.screenHeight - rect.height) / 2.0f);
			btnInt = index;
			Init (rect, "Item");
			// Fills items before the first draw.
			Update ();
		}

		protected override void Init (Rect rect, string title)
		{
			base.Init (rect, title);
			
			// Tabs are stacked 30 pixels each, so three tabs take 90.
			btnGridRect = new Rect (0, 0, 80, 30 * gridStrings.Length);
			
			// Layout is built from the bottom-right corner: Close sits in the corner, Sell sits 4
			// pixels to its left and a blank box fills the rest of the row; the divider is 8
			// pixels above, for example at h-34 when the close row starts at h-26.
			closeRect = new Rect (client.width - 80, client.height - 26.0f, 80, 26.0f);
			sellRect = new Rect (closeRect.x - 80.0f - 4.0f, closeRect.y, 80, 26.0f);
			
			blankRect = new Rect (0, closeRect.y, sellRect.x - 4.0f, 26.0f);
			lineRect = new Rect (0, closeRect.y - 8, client.width, 4.0f);
			blankRect2 = new Rect (btnGridRect.x, btnGridRect.y + btnGridRect.height + 4, btnGridRect.width, 0);
			blankRect2.height = lineRect.y - 4 - blankRect2.y;
			// The grid panel is 168 pixels wide on the right, with the grid inset 4 pixels on each
			// side.
			boxFrameRect = new Rect (client.width - 168.0f, 0, 168.0f, lineRect.y - 4.0f);
			boxRect = new Rect (4, 4, boxFrameRect.width - 8, boxFrameRect.height - 8);
																							
			// The details area fills the space between the tab column and the grid panel, with
			// 4-pixel gaps.
			selectEquipRect = new Rect (btnGridRect.xMax + 4.0f, 0, 0, lineRect.y - 4.0f);
			selectEquipRect.width = boxFrameRect.x - 4 - selectEquipRect.x;

			equipToggle = new Button.EquipToggle ();
			grid = new VGrid (40, 40, 0, 0);
			
			equipLabel = new EquipLabel ();
			label = new ScrollLabel ();
			skillLabel = new SkillLabel ();
			itemLabel = new ItemLabel ();
			timer = new Timer(3000);
		}

		public bool Update ()
		{
			//get list of items
			items = new List<object> ();
			switch (btnInt)
			{
			case 0:
				foreach (EquipData equip in GameData.gameData.userData.getPackEquipList(EquipData.EquipType.NONE,int.MaxValue).Where(item=>item.equipType== EquipData.EquipType.Weapon
					||item.equipType==EquipData.EquipType.Gloves||item.equipType==EquipData.EquipType.Cuff||item.equipType==EquipData.EquipType.Helmet||item.equipType==EquipData.EquipType.Chest||item.equipType==EquipData.EquipType.Pants||item.equipType==EquipData.EquipType.Boots||item.equipType==EquipData.EquipType.Amulet||item.equipType==EquipData.EquipType.Helmet))
				{
					items.Add (equip);
				}
				// List<object>.Sort uses the default comparer, so the elements must be comparable
				// with one another.
				items.Sort ();
				break;
			case 1:				
				foreach (EquipData equip in GameData.gameData.userData.getPackEquipList(EquipData.EquipType.Skill, int.MaxValue))
				{
					items.Add (equip);
				}
				items.Sort ();
				break;
			case 2:
				foreach (EquipData equip in GameData.gameData.userData.getPackEquipList(EquipData.EquipType.Item, int.MaxValue))
				{
					items.Add (equip);
				}
				items.Sort ();
				// Id/count items with a positive count are sorted separately and added after the
				// equipment, so in this tab equipment always comes first.
				var list = GameData.gameData.userData.Items.Values.Where (i => i != null && i.Count > 0).ToList ();
				list.Sort ();
				foreach (var i in list)
				{
					items.Add (i);
				}
				break;
			case 3:
				foreach (EquipData equip in GameData.gameData.userData.getPackEquipList(EquipData.EquipType.Mount, int.MaxValue))
				{
					items.Add (equip);
				}
				items.Sort ();
				break;
			}
			
			timer.Start ();
			return true;
		}

		protected override void OnWindow (bool enabled)
		{
			// When timer.Logic returns true, the list is rebuilt from the current user data.
			if (timer.Logic ())
			{
				Update ();
			}
			base.OnWindow (enabled);
			
			int prevBtnInt = btnInt;
			
			UnityEngine.GUI.enabled = enabled;
			btnInt = SoundGrid.OnGUI (btnGridRect, btnInt, gridStrings, 1, GUIStyles.button);
			// On a tab change the selection is cleared and the index reset to 0, so the first
			// entry of the new list is picked.
			if (prevBtnInt != btnInt)
			{
				selectedItem = null;
				selectedIndex = 0;
				Update ();
			}
			
			
			// Picks the selection again after it was cleared; if the list shrank, for example to 4
			// entries with index 4, the index is clamped to 3.
			if (selectedItem == null && items != null && items.Count > 0)
			{
				if (selectedIndex >= items.Count)
				{
					selectedIndex = items.Count - 1;
					selectedItem = items [selectedIndex];
				} else
				{
					selectedItem = items [selectedIndex];
				}
			}
			
			GUI2X.BeginGroup (boxFrameRect, frameStyle);
			// Called for each cell: equipment is matched to the selection by EquipID, other items
			// by ID, and other items always pass quality 3; if the selection is of the other kind,
			// the comparison is made against 0.
			grid.OnGUI (enabled, boxRect, items, delegate(bool enabled2, Rect clip, Rect r, object data)
			        {
				if (data is EquipData)
				{
					var item = data as EquipData;
					if (equipToggle.OnGUI (r, item.ResID, item.Quality, item.Count, (selectedItem is EquipData ? (selectedItem as EquipData).EquipID : 0) == item.EquipID))
					{
						selectedItem = data;
						selectedIndex = items.IndexOf (data);
					}
				}
				else
				{
					var item = data as IDCountData;
					if (equipToggle.OnGUI (r, item.ID, 3, item.Count, (selectedItem is IDCountData ? (selectedItem as IDCountData).ID : 0) == item.ID))
					{
						selectedItem = data;
						selectedIndex = items.IndexOf (data);
					}
				}
			}, blankStyle);
			
			GUI2X.EndGroup ();
			
			
			//RightData draw
			if (selectedItem is EquipData)
			{
				var equip = selectedItem as EquipData;
				// Skill equipment uses the skill label; all other equipment uses the equipment
				// label.
				if (equip.equipType == EquipData.EquipType.Skill)
				{
					skillLabel.OnGUI (selectEquipRect, equip, new RectOffset (8, 8, 8, 8), bannerStyle, enabled);
				} else
				{
					equipLabel.OnGUI (selectEquipRect, equip, new RectOffset (8, 8, 8, 8), bannerStyle, enabled);
				}
			} else if (selectedItem is IDCountData)
			{
				itemLabel.OnGUI (selectEquipRect, selectedItem as IDCountData, new RectOffset (8, 8, 8, 8), bannerStyle, enabled);
			} else
			{
				// With nothing selected, an empty banner fills the details area.
				GUI2X.Box (selectEquipRect, string.Empty, bannerStyle);
			}
						
			GUI2X.Box (lineRect, string.Empty, lineStyle);
			
			GUI2X.Box (blankRect, string.Empty, blankStyle);
			GUI2X.Box (blankRect2, string.Empty, blankStyle);
			UnityEngine.GUI.enabled = enabled;
			
			//Right Button draw
			UnityEngine.GUI.enabled = enabled && selectedItem != null && selectedItem is EquipData && (selectedItem as EquipData).MoneySell > 0;
			if (SoundButton.OnGUI (sellRect, "Sell", GUIStyles.button) && !GameData.gameData.cmdLock && selectedItem is EquipData)
			{
				// A handler is added for each send and removed by On_My_EquipRemove once its own
				// reply arrives.
				GameData.gameData.OnSendCmdReturn += new GameEventHandler (On_My_EquipRemove);
				serialNo = GameData.gameData.SendCmd (GameCmd.My_EquipRemove, true, (selectedItem as EquipData).EquipID);
			}
			
			UnityEngine.GUI.enabled = enabled;
			if (SoundButton.OnGUI (closeRect, "Close", GUIStyles.button))
			{
				Close ();
			}
			
			UnityEngine.GUI.enabled = enabled;
		}
		
		protected void On_My_EquipRemove (GameEventArgs e)
		{
			// Replies to other commands are ignored, and the handler stays subscribed until the
			// matching serial number comes back.
			if (serialNo == e.serialNo)
			{
				GameData.gameData.OnSendCmdReturn -= On_My_EquipRemove;
				// On code "0" the selection is cleared but the index is kept, so after the rebuild
				// the entry now at that position is selected.
				if (e.code == "0")
				{
					selectedItem = null;
					Update ();
				}
			}
		}

		protected override void OnShow ()
		{
			base.OnShow ();
			// The native button is shown only when CurNewerTask is 0; closing the window hides it
			// either way.
			if(GameData.gameData.userData.CurNewerTask ==0)
			{
				NativeManager.PPBtnShow ();
			}
		}

		protected override void OnClosed ()
		{
			base.OnClosed ();
			NativeManager.PPBtnHide ();
		}

		
	}
}
