/*
 * Draws text clipped to a padded box, and lets a touch that started inside the box drag the text
 * vertically. scrollPosition persists across frames and is clamped on each call to the range 0 to
 * (text height − visible height). Passing a different string resets the scroll to the top.
 */
using UnityEngine;

namespace MyGUI
{
	public class ScrollLabel
	{
		private bool isMouseDown;

		private Rect rect;

		public float scrollPosition;
		private Rect textRect;

		private string preText;
		private float maxScrollPosition = -1;
		private GUIStyle defaultTextStyle;

		public ScrollLabel()
		{
			defaultTextStyle = new GUIStyle(GUIStyles.textFieldWhite);
			defaultTextStyle.alignment = TextAnchor.UpperLeft;
		}

		public void OnGUI(Rect rect, string text, RectOffset padding, GUIStyle frameStyle, GUIStyle textStyle, bool enabled)
		{
			this.rect = rect;

			// Forcing GUI.enabled to true keeps the label from drawing greyed out, and GUI.enabled
			// stays true for the caller afterwards. The enabled argument only gates touch input.
			GUI.enabled = true;

			// childRect is relative to the outer group, so it starts at the padding offset and is
			// shrunk by the padding on both sides.
			Rect childRect = new Rect();
			childRect.x = padding.left;
			childRect.y = padding.top;
			childRect.width = this.rect.width - padding.left - padding.right;
			childRect.height = this.rect.height - padding.top - padding.bottom;

			if (enabled)
			{
				// A drag is followed only if the press began inside the box. isMouseDown then
				// stays set until the touch is released, even if the finger leaves the box.
				if (GUITouch.IsDown
					&& rect.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
				{
					this.isMouseDown = true;
				}

				if (this.isMouseDown && GUITouch.IsDrag)
				{
					this.scrollPosition -= GUITouch.DragDelta.y;
				}

				if (!GUITouch.IsDownOrHold)
				{
					this.isMouseDown = false;
				}
			}

			if (preText != text)
			{
				scrollPosition = 0;
				textRect.y = 0;
				preText = text;
			}

			if (frameStyle != null)
			{
				GUI2X.BeginGroup(rect, frameStyle);
			}
			else
			{
				GUI2X.BeginGroup(rect);
			}

			GUI2X.BeginGroup(childRect);
			textStyle = textStyle == null ? defaultTextStyle : textStyle;
			textRect = new Rect(0, 0, childRect.width, GUI2X.CalcHeight2X(textStyle, new GUIContent(text), childRect.width));
			// Example: text 200 high in a 64-high area gives a maximum of 136. Text shorter than
			// the area gives 0, so it cannot scroll.
			maxScrollPosition = Mathf.Max(textRect.height - childRect.height, 0);  //滚动条最大区间
			scrollPosition = Mathf.Clamp(scrollPosition, 0, maxScrollPosition);
			// Shifting the label up by scrollPosition inside the clipping group shows the scrolled
			// part of the text.
			textRect.y = -scrollPosition;
			GUI2X.Label(textRect, text, textStyle);
			GUI2X.EndGroup();

			GUI2X.EndGroup();
		}
	}
}
