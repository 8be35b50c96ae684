/*
 * Keeps a stack of popup windows with index 0 on top and draws them every frame. Drawing stops at
 * the first shown mono window, so windows behind it are not drawn. Any window whose OnGUI reports
 * it has closed is removed.
 */
using System.Collections.Generic;

using UnityEngine;

using MyGUI;



/// <summary>

/// WindowUI popup window manager.

/// </summary>

public class PopupManager

{

    public List<WindowUI>   popupWindows = new List<WindowUI>();



    // ---------



    public int              Count
    {
        get
        {
            return popupWindows.Count;
        }
    }



    public void             AddPopup(WindowUI win)
    {
        int index = popupWindows.IndexOf(win);
        if (index >= 0)
        {
            popupWindows.RemoveAt(index);
        }
        // Re-adding a window moves it to the top rather than duplicating it.
        popupWindows.Insert(0, win);
    }



    public void             Remove(WindowUI win)
    {
        popupWindows.Remove(win);
    }



    public void OnGUI(bool enabled)
    {
        //计算独占窗口的最大索引
        if (popupWindows.Count > 0)
        {
            // monoIndex ends one past the first shown mono window, or at Count if there is none.
            // With four windows and a mono one at index 2, it is 3, so windows 2, 1 and then 0 are
            // drawn and window 3 is skipped.
            int monoIndex = 0;
            WindowUI window = null;
            for (int i = 0; i < popupWindows.Count;i++ )
            {
                monoIndex++;
                window = popupWindows[i];
                if (window.mono && window.IsShown)
                {
                    break;
                }
            }

            if(monoIndex > 1)
            {
                GUI.enabled = false;
            }
            // Walking downward draws lower indices later, on top. RemoveAt(i) leaves the lower
            // indices unchanged. Only index 0 receives the caller's enabled flag.
            for (int i = monoIndex; --i >= 1; )
            {
                window = popupWindows[i];
                GUI.enabled = true;                
                if (window.OnGUI(false))
                {
                    popupWindows.RemoveAt(i);
                }
            }
            window = popupWindows[0];
            GUI.enabled = true;
            if (window.OnGUI(enabled))
            {
                popupWindows.RemoveAt(0);
            }
        }
    }



    public void Clear()
    {
        popupWindows.Clear();
    }


}
