using System.Collections.Generic;
using UnityEngine;
using Core;

namespace MyGUI
{
	/// <summary>
	/// Vertically scrolling grid, the grid sibling of VList: as many columns as fit the width,
	/// rows scrolled by dragging, with the same glide, scroll bar and arrows.
	/// </summary>
	public class VGrid
	{
		/// <summary>
		/// Callback for one visible cell; clip is the grid area in group-local coordinates and
		/// itemRect is the cell's rect in that same space, shifted by the scroll offset.
		/// </summary>
		public delegate void OnGUI_Item<T>(bool enabled, Rect clip, Rect itemRect, T data);

		/// <summary>
		/// Paces inertial glide steps so the decay per step does not depend on frame rate.
		/// </summary>
		Timer timer = new Timer(33);
		float oyMin;

		/// <summary>
		/// Scroll offset in pixels; always clamped to [oyMin, 0].
		/// </summary>
		public float oy;

		bool doDrag;
		float doDragStartTime;
		float doDragStartPos;
		float drageSpeed;

		int itemWidth;
		int itemHeight;
		int xGap;
		int yGap;

		GUIStyle vsBarStyle;
		Texture2D upArrow;
		Texture2D downArrow;

		public VGrid(int itemWidth, int itemHeight, int xGap, int yGap)
		{
			this.itemWidth = itemWidth;
			this.itemHeight = itemHeight;
			this.xGap = xGap;
			this.yGap = yGap;

			vsBarStyle = new GUIStyle();
			vsBarStyle.normal.background = (Texture2D)Resources.Load("gui/scrollBar/vThumb", typeof(Texture2D));
			vsBarStyle.border = new RectOffset(0, 0, 4, 4);

			upArrow = (Texture2D)Resources.Load("gui/scrollBar/up", typeof(Texture2D));
			downArrow = (Texture2D)Resources.Load("gui/scrollBar/down", typeof(Texture2D));

			timer.Start();
		}

		public void OnGUI<T>(bool enabled, Rect r, List<T> datas, OnGUI_Item<T> onGUI_Item, GUIStyle blankStyle)
		{
			// A drag starts only when a touch begins inside r.
			if (enabled && !doDrag && GUITouch.IsDown && r.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
			{
				doDrag = true;
				doDragStartTime = Time.time;
				doDragStartPos = GUITouch.position.y;
				drageSpeed = 0;
			}

			if (doDrag && !GUITouch.IsDownOrHold)
			{
				// A release within 0.3 s of touch-down is a flick and glides on.
				if (Time.time - doDragStartTime < 0.3f)
				{
					float factor = Time.fixedDeltaTime / (Time.time - doDragStartTime);
					drageSpeed = (GUITouch.position.y - doDragStartPos) * factor;
					if (System.Math.Abs(drageSpeed) < 10)
					{
						drageSpeed = 0;
					}
				}
				else
				{
					drageSpeed = 0;
				}
				doDrag = false;
			}

			if (enabled && doDrag && GUITouch.IsDrag)
			{
				drageSpeed = GUITouch.DragDelta.y;
			}

			if (drageSpeed != 0)
			{
				if (doDrag)
				{
					oy += drageSpeed;
				}
				else if (timer.Logic())
				{
					oy += drageSpeed;
					drageSpeed *= 0.85f;
					if (Mathf.Abs(drageSpeed) < 0.05f)
					{
						drageSpeed = 0;
					}
				}
			}

			int columns = Mathf.Max(1, (int)((r.width + xGap) / (itemWidth + xGap)));
			int rows = (datas.Count + columns - 1) / columns;
			int totalDataHeight = (itemHeight + yGap) * rows - yGap;

			GUI2X.BeginGroup(r);

			oyMin = Mathf.Min(0, r.height - totalDataHeight);
			oy = Mathf.Clamp(oy, oyMin, 0);

			Rect r2 = new Rect(0, 0, r.width, r.height);
			Rect itemRect = new Rect(0, oy, itemWidth, itemHeight);
			for (int i = 0; i < datas.Count; i++)
			{
				itemRect.x = (i % columns) * (itemWidth + xGap);
				itemRect.y = oy + (i / columns) * (itemHeight + yGap);
				if (r2.IntersectsWith(itemRect))
				{
					onGUI_Item(enabled, r2, itemRect, datas[i]);
				}
			}

			// 竖向滚动条
			if (enabled && doDrag && GUITouch.IsDrag || drageSpeed != 0)
			{
				if (totalDataHeight > r.height)
				{
					float y = -oy * r.height / totalDataHeight;
					float height = r.height * r.height / totalDataHeight;
					GUI2X.Box(new Rect(r.width - 6, y, 6, height), string.Empty, vsBarStyle);
				}
			}

			// 空白区域: the rest of the last row, then the area below the rows.
			if (blankStyle != null)
			{
				if (datas.Count % columns != 0)
				{
					float x = (datas.Count % columns) * (itemWidth + xGap);
					GUI2X.Box(new Rect(x, itemRect.y, r.width - x, itemHeight), string.Empty, blankStyle);
				}
				float bottom = oy + rows * (itemHeight + yGap);
				GUI2X.Box(new Rect(0, bottom, r.width, r.height - bottom), string.Empty, blankStyle);
			}

			GUI2X.EndGroup();

			// Arrows outside the group hint that more rows lie above or below.
			if (totalDataHeight > r.height)
			{
				if (oy < 0)
				{
					GUI2X.DrawTexture(new Rect(r.x + (r.width - 32) / 2, r.y, 32, 8), upArrow);
				}
				if (oy > oyMin)
				{
					GUI2X.DrawTexture(new Rect(r.x + (r.width - 32) / 2, r.yMax - 8, 32, 8), downArrow);
				}
			}
		}
	}
}
