/*
 * Extends the dialog window with left, centre and right text styles and a bottom bar of buttons
 * laid out from the right edge. OnGUI_Bottom places the bar by the size of client and returns the
 * label of the pressed button.
 */
using UnityEngine;



namespace MyGUI
{

    /// <summary>

    /// 带按钮

    /// 

    /// </summary>

    public class WindowUIEx : WindowUI

    {


        /// <summary>
        /// 底部高度
        /// </summary>
        protected const int bottomHeight = 38;


        protected GUIStyle   textStyleL;
        protected GUIStyle   textStyleM;
        protected GUIStyle   textStyleR;
        protected GUIStyle   bannerStyle = GUIStyles.bannerStyle;
        protected GUIStyle   frameStyle = GUIStyles.frameStyle;
        protected GUIStyle   lineStyle = GUIStyles.lineStyle;
        protected GUIStyle   blankStyle = GUIStyles.blankStyle;

        protected int buttonWidth = 80;


        public WindowUIEx()
        {
        }

        public WindowUIEx(Rect rect, string title) : base(rect, title)
        {
        }


        protected override void Init(Rect rect, string title)
        {
            base.Init(rect, title);

            textStyleL = new GUIStyle(GUIStyles.textFieldWhite);
            textStyleL.alignment = TextAnchor.MiddleLeft;
            textStyleL.clipping = TextClipping.Overflow;

            // The centre and right styles are copies of textStyleL, so they keep its colours and
            // overflow clipping and differ only in alignment.
            textStyleM = new GUIStyle(textStyleL);
            textStyleM.alignment = TextAnchor.MiddleCenter;

            textStyleR = new GUIStyle(textStyleL);
            textStyleR.alignment = TextAnchor.MiddleRight;
        }


        /// <summary>
        /// 
        /// 返回null表示没点击按钮
        /// </summary>
        protected string OnGUI_Bottom(string[] btns, bool[] btnEnableds, GUIStyle[] btnStyles)
        {
            // A 4 px line sits 34 px above the client bottom. The 26 px buttons start 4 px below
            // it and end exactly at the bottom.
            Rect br = new Rect (0, client.height - 26 - 4 - 4, client.width, 4);

            GUI2X.Box( br, string.Empty, lineStyle);



            br.width = buttonWidth;

            br.x = client.width;
            br.y = br.yMax + 4;
            br.height = 26;

            string ret = null;

            int len = btns.Length;
            // Buttons go right to left, starting with the last entry, each buttonWidth wide with 4
            // px gaps: for a width of 300 and two 80 px buttons, the last sits at x 220 and the
            // first at 136. btnEnableds, and btnStyles when given, must be at least as long as
            // btns.
            while (--len >= 0)
            {
                br.x -= br.width;

                string s = btns[len];

                GUI.enabled = btnEnableds[len];
                if (SoundButton.OnGUI(
                    br, s, 
                    btnStyles == null ? GUIStyles.button : btnStyles[len]))
                {
                    ret = s;
                }

                br.x -= 4;
            }

            GUI.enabled = true;

            // The blank box fills what is left on the left side, or the full width when btns is
            // empty.
            br.width = br.x;
            br.x = 0;
            GUI2X.Box( br, string.Empty, blankStyle);

            return ret;
        }


        protected string OnGUI_Bottom(string[] btns, bool[] btnEnableds)
        {
            return OnGUI_Bottom(btns, btnEnableds, null);
        }

    }
}
