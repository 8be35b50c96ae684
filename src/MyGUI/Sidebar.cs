using UnityEngine;

namespace MyGUI
{
    /// <summary>
    /// A panel of the city scene that slides in from the left edge (TransToShow) and out again
    /// (Close). OnGUI returns true once it has slid out, so the scene can drop it.
    /// </summary>
    public abstract class Sidebar
    {
        private enum State
        {
            Hide,
            TransToShow,
            Show,
            TransToHide,
        }

        public Rect rect;
        protected UIResult.Callback callback;
        private State state = State.Hide;

        protected Sidebar()
        {
            rect = new Rect(-160, 0, 160, Game.screenHeight);
        }

        public void TransToShow()
        {
            state = State.TransToShow;
        }

        public void Close()
        {
            if (state != State.Hide)
            {
                state = State.TransToHide;
            }
        }

        public bool OnGUI(bool enabled)
        {
            // Slides 800 units a second; the panel takes input only when fully shown.
            switch (state)
            {
                case State.TransToShow:
                    rect.x = Mathf.Min(0, rect.x + Time.deltaTime * 800);
                    if (rect.x >= 0)
                    {
                        state = State.Show;
                    }
                    break;
                case State.TransToHide:
                    rect.x = Mathf.Max(-rect.width, rect.x - Time.deltaTime * 800);
                    if (rect.x <= -rect.width)
                    {
                        state = State.Hide;
                        return true;
                    }
                    break;
                case State.Hide:
                    return true;
            }

            GUI2X.BeginGroup(rect, GUIStyles.frameStyle);
            GUI.enabled = enabled && state == State.Show;
            OnSidebar(new Rect(6, 6, rect.width - 12, rect.height - 12));
            GUI.enabled = enabled && state == State.Show;
            if (SoundButton.OnGUI(new Rect(6, rect.height - 32, rect.width - 12, 26), "Close", GUIStyles.button))
            {
                Done();
            }
            GUI.enabled = true;
            GUI2X.EndGroup();
            return false;
        }

        /// <summary>
        /// Draws the panel's content inside client (the panel's own coordinates).
        /// </summary>
        protected abstract void OnSidebar(Rect client);

        /// <summary>
        /// Tells the scene the panel is done; the scene closes it.
        /// </summary>
        protected void Done()
        {
            if (callback != null)
            {
                callback(new UIResult(UIResult.CMD.Close));
            }
        }
    }
}
