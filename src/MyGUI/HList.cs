/*
 * Draws a horizontally scrolling row of fixed-width items and scrolls it by touch. Each GUI frame,
 * OnGUI turns touch state into a speed and moves ox by it, directly while the finger is held and
 * with decaying momentum after a quick flick. It then clamps ox to the content width and passes
 * each visible item to the caller's delegate. ox, the drag state and the timer carry one list's
 * scroll across frames.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Core;

namespace MyGUI
{
	public class HList
	{
		#region ox authority	
		public delegate void OnGUI_Item<T>(bool enabled, Rect clip, Rect itemRect, T data);
		
		private float oxMin;                                 // min ox
		public float ox = 0f;                                // scroll viewport origin x
		
		private bool doDrag;
		private float doDragStartTime;
		private float doDragStartPos;
		private float drageSpeed;
		
		private Timer timer = new Timer(33);
		#endregion     
		
		#region layout parameters
		int itemWidth;                                        // item width
		int gap = 0;                                            // gap between items
		#endregion
		
		#region styles and graphics
		private GUIStyle hsBarStyle;
		private Texture2D lArrow;
		private Texture2D rArrow;
		#endregion
		
		#region constructor
		public HList(int itemWidth, int gap) 
		{
			this.itemWidth = itemWidth;
			this.gap = gap;

			hsBarStyle = new GUIStyle();
			hsBarStyle.normal.background = Resources.Load("gui/scrollBar/hThumb", typeof(Texture2D)) as Texture2D;
			hsBarStyle.border = new RectOffset(4, 4, 0, 0);
			
			lArrow = Resources.Load("gui/scrollBar/left", typeof(Texture2D)) as Texture2D;
			rArrow = Resources.Load("gui/scrollBar/right", typeof(Texture2D)) as Texture2D;
			
			timer.Start();
		}
		#endregion
		
		#region ox authority		
        public void OnGUI<T>(bool enabled, Rect r, List<T> datas, OnGUI_Item<T> onGUI_Item, GUIStyle blankStyle)
		{
		    //--------ox move
			if (enabled && !doDrag && GUITouch.IsDown && r.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
			{
				doDrag = true;
				doDragStartTime = Time.time;
				doDragStartPos= GUITouch.position.x;
				drageSpeed = 0;
			}
			if (doDrag && !GUITouch.IsDownOrHold)
			{
				// A release within 0.3 s keeps momentum, scaled to one fixed step: 200 px in 0.2 s
				// with a fixedDeltaTime of 0.02 gives 200 * 0.1 = 20, and anything under 10 is
				// dropped.
				if (Time.time - doDragStartTime < 0.3f)
				{
				    // pixel/frame
					float t = Time.fixedDeltaTime / (Time.time - doDragStartTime);
					drageSpeed = (GUITouch.position.x - doDragStartPos) * t;

					if (Math.Abs(drageSpeed) < 10f)
					    drageSpeed = 0f;
				}
				else
				{
					drageSpeed = 0;
				}
				doDrag = false;
			}
			if (enabled && doDrag && GUITouch.IsDrag)
			    drageSpeed = GUITouch.DragDelta.x;  
		    if (drageSpeed != 0)
		    {   
				if (doDrag)
				{
					ox += drageSpeed;
			    } 
				else if (timer.Logic()) 
				{
					ox += drageSpeed;
				    drageSpeed *= 0.85f;                          // slow down
				    // Each timer tick keeps 85% of the speed, so a speed of 20 drops below 0.05
				    // and stops after about 37 ticks.
				    if (Mathf.Abs(drageSpeed) < 0.05f)
				        drageSpeed = 0;
				}
		    }
		    //--------on gui items
			int ow = (itemWidth + gap) * datas.Count - gap;
			GUI2X.BeginGroup(r);
			// ow is the full content width: 5 items of 120 with a gap of 4 give 5 * 124 - 4 = 616,
			// so a 400 wide rect gets an oxMin of -216. Content narrower than the rect gives an
			// oxMin of 0, so the row cannot scroll.
			oxMin = Mathf.Min(0, r.width - ow);
		    ox = Mathf.Clamp(ox, oxMin, 0);
		    Rect containerRect = new Rect(0, 0, r.width, r.height);              // container rect
		    Rect itemRect = new Rect(ox, 0, itemWidth, r.height); // item rect
		    foreach (var data in datas)
		    {
				if (containerRect.IntersectsWith(itemRect)) 
				    onGUI_Item(enabled, containerRect, itemRect, data);
				
				itemRect.x = itemRect.xMax + gap;
		    }
			//--------scroll bar
			if (enabled && (doDrag && GUITouch.IsDrag || drageSpeed != 0))
			{
				if (ow > r.width) 
				{
				    // Thumb width is the visible share of ow and its x is the scrolled share: ox
				    // -216 in a 400 wide rect with ow 616 gives a width of about 260 at x about
				    // 140, ending at 400.
				    GUI2X.Box(new Rect(- ox * r.width / ow, r.height - 6, r.width * r.width / ow, 6), string.Empty, hsBarStyle);
			    }
			}
			//--------blank style
			if (blankStyle != null)
			{
				// After the loop itemRect.x lies one gap past the last item, so this box fills the
				// empty space to the right of the row.
				itemRect.width = r.width - itemRect.x;
				GUI2X.Box(itemRect, string.Empty, blankStyle);
			}
			GUI2X.EndGroup();
			//--------pass
			if (ow > r.width)
			{
				if (ox < 0)
				    GUI2X.DrawTexture(new Rect(r.x, r.y + (r.height - 32) / 2, 8, 32), lArrow);
				if (ox > oxMin)
				    GUI2X.DrawTexture(new Rect(r.xMax - 8, r.y + (r.height - 32) / 2, 8, 32), rArrow);
			}
		}
        #endregion        
	}
}
