/*
 * Draws a menu toggle in the bottom-right corner that, when switched on, slides four item buttons
 * up from behind it and makes them clickable. OnGUI runs once per GUI pass and applies any pending
 * state first. It then draws the items according to that state, draws the toggle, and finally
 * schedules a transition whenever the toggle's value disagrees with the state. The transition
 * methods move each item rectangle by frame time, and they request Show or Hide once every item
 * has reached its target. Clicking an item reports it through the callback and clears selected,
 * which starts hiding.
 */
using System;
using UnityEngine;

namespace SystemUI
{
    public class SystemMenu
    {
        public enum MenuItems
        {
            Option,
            Items,
            Compose,
            Rank
        }

        public enum State
        {
            None,
            Hide,
            TransToShow,
            Show,
            TransToHide,
        }

        public delegate void Callback(MenuItems item);

        /// <summary>
        /// Pending state applied at the start of the next OnGUI. It begins as Hide, so the first
        /// pass enters Hide, and None means nothing is pending.
        /// </summary>
        private State nextState = State.Hide;
        private State curState;

        /// <summary>
        /// Indexed by MenuItems value. Each y moves between rect.y, where the item is hidden behind
        /// the toggle, and 32 pixels per step above it.
        /// </summary>
        private Rect[] itemRects = new Rect[4];

        private GUIStyle menuBtnStyle;
        private GUIStyle[] itemStyles = new GUIStyle[4];

        public Rect rect;
        private bool selected;

        public SystemMenu()
        {
            // A 36×36 toggle kept 2 pixels from the right and bottom edges of the game's screen
            // size.
            rect = new Rect(Game.screenWidth - 36 - 2, Game.screenHeight - 36 - 2, 36, 36);
            for (int i = itemRects.Length - 1; i >= 0; --i)
            {
                // Every item starts at the toggle's y, stacked behind it, 100 wide and
                // right-aligned with a 1-pixel margin.
                itemRects[i] = new Rect(Game.screenWidth - 100 - 1, rect.y, 100, 26);

                GUIStyle style = itemStyles[i] = new GUIStyle();

                string name = ((MenuItems)i).ToString();
                // The enum name with its first letter lowercased picks the textures, e.g. Option
                // loads "gui/button/option" and "gui/button/option_down".
                name = name[0].ToString().ToLower() + name.Substring(1);

                style.normal.background = GUI2X.Load("gui/button/" + name);
                style.active.background = GUI2X.Load("gui/button/" + name + "_down");

                style.normal.textColor = Color.white;
                style.active.textColor = Color.white;

                style.alignment = TextAnchor.MiddleCenter;
                style.padding = GUI2X.GetRectOffset(new RectOffset(30, 2, 0, 0));
                style.border = GUI2X.GetRectOffset(new RectOffset(38, 16, 0, 0));
                style.overflow = GUI2X.GetRectOffset(new RectOffset(4, 1, 3, 3));
            }

            menuBtnStyle = new GUIStyle();
            menuBtnStyle.normal.background = (Texture2D)Resources.Load("gui/button/menu", typeof(Texture2D));
            menuBtnStyle.onNormal.background = (Texture2D)Resources.Load("gui/button/menu_down", typeof(Texture2D));
            menuBtnStyle.overflow = new RectOffset(4, 3, 4, 2);
        }

        /// <summary>
        /// While the menu is selected, the hit area becomes the whole item column: from 4 × 32 =
        /// 128 pixels above the toggle down to its bottom edge, 100 wide. Otherwise only the toggle
        /// counts.
        /// </summary>
        public bool IsOver(Vector2 pos)
        {
            if (selected)
            {
                const int dis = 32;
                float y = rect.y - itemRects.Length * dis;

                Rect iRect = new Rect(Game.screenWidth - 100 - 1,
                    y,
                    100,
                    rect.yMax - y);

                return iRect.Contains(pos);
            }
            return rect.Contains(pos);
        }

        public void OnGUI(bool enabled, Callback callBack)
        {
            // Taking the pending state here means a change requested during drawing, including
            // Show or Hide from a finished transition, only takes effect on the next call.
            if (nextState != State.None)
            {
                curState = nextState;
                nextState = State.None;
            }

            switch (curState)
            {
                case State.TransToShow:
                    TransToShow_Render();
                    break;
                case State.TransToHide:
                    TransToHide_Render();
                    break;
                case State.Show:
                    RenderMenu(enabled, callBack);
                    break;
                default:
                    break;
            }

            GUI.enabled = enabled;

            selected = MyGUI.SoundToggle.OnGUI(rect, selected, string.Empty, menuBtnStyle);

            GUI.enabled = true;

            // Items are drawn before the toggle, so a state change caused by the toggle's new
            // value is rendered one pass later.
            if (selected && curState != State.Show
                    && curState != State.TransToShow)
            {
                nextState = State.TransToShow;
            }

            // This also catches selected being cleared by an item click earlier in the same pass,
            // which sends Show into TransToHide.
            if (!selected && curState != State.Hide
                   && curState != State.TransToHide)
            {
                nextState = State.TransToHide;
            }

        }

        private void TransToHide_Render()
        {
            bool finish = true;
            for (int i = itemRects.Length - 1; i >= 0; --i)
            {
                if (itemRects[i].y < rect.y)
                {
                    // Items move at 500 pixels per second scaled by (4 − i)/4. Item 0 travels 128
                    // pixels at 500/s and item 3 travels 32 at 125/s, so both need about 0.256 s
                    // and all arrive together.
                    itemRects[i].y += Time.deltaTime * 500 * (itemRects.Length - i) / itemRects.Length;
                }

                // Snaps any overshoot onto the target; an item still short of it keeps finish
                // false for another pass.
                if (itemRects[i].y >= rect.y)
                {
                    itemRects[i].y = rect.y;
                }
                else
                {
                    finish = false;
                }
            }

            if (finish)
            {
                nextState = State.Hide;
            }

            // Items are drawn disabled and without a callback while moving, so they cannot be
            // clicked mid-animation.
            RenderMenu(false, null);
        }

        private void TransToShow_Render()
        {
            bool finish = true;
            for (int i = itemRects.Length - 1; i >= 0; --i)
            {
                const int dis = 32;
                // Targets stack upward from the toggle: item 3 sits 32 pixels above it and item 0
                // sits 128 above.
                float y = rect.y - dis * (itemRects.Length - i);

                if (itemRects[i].y > y)
                {
                    itemRects[i].y -= Time.deltaTime * 500 * (itemRects.Length - i) / itemRects.Length;
                }

                if (itemRects[i].y <= y)
                {
                    itemRects[i].y = y;
                }
                else
                {
                    finish = false;
                }
            }

            if (finish)
            {
                nextState = State.Show;
            }

            RenderMenu(false, null);
        }

        private void RenderMenu(bool enabled, Callback callBack)
        {
            GUI.enabled = enabled;
            for (int i = itemRects.Length - 1; i >= 0; --i)
            {
                if (MyGUI.SoundButton.OnGUI(itemRects[i], ((MenuItems)i).ToString(), itemStyles[i]))
                {
                    if (callBack != null)
                        callBack((MenuItems)i);
                    // Clearing selected here passes false to the toggle drawn next in the same
                    // OnGUI, which closes the menu after any click.
                    selected = false;
                }
            }
            GUI.enabled = true;
        }
    }
}
