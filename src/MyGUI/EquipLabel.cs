using UnityEngine;
using Data.Classes;

namespace MyGUI
{
	/// <summary>
	/// Draws one equipment's name in its quality colour with a shadow, and below it a
	/// touch-scrollable box with its type, level and sale price, inside a framed group.
	/// </summary>
	public class EquipLabel
	{
		bool isMouseDown = false;

		public float scrollPosition = 0;
		EquipData preEquip = null;
		protected GUIStyle textStyleL;
		GUIStyle shadowStyleL;
		GUIStyle nameStyleL;

		public EquipLabel()
		{
			textStyleL = new GUIStyle(GUIStyles.textFieldWhite);
			textStyleL.alignment = TextAnchor.UpperLeft;
			textStyleL.clipping = TextClipping.Overflow;

			nameStyleL = new GUIStyle(textStyleL);
			nameStyleL.font = GUIStyles.largeFont;
			shadowStyleL = new GUIStyle(nameStyleL);
			shadowStyleL.normal.textColor = Color.black;
		}

		public void OnGUI(Rect rect, EquipData equip, RectOffset padding, GUIStyle frameStyle, bool enabled)
		{
			GUI.enabled = true;
			// Another equipment starts at the top.
			if (equip != preEquip)
			{
				scrollPosition = 0;
				preEquip = equip;
			}
			if (frameStyle != null)
			{
				GUI2X.BeginGroup(rect, frameStyle);
			}
			else
			{
				GUI2X.BeginGroup(rect);
			}
			if (equip != null)
			{
				float nameWidth = rect.width - padding.left - padding.right;
				Rect nameRect = new Rect(padding.left, padding.top, nameWidth, GUI2X.CalcHeight2X(nameStyleL, new GUIContent(equip.EquipName), nameWidth));
				GUI2X.Label(nameRect.Offset(new Vector2(2, 2)), equip.EquipName, shadowStyleL);
				QualityLabel.OnGUI(nameRect, equip.EquipName, equip.Quality, nameStyleL);

				Rect boxRect = new Rect(padding.left, nameRect.yMax, nameWidth, 0);
				boxRect.height = rect.height - padding.bottom - boxRect.y;
				TextOnGUI(boxRect, GetText(equip), enabled);
			}
			GUI2X.EndGroup();
		}

		/// <summary>
		/// The lines under the name.
		/// </summary>
		protected virtual string GetText(EquipData equip)
		{
			string text = equip.equipType + "\nHero level: " + equip.HeroLevel;
			if (equip.MoneySell > 0)
			{
				text += "\nSell: " + equip.MoneySell + " Gold";
			}
			return text;
		}

		void TextOnGUI(Rect boxRect, string text, bool enabled)
		{
			// A drag scrolls the text only when it began inside the box.
			if (enabled && GUITouch.IsDown && boxRect.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
			{
				isMouseDown = true;
			}
			if (enabled && isMouseDown && GUITouch.IsDrag)
			{
				scrollPosition -= GUITouch.DragDelta.y;
			}
			if (isMouseDown && !GUITouch.IsDownOrHold)
			{
				isMouseDown = false;
			}
			GUI2X.BeginGroup(boxRect);
			Rect textRect = new Rect(0, -scrollPosition, boxRect.width, 0);
			textRect.height = GUI2X.CalcHeight2X(textStyleL, new GUIContent(text), textRect.width);
			GUI2X.Label(textRect, text, textStyleL);
			GUI2X.EndGroup();

			// Text taller than the box scrolls by the difference; shorter text does not scroll.
			scrollPosition = Mathf.Clamp(scrollPosition, 0, Mathf.Max(textRect.height - boxRect.height, 0));
		}
	}
}
