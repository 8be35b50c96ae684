/*
 * Turns mouse and touch input into one gesture state for the GUI: Logic steps a state machine
 * between Normal (press, hold, release, click), Drag and Zoom, and the static properties report
 * the result of its latest call. Logic must run before the properties are read, since it refreshes
 * position and clears the click flag.
 */
using System;
using UnityEngine;

public static class GUITouch 
{
	private enum State
	{
		None,
		Normal,
		Drag,
		Zoom
	}
	/// <summary>
	/// Starts at Normal so the first Logic call runs the Normal entry reset.
	/// </summary>
	private static GUITouch.State nextState = GUITouch.State.Normal;
	private static GUITouch.State curState;
	private static bool lastDownStatus;
	private static bool curDownStatus;
	private static Vector2 lastPos;
	private static bool isClick;
	private static Vector2 dragDelta;
	private static float lastZoomDis;
	private static float curZoomDis;
	private static float zoomDelta;
	
	public static Vector2 position;
		
	public static void Logic ()
	{
		position.x = Input.mousePosition.x;
		// Y is flipped to the GUI's top-left origin: on a 480-high screen, mouse y 100 becomes
		// 380.
		position.y = Screen.height - Input.mousePosition.y;
		isClick = false;

		do {
			if (nextState != GUITouch.State.None) {
				curState = nextState;
				nextState = GUITouch.State.None;
				switch (curState) {
				case GUITouch.State.Normal:
					lastDownStatus = false;
					curDownStatus = false;
					break;
				case GUITouch.State.Zoom:
					lastZoomDis = 0f;
					curZoomDis = 0f;
					break;
				}
			}
			switch (curState) {
			case GUITouch.State.Normal: {
				float scroll = Input.GetAxis ("Mouse ScrollWheel");
				if (scroll != 0f) {
					lastZoomDis = 1f;
					curZoomDis = 1f;
					// The wheel fakes a pinch: equal nonzero distances make IsZoom true at once,
					// and curState is set directly so no entry reset clears them; the next call,
					// with no touches, returns to Normal.
					zoomDelta = ((scroll > 0f) ? 1.2f : 0.8f);
					curState = GUITouch.State.Zoom;
					break;
				}
				if (Input.touchCount >= 2) {
					nextState = GUITouch.State.Zoom;
					break;
				}
				lastDownStatus = curDownStatus;
				curDownStatus = Input.GetMouseButton (0);
				if (IsDown) {
					lastPos = position;
					break;
				}
				if (IsHold) {
					Vector2 curPos = position;
					// A drag starts once the pointer is 8 or more from the press point, e.g.
					// (100,100) to (106,106) is about 8.5; the first drag delta then covers that
					// whole move.
					if (Vector2.Distance (lastPos, curPos) >= 8f) {
						nextState = GUITouch.State.Drag;
					}
				} else if (IsUp) {
					isClick = true;
				}
				break;
			}
			case GUITouch.State.Drag:
				if (Input.touchCount >= 2) {
					nextState = GUITouch.State.Zoom;
				} else if (!Input.GetMouseButton (0)) {
					// Re-entering Normal clears both press flags, so releasing after a drag gives
					// no IsUp and no click.
					nextState = GUITouch.State.Normal;
				} else {
					Vector2 curPos = position;
					dragDelta = curPos - lastPos;
					lastPos = curPos;
				}
				break;
			case GUITouch.State.Zoom:
				if (Input.touchCount == 0) {
					nextState = GUITouch.State.Normal;
				} else if (Input.touchCount >= 2) {
					lastZoomDis = curZoomDis;
					curZoomDis = Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position);
					if (IsZoom) {
						// Fingers moving from 200 to 220 apart give a delta of 1.1; ZoomDelta
						// keeps its last value, so read it only while IsZoom holds.
						zoomDelta = curZoomDis / lastZoomDis;
					}
				} else {
					lastZoomDis = 0f;
					curZoomDis = 0f;
				}
				break;
			}
		}  while (nextState != GUITouch.State.None);
	}

	public static float ZoomDelta {
		get {
			return zoomDelta;
		}
	}

	public static Vector2 DragDelta {
		get {
			return GUI2X.is2X ? (dragDelta / 2) / Game.game.guiScale.x: dragDelta / Game.game.guiScale.x;
		}
	}
	public static bool IsNormal {
		get {
			return curState == GUITouch.State.Normal;
		}
	}

	public static bool IsZoom {
		get {
			return curState == GUITouch.State.Zoom && curZoomDis != 0f && lastZoomDis != 0f;
		}
	}

	public static bool IsDown {
		get {
			return curState == GUITouch.State.Normal && !lastDownStatus && curDownStatus;
		}
	}

	public static bool IsHold {
		get {
			return curState == GUITouch.State.Drag || (curState == GUITouch.State.Normal && lastDownStatus && curDownStatus);
		}
	}
	public static bool IsDownOrHold {
		get {
			return IsDown || IsHold;
		}
	}
	public static bool IsDrag {
		get {
			return curState == GUITouch.State.Drag;
		}
	}
	
	public static bool IsUp {
		get {
			return curState == GUITouch.State.Normal && lastDownStatus && !curDownStatus;
		}
	}
	
	public static bool IsClick {
		get {
			return isClick;
		}
	}

	public static bool IsGUIRectClick (Rect guiRect)
	{
		return IsClick && guiRect.Contains (GUI2X.ScreenToGUIPoint (position));
	}
}
