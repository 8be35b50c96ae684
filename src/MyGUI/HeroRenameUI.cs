/*
 * Asks for a new hero name and passes it to a ConsumeUI popup for the rename function, along with
 * the city and hero IDs. When that popup reports back, the caller's callback gets a Refresh result
 * and this dialog closes.
 */
using UnityEngine;
using Core;
using Data;
using Data.Classes;

namespace MyGUI
{
	public class HeroRenameUI : WindowUIEx
	{
		private Rect closeRect;
		private Rect okRect;		
		private Rect blankRect;
		private Rect lineRect;
		private GUIStyle textfieldStyle;
		
		#region cmd
		/// <summary>
		/// Holds the text field's contents across frames.
		/// </summary>
		private string str = string.Empty;						// input string buffer
		private string serialNo;
		#endregion
		
		private int heroID;
		private int cityID;
		private UIResult.Callback callback;
		public HeroRenameUI(int cityID, int heroID, UIResult.Callback callback)
		{
			this.cityID = cityID;
			this.callback = callback;
			this.heroID = heroID;
			Rect rect = new Rect();
			rect.width = 240;
			rect.height = 124;
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);
			Init(rect, "Hero Rename");
		}
		
		protected override void Init(Rect rect, string title)
		{			
			base.Init(rect, title);
			
			closeRect = new Rect(client.width - 80, client.height - 26, 80, 26);
			// OK sits 4 px left of Close, and the blank filler takes the rest of the bottom bar.
			okRect = new Rect(closeRect.x - 80 - 4, closeRect.y, 80, 26);
			blankRect = new Rect(0, closeRect.y, okRect.x - 4, 26);
			lineRect = new Rect(0, closeRect.y - 8, client.width, 4);
			
			textfieldStyle = new GUIStyle();
			textfieldStyle.font = GUIStyles.midFont;
			textfieldStyle.normal.background = Resources.Load("gui/textfield/bg") as Texture2D;
			textfieldStyle.normal.textColor = Color.white;
			textfieldStyle.alignment = TextAnchor.MiddleLeft;
			textfieldStyle.border = new RectOffset(3, 3, 3, 3);
			textfieldStyle.padding = new RectOffset(4, 4, 0, 0);
			textfieldStyle.wordWrap = false;			
		}			
		
		protected override void OnWindow(bool enabled)
		{
			base.OnWindow(enabled);
			Rect r = new Rect(0, 0, client.width, 20);
			GUI2X.Label(r, "Input new name: ", textStyleL);
			r.y = r.yMax;
			GUI.enabled = enabled;
			str = GUI2X.TextField(r, str, textfieldStyle);	
			// Input is cut to 10 characters every frame, so the name sent is never longer than
			// that.
			str = str.Length > 10 ? str.Substring(0, 10) : str;
			GUI.enabled = true;
			GUI2X.Box(lineRect, string.Empty, lineStyle);
			GUI2X.Box(blankRect, string.Empty, blankStyle);
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(closeRect, "Close", GUIStyles.button))
			{
				Close();
			}
			// OK stays disabled until at least one character is entered.
			GUI.enabled = enabled && str.Length > 0;
			if (SoundButton.OnGUI(okRect, "OK", GUIStyles.button2))
			{                
				Game.game.popupManager.AddPopup(new ConsumeUI(PointFuncData.FuncIDs.Hero_Rename, ConsumeCallback, new object[] { cityID, heroID, str }));
			}
		}
		
		protected void ConsumeCallback(GameEventArgs e)
		{
			// The callback is optional, and the dialog closes either way.
			if (callback != null)
			{
				callback(new UIResult(UIResult.CMD.Refresh));
			}				
			Close();	
		}
	}
}
