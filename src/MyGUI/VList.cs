/*
 * Draws a vertically scrolling list of fixed-height rows inside a rectangle, with touch dragging,
 * a decaying glide after a flick, a passing scroll thumb and hint arrows. Each OnGUI call updates
 * the drag state from GUITouch, moves and clamps the offset oy, and then calls the caller's row
 * delegate only for rows that overlap the visible area. The drag fields, the speed and oy persist
 * between calls, so one instance has to be reused every frame for the same list.
 */
using UnityEngine;

using Core;



namespace MyGUI
{

    /// <summary>

    /// 垂直列表，目前用于scrollview的实现

    /// </summary>

    public class VList

    {

        public delegate void OnGUI_Item<T>( bool enabled, Rect  clip, Rect itemRect, T  data);


        Timer    timer = new Timer(33);
        float    oyMin;


        /// <summary>
        /// Offset of the first row from the top of the area, kept in [oyMin, 0], so it is zero or
        /// negative and rows move up as it falls.
        /// </summary>
        public float    oy;

        /// <summary>

        /// 标记是否通过滚动条拖动

        /// </summary>

        bool    doDrag;

        float    doDragStartTime;

        float    doDragStartPos;

        float    drageSpeed;



        int     itemHeight;

        int     gap;



        GUIStyle    vsBarStyle;

        Texture2D   upArrow;

        Texture2D   downArrow;



        public VList( int itemHeight, int gap)
        {
            this.itemHeight = itemHeight;
            this.gap        = gap;

            vsBarStyle = new GUIStyle();
            vsBarStyle.normal.background = (Texture2D)Resources.Load("gui/scrollBar/vThumb", typeof(Texture2D));
            vsBarStyle.border = new RectOffset(0, 0, 4, 4);

            upArrow = (Texture2D)Resources.Load("gui/scrollBar/up", typeof(Texture2D));
            downArrow = (Texture2D)Resources.Load("gui/scrollBar/down", typeof(Texture2D));

            timer.Start();
        }



        /// <summary>

        /// 显示列

        /// </summary>

        /// <param name="r">剪裁区域</param>

        public void OnGUI<T>(bool enabled, Rect r, System.Collections.Generic.List<T> datas, OnGUI_Item<T> onGUI_Item, GUIStyle blankStyle)
        {
            //开始拖动
            if (enabled && ! doDrag && GUITouch.IsDown && r.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position)))
            {
                doDrag = true;
                doDragStartTime = Time.time;
                doDragStartPos = GUITouch.position.y;
                drageSpeed = 0;
            }



            //鼠标抬起

            if (doDrag && ! GUITouch.IsDownOrHold)
            {
                // Fling speed is the whole displacement scaled to one fixed step: 200 px in 0.2 s
                // with fixedDeltaTime 0.02 gives factor 0.1 and speed 20. Flings under 10, or
                // presses held 0.3 s or longer, end without a glide.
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



            //拖动，LIST跟随目动

            if (enabled && doDrag && GUITouch.IsDrag)
            {
                drageSpeed = GUITouch.DragDelta.y;
            }



            //惯性，滑行

            if (drageSpeed != 0)
            {
                if (doDrag)
                {
                    oy += drageSpeed;
                }

                else if (timer.Logic())
                {
                    // Glide steps run only when timer.Logic() returns true, and each keeps 85% of
                    // the speed, so a speed of 20 falls under the 0.05 cutoff after 37 steps.
                    oy += drageSpeed;

                    drageSpeed *= 0.85f;

                    if (Mathf.Abs(drageSpeed) < 0.05f)
                    {
                        drageSpeed = 0;
                    }
                }
            }



            // Gaps fall only between rows: 10 rows of 40 px with gap 4 give 436. An empty list
            // gives -gap, which makes oyMin 0.
            int totalDataHeight = ( itemHeight + gap) * datas.Count - gap;



            GUI2X.BeginGroup(r);

            // With r.height 200 and 436 px of content, oyMin is -236. Shorter content gives 0, so
            // the clamp pins oy at 0 and the list cannot scroll.
            oyMin = Mathf.Min(0, r.height - totalDataHeight);

            oy = Mathf.Clamp(oy, oyMin, 0);

            Rect clipRect = new Rect(0, 0, r.width, r.height);



            Rect itemRect = new Rect(0, oy, r.width, itemHeight);

            // Every row is walked so that itemRect advances, but only rows touching clipRect,
            // edges included, are drawn.
            foreach (T data in datas)
            {
                if (clipRect.IntersectsWith(itemRect))
                {
                    onGUI_Item( enabled, clipRect, itemRect, data);
                }

                itemRect.y = itemRect.yMax + gap;
            }



            // 竖向滚动条

            if (enabled && doDrag && GUITouch.IsDrag
                || drageSpeed != 0 )
            {
                if (totalDataHeight > r.height)
                {
                    // The visible fraction of the content is mapped onto r: with height 200,
                    // content 436 and oy -118, the thumb starts at about 54.1 and is about 91.7
                    // tall.
                    float y = -oy * r.height / totalDataHeight;

                    float height = r.height * r.height / totalDataHeight;



                    GUI2X.Box(new Rect(r.width - 6, y, 6, height), string.Empty, vsBarStyle);
                }
            }



            // 空白区域

            if (blankStyle != null)
            {
                itemRect.height = r.height - itemRect.y;

                GUI2X.Box(itemRect, string.Empty, blankStyle);
            }



            GUI2X.EndGroup();



            // 上来点提示箭头

            if (totalDataHeight > r.height)
            {
                // These are drawn after EndGroup, so positions add r.x and r.y. The up arrow shows
                // while rows are hidden above, the down arrow while rows are hidden below.
                if (oy < 0)
                {
                    GUI2X.DrawTexture(new Rect(r.x + ( r.width - 32) / 2, r.y, 32, 8), upArrow);
                }

                if (oy > oyMin)
                {
                    GUI2X.DrawTexture(new Rect(r.x + ( r.width - 32) / 2, r.yMax - 8, 32, 8), downArrow);
                }
            }
        }
    }
}
