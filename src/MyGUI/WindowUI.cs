/*
 * Draws a titled dialog window with a shadow and a vertical zoom animation on open and close, run
 * by a small state machine that subclasses hook into. Requests such as Close only set nextState,
 * and the next OnGUI call makes it current and runs the matching hook, so state changes take
 * effect one call late. Each OnGUI draws the shadow, the background group, the title and the
 * client area through OnGUIStart, OnWindow and OnGUIEnd. It returns true once the window has
 * closed, so its owner can drop it. The background and shadow styles are static and shared by all
 * windows.
 */
using UnityEngine;



namespace MyGUI
{

    /// <summary>

    /// 对话框窗口.

    /// 

    /// 自带一个标题栏

    /// 

    /// </summary>

    public class WindowUI

    {

        static public GUIStyle  bg;

        static public GUIStyle  shadow;



        public GUIStyle         titleStyle;


        protected State         curState;
        /// <summary>
        /// Pending transition, applied at the start of the next OnGUI. It starts at Showing, so the
        /// first draw begins the opening animation; None means no change.
        /// </summary>
        protected State         nextState = State.Showing;
        /// <summary>
        /// Vertical scale of the window, from 0 to 1. It starts at 0, so a new window opens from a
        /// flat line.
        /// </summary>
        float                   zoom;

        public enum State
        {
            None,
            Showing,
            Show,

            Closing,
            Close,
        }



        public Rect     rect;

        public Rect     client;

        public string   title;



        protected float lastTime;


        /// <summary>
        /// 独占模式，独占模式会屏蔽其它的窗体操作
        /// </summary>
        public bool     mono;



        /// <summary>
        /// This constructor skips Init, leaving rect, client and titleStyle unset, so a subclass
        /// using it must call Init before the first OnGUI.
        /// </summary>
        public WindowUI()
        {
        }

        public WindowUI(Rect rect, string title)
        {
            Init(rect, title);
        }



        // ---------



        public bool     IsClosingOrClosed
        {

            get
            {
                return curState == State.Closing || curState == State.Close;
            }
        }



        public bool     IsShowing
        {
            get
            {
                return curState == State.Showing;
            }
        }



        public bool     IsShown
        {
            get
            {
                return curState == State.Show;
            }
        }



        // ---------



        // 加入到弹出窗口,将会显示在最上面
        // 如要自定义显示位置请自己管理
        // 供有层次关系的窗口弹出用
        public void     AddToPopup()
        {
            Game.game.popupManager.AddPopup(this);
        }



        protected virtual void Init(Rect rect, string title)
        {
            this.title = title;

            ResetRect(rect);



            titleStyle = new GUIStyle();
            titleStyle.normal.textColor = Color.black;
            titleStyle.alignment = TextAnchor.MiddleLeft;
            titleStyle.clipping = TextClipping.Overflow;
            titleStyle.normal.textColor = new Color(241f / 256, 147f / 256, 77f / 256);



            if (bg == null)
            {
                bg = new GUIStyle();
                bg.normal.background = GUI2X.Load("gui/window/bg");
                bg.border = GUI2X.GetRectOffset(new RectOffset(170, 4, 22, 4));
            }



            if (shadow == null)
            {
                shadow = new GUIStyle();
                shadow.normal.background = (Texture2D)Resources.Load("gui/window/shadow", typeof(Texture2D));
                shadow.border = new RectOffset(10, 10, 10, 10);
                shadow.overflow = new RectOffset(8, 8, 8, 8);

            }
        }



        // 重设大小和位置
        protected void ResetRect(Rect rect)
        {
            this.rect = rect;
            // The client area is inset 8 px at the sides and bottom and 28 px at the top for the
            // title: a 300x200 window gives (8, 28, 284, 164).
            client = new Rect(8f, 28f, rect.width - 16f, rect.height - 28f - 8f);
        }


        protected virtual bool OnGUI(bool enabled, GUIStyle bg, GUIStyle shadow)
        {
            if (nextState != State.None)
            {
                curState = nextState;
                nextState = State.None;
                switch (curState)
                {
                    case State.Show:
                        OnShow();
                        break;
                    case State.Showing:
                    case State.Closing:
                        // Resetting lastTime makes the first animation step add nothing, so zoom
                        // only starts changing on the following call.
                        lastTime = Time.time;
                        break;
                    case State.Close:
                        OnClosed();
                        break;
                    default:
                        break;
                }
            }

            switch (curState)
            {
                case State.Showing:
                    enabled = false;
                    if (zoom < 1.0f)
                    {
                        // Zoom changes by 8 per second, so a full open or close takes 0.125 s, and
                        // input stays disabled while it runs.
                        zoom += (Time.time - lastTime) * 8;
                        lastTime = Time.time;
                    }
                    if (zoom >= 1.0f)
                    {
                        zoom = 1.0f;
                        nextState = State.Show;
                    }
                    break;
                case State.Closing:
                    enabled = false;
                    if (zoom > 0)
                    {
                        zoom -= (Time.time - lastTime) * 8;
                        lastTime = Time.time;
                    }
                    if (zoom <= 0.0f)
                    {
                        zoom = 0;
                        nextState = State.Close;
                    }
                    break;
                default:
                    break;
            }

            Rect rectInner = rect;
            Rect clientRect = client;
            Rect clientClip = client;
            if (zoom != 1.0f)
            {
                // Only the height is scaled, about the original centre. With rect.y 100, height
                // 200, client height 164 and zoom 0.5, rectInner is 100 tall at y 150 and
                // clientClip is 64 tall. clientRect.y becomes -50, which keeps the content centred
                // inside the clip.
                rectInner.height = rect.height * zoom;
                rectInner.y = rect.y + (rect.height / 2) - (rectInner.height / 2);
                clientClip.height = rectInner.height - (rect.height - client.height);

                clientRect.x = 0;
                clientRect.y = (clientClip.height - clientRect.height) / 2;
            }

            // shadow
            GUI2X.Box(rectInner, string.Empty, shadow);

            GUI2X.BeginGroup(rectInner, bg);
            OnGUIStart(enabled);

            //画title
            GUI2X.Label(new Rect(8, 0, 140, 20), title,
            titleStyle);


            if (zoom != 1.0f)
            {
                GUI2X.BeginGroup(clientClip);
                GUI2X.BeginGroup(clientRect);
                OnWindow(enabled);
                GUI2X.EndGroup();
                GUI2X.EndGroup();
            }
            else
            {
                GUI2X.BeginGroup(clientRect);
                OnWindow(enabled);
                GUI2X.EndGroup();
            }

            OnGUIEnd(enabled);
            GUI2X.EndGroup();

            // Leaves GUI.enabled on for whatever draws next, regardless of what the hooks set.
            GUI.enabled = true;
            // True from the call that enters Close onward, because curState stays Close; OnClosed
            // runs only on that first call.
            return curState == State.Close;
        }



        public virtual bool     OnGUI(bool enabled)
        {
            return OnGUI(enabled, WindowUI.bg, WindowUI.shadow);
        }



        // ---------



        // 窗体显示
        protected virtual void OnShow()
        {
        }

        protected virtual void OnGUIStart(bool enabled)
        {
        }

        protected virtual void OnGUIEnd(bool enabled)
        {
        }

        protected virtual void OnWindow(bool enabled)
        {
        }

        protected virtual void OnClosed()
        {
        }



        // ---------



        // 关闭窗口
        public virtual void Close()
        {
            if (!IsClosingOrClosed)
            {
                // Ignored once closing has begun. If called during Showing, closing starts from
                // the current zoom.
                nextState = State.Closing;
            }
        }


    }
}
