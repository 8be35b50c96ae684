using System.Collections.Generic;
using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// Vertically scrolling grid, the grid sibling of VList: as many columns as fit the width, the
	/// rows scrolled as a VList scrolls its items.
	/// </summary>
	public class VGrid
	{
		/// <summary>
		/// Callback for one visible cell; clip is the grid area in group-local coordinates and
		/// itemRect is the cell's rect in that same space, shifted by the scroll offset.
		/// </summary>
		public delegate void OnGUI_Item<T>(bool enabled, Rect clip, Rect itemRect, T data);

		VList rows;
		int itemWidth;
		int xGap;

		public VGrid(int itemWidth, int itemHeight, int xGap, int yGap)
		{
			this.itemWidth = itemWidth;
			this.xGap = xGap;
			rows = new VList(itemHeight, yGap);
		}

		public void OnGUI<T>(bool enabled, Rect r, List<T> datas, OnGUI_Item<T> onGUI_Item, GUIStyle blankStyle)
		{
			int columns = Mathf.Max(1, Mathf.FloorToInt((r.width + xGap) / (itemWidth + xGap)));
			List<List<T>> lines = new List<List<T>>();
			for (int i = 0; i < datas.Count; i += columns)
			{
				lines.Add(datas.GetRange(i, Mathf.Min(columns, datas.Count - i)));
			}
			rows.OnGUI(enabled, r, lines, delegate(bool enabled2, Rect clip, Rect rowRect, List<T> line)
			{
				Rect itemRect = new Rect(rowRect.x, rowRect.y, itemWidth, rowRect.height);
				foreach (T data in line)
				{
					onGUI_Item(enabled2, clip, itemRect, data);
					itemRect.x += itemWidth + xGap;
				}
			}, blankStyle);
		}
	}
}
