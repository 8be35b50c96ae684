/*
 * Draws the detail panel for one id/count item: its name with a black drop shadow, then a
 * description box below that can be scrolled by dragging. The owning window calls OnGUI on every
 * GUI pass. OnGUI resets the scroll when a different item arrives, looks up the item's resource
 * data by ID and hands the rest of the area to TextOnGUI. TextOnGUI turns touch drags into a
 * vertical offset and clamps it to the text height. The scroll and press state are fields so that
 * they carry over between passes.
 */
using UnityEngine;
using Data;
using Data.Classes;
using Core;

namespace MyGUI
{
	public class ItemLabel
	{
		/// <summary>
		/// Set when a press starts inside the text box and kept until release, so a drag that
		/// leaves the box still scrolls.
		/// </summary>
		bool isMouseDown = false;

		public float scrollPosition = 0;
		/// <summary>
		/// Compared by reference with the incoming item, so showing a different object starts its
		/// text at the top.
		/// </summary>
		IDCountData preItem = null;
		protected GUIStyle textStyleL;
		GUIStyle shadowStyleL;
		protected GUIStyle textStyleR;
		GUIStyle nameStyleL;
		ItemResData itemRes;

		public ItemLabel ()
		{
			textStyleL = new GUIStyle (GUIStyles.textFieldWhite);
			textStyleL.alignment = TextAnchor.MiddleLeft;
			textStyleL.clipping = TextClipping.Overflow;
			textStyleR = new GUIStyle (textStyleL);
			textStyleR.alignment = TextAnchor.MiddleRight;
			
			nameStyleL = new GUIStyle (textStyleL);
			nameStyleL.font = GUIStyles.largeFont;
			// A black copy of the name style, drawn 2 pixels down and right beneath the real name
			// to form its shadow.
			shadowStyleL = new GUIStyle (nameStyleL);
			shadowStyleL.normal.textColor = Color.black;
		}
		/// <summary>
		/// Recomputed after each draw; for example, 200 pixels of text in a 120-pixel box gives 80.
		/// </summary>
		float maxScrollPosition = -1;
		
		public void OnGUI (Rect rect, IDCountData itemData, RectOffset padding, GUIStyle frameStyle, bool enabled)
		{
			UnityEngine.GUI.enabled = true;
			if (itemData != preItem) {
				scrollPosition = 0;
				preItem = itemData;
			} 
			if (frameStyle != null) {
				GUI2X.BeginGroup (rect, frameStyle);
			} else {
				GUI2X.BeginGroup (rect);
			}
			if (itemData != null) {
				GameData.gameData.envData.ItemRes.TryGetValue (itemData.ID, out itemRes);
				// draw name
				int nameWidth = (int)(rect.width - padding.right - padding.left);
				int nameHeight = (int)GUI2X.CalcHeight2X (nameStyleL, new GUIContent (itemRes.Name), nameWidth);
				Rect nameRect = new Rect (padding.left, padding.top, nameWidth, nameHeight);
				GUI2X.Label (nameRect.Offset (new Vector2 (2, 2)), itemRes.Name, shadowStyleL);
				GUI2X.Label (nameRect, itemRes.Name, nameStyleL);
				
				Rect boxRect = new Rect ();
				boxRect.x = padding.left;
				boxRect.y = nameRect.y + nameRect.height;
				boxRect.width = rect.width - padding.left - padding.right;
				boxRect.height = rect.height - padding.bottom - boxRect.y;
				TextOnGUI (boxRect, padding, itemRes, enabled);
			}
			GUI2X.EndGroup ();
		}

		void TextOnGUI (Rect boxRect, RectOffset padding, ItemResData itemRes, bool enabled)
		{
			if (enabled && GUITouch.IsDown && boxRect.Contains (GUI2X.ScreenToGUIPoint (GUITouch.position))) {
				isMouseDown = true;
			}
			if (enabled && isMouseDown && GUITouch.IsDrag) {
				scrollPosition -= GUITouch.DragDelta.y;
			}
			if (isMouseDown && !GUITouch.IsDownOrHold) {
				isMouseDown = false;
			}
			GUI2X.BeginGroup (boxRect);

			// A negative y shifts the text up inside the group, which clips whatever lies outside
			// the box.
			Rect tabRect = new Rect (0, -scrollPosition, boxRect.width, 14.0f);
			string text = "Item\n";
			if (!string.IsNullOrEmpty (itemRes.Desc)) {
				text += itemRes.Desc;
			}
			tabRect.height = GUI2X.CalcHeight2X (textStyleL, new GUIContent (text), tabRect.width);
			GUI2X.Label (tabRect, text, textStyleL);
			
			GUI2X.EndGroup ();
			
			// tabRect.yMax + scrollPosition is the full text height, so text shorter than the box
			// gives a maximum of 0 and cannot scroll.
			maxScrollPosition = Mathf.Max (tabRect.yMax + scrollPosition - boxRect.height, 0);
			
			// The clamp runs after drawing, so an overshooting drag is drawn once and corrected
			// from the next pass on.
			scrollPosition = Mathf.Clamp (scrollPosition, 0, maxScrollPosition);
		}
	}
}
