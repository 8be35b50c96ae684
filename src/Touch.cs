/*
 * Turns mouse and touch input into a per-frame state machine of Normal (press, hold, release,
 * click), Drag and Zoom, read through static properties. Logic must run once per frame before
 * those properties are read. It converts the mouse position to game-screen coordinates, then loops
 * so that a state change made in this frame is entered and processed in the same call. Entering
 * Normal clears the button history, and entering Zoom clears the pinch distances.
 */
using UnityEngine;

public static class Touch
{
    enum State
    {
        None,
        Normal,
        Drag,
        Zoom,
    }

    static State curState;
    /// <summary>
    /// Starts with Normal pending, so the first Logic runs Normal's reset.
    /// </summary>
    static State nextState = State.Normal;

    static bool lastDownStatus = false;
    static bool curDownStatus = false;
    static Vector2 lastPos;
    static bool isClick;

    static Vector2 dragDelta;

    static float lastZoomDis = 0f;
    static float curZoomDis = 0f;
    static float zoomDelta = 0f;

    public static Vector2 position;

    public static void Logic()
    {
		// Scales device pixels to the game's screen size and flips y, because the mouse origin is
		// bottom-left. At the bottom of the screen Input.mousePosition.y is 0, which gives
		// position.y equal to Game.screenHeight.
		position.x = Input.mousePosition.x * Game.screenWidth / Screen.width;
		position.y = (Screen.height - Input.mousePosition.y) * Game.screenHeight / Screen.height;
        
        // A click lasts for just the one frame in which the release is seen.
        isClick = false;
		// Repeats while a transition is pending. A hold that becomes a drag therefore computes its
		// first drag delta, the full distance from the press point, in the same frame.
		do
		{
			if(nextState != State.None)
			{
				curState = nextState;
				nextState = State.None;
				
				switch(curState)
				{
				case State.Normal:
					lastDownStatus = false;
					curDownStatus = false;
					break;
				case State.Zoom:
					lastZoomDis = 0f;
					curZoomDis = 0f;
					break;
				default:
					break;
				}
			}
			
			switch(curState)
			{
			case State.Normal:
			{
				float s = Input.GetAxis("Mouse ScrollWheel");
                if (s != 0f)
                {
                    // The scroll wheel enters Zoom directly with both distances set to 1, so
                    // IsZoom is true and ZoomDelta is 1.2 for a scroll up or 0.8 for a scroll
                    // down. The early return skips the loop. With no touches, the next frame's
                    // Zoom state hands control back to Normal, so a wheel zoom lasts one frame.
                    lastZoomDis = 1f;
                    curZoomDis = 1f;
                    zoomDelta = s > 0f ? 1.2f : 0.8f;
                    curState = State.Zoom;
                    return;
                }

				if(Input.touchCount >= 2)
				{
					nextState = State.Zoom;
					break;
				}

				lastDownStatus = curDownStatus;
				curDownStatus = Input.GetMouseButton(0);

				if(IsDown)
				{
					lastPos = position;
				}
				else if(IsHold)
				{
					Vector2 curPos = position;
                    // A held press that moves 8 game pixels or more from its press point becomes a
                    // drag.
                    if (Vector2.Distance(lastPos, curPos) >= 8) 
                    {
					    nextState = State.Drag;
                        break;
                    }
				}
				else if(IsUp)
				{
					isClick = true;
				}

				break;
			}
			case State.Drag:
			{
				if(Input.touchCount >= 2)
                {
					nextState = State.Zoom;
					break;
				}

				// Releasing ends the drag. Normal's entry clears the button history, so the
				// release that ends a drag is never reported as IsUp or a click.
				if(!Input.GetMouseButton(0))
                {
					nextState = State.Normal;
					break;
				}
				
				Vector2 curPos = position;
				dragDelta = curPos - lastPos;
				lastPos = curPos;

				break;
			}
			case State.Zoom:
			{
				// Zoom lasts until every touch lifts. With one finger left the distances are zero,
				// so IsZoom stays false.
				if(Input.touchCount == 0)
                {
					nextState = State.Normal;
					break;
				}

				if(Input.touchCount >= 2)
	            {
				    lastZoomDis = curZoomDis;
				    curZoomDis = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                    if (IsZoom)
                    {
                        // On the first two-finger frame lastZoomDis is 0, so IsZoom is false and
                        // zoomDelta keeps its old value. After that, fingers moving from 200 to
                        // 220 pixels apart give 1.1.
                        zoomDelta = curZoomDis / lastZoomDis;
                    }
                }
                else
                {
                    lastZoomDis = 0f;
                    curZoomDis = 0f;
                }
				
				break;
			}
			}
		
		} while(nextState != State.None);
    }

    /// <summary>
    /// Never reset, so it keeps its last value once zooming ends; IsZoom tells whether it is
    /// current.
    /// </summary>
    public static float ZoomDelta
    {
        get { return zoomDelta; }
    }

    public static Vector2 DragDelta
    {
        // Also not reset; it holds the last drag step after the drag ends.
        get { return dragDelta; }
    }

    public static bool IsNormal
    {
        get { return curState == State.Normal; }
    }

    public static bool IsZoom
    {
        // Both distances must be nonzero, which excludes the first pinch frame and single-touch
        // frames.
        get { return curState == State.Zoom && curZoomDis != 0f && lastZoomDis != 0f; }
    }

    public static bool IsDown
    {
        get { return curState == State.Normal && !lastDownStatus && curDownStatus; }
    }

    public static bool IsHold
    {
        // True throughout Drag, or in Normal while the button was down on both this frame and the
        // last.
        get { return curState == State.Drag || (curState == State.Normal && lastDownStatus && curDownStatus); }
    }

    public static bool IsDownOrHold
    {
        get { return IsDown || IsHold; }
    }

    public static bool IsDrag
    {
        get { return curState == State.Drag; }
    }

    public static bool IsUp
    {
        get { return curState == State.Normal && lastDownStatus && !curDownStatus; }
    }

    public static bool IsClick
    {
        get { return isClick; }
    }
}
