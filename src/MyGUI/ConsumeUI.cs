/*
 * Shows a cost confirmation dialog for a point-consuming game function: it looks up the function's
 * record, works out the point cost, fills placeholders in its description and, on OK, sends the
 * function-use request. The three constructors differ only in whether they take description
 * replacements or a start time and duration, and each calls Init, which runs CalPoint before
 * building the text. CalPoint also sets enough, which decides whether OK is offered. The reply
 * that matches the sent request is passed to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MyGUI
{
    /// <summary>
    /// 费用消耗框
    /// </summary>
    public class ConsumeUI : WindowUI
    {
        public delegate void Callback(Data.GameEventArgs e);

        private const string BTN_PURCHASE = "Purchase";
        private const string BTN_OK = "OK";
        private const string BTN_CANCEL = "Cancel";
        /// <summary>
        /// Button set used when the player has enough points; btns2 drops OK, leaving only Purchase
        /// and Cancel.
        /// </summary>
        private string[] btns = { BTN_PURCHASE, BTN_OK, BTN_CANCEL };
        private string[] btns2 = { BTN_PURCHASE, BTN_CANCEL };

        private GUIStyle textStyle;
        private object[] args;
        private Callback callback;

        /// <summary>
        /// Serial number of the sent request, matched in gameData_OnSendCmdReturn.
        /// </summary>
        private string serialNo;
        private bool enough;

        /// <summary>
        /// 消费对像
        /// </summary>
        private Data.Classes.PointFuncData pointFuncData;
        /// <summary>
        /// 将要消耗
        /// </summary>
        private int point;

        /// <summary>
        /// 按总时间计算后的消费点
        /// </summary>
        private int totalPoint;
        /// <summary>
        /// 流逝的时间（小时）
        /// </summary>
        private int elapsedTime;

        string content;

        /// <summary>
        /// Centers a 240 by 160 window by halving the free space; for example screen width 480
        /// gives x = 240 &gt;&gt; 1 = 120.
        /// </summary>
        public ConsumeUI(Data.Classes.PointFuncData.FuncIDs id, Dictionary<string, string> replArgs, Callback callback, params object[] args) : base(new Rect((Game.screenWidth - 240) >> 1, (Game.screenHeight - 160) >> 1, 240, 160), "Consume")
        {
            // With no start time given, the elapsed hours of timed functions are measured from
            // now.
            DateTime time = DateTime.Now;
            Init(id, ref time, 0, replArgs, callback, args);
        }

        public ConsumeUI(Data.Classes.PointFuncData.FuncIDs id, Callback callback, params object[] args) : base(new Rect((Game.screenWidth - 240) >> 1, (Game.screenHeight - 160) >> 1, 240, 160), "Consume")
        {
            DateTime time = DateTime.Now;
            Init(id, ref time, 0, null, callback, args);
        }

        public ConsumeUI(Data.Classes.PointFuncData.FuncIDs id, DateTime startTime, int timeLong, Callback callback, params object[] args) : base(new Rect((Game.screenWidth - 240) >> 1, (Game.screenHeight - 160) >> 1, 240, 160), "Consume")
        {
            Init(id, ref startTime, timeLong, null, callback, args);
        }

        private void Init(Data.Classes.PointFuncData.FuncIDs id, ref DateTime startTime, int timeLong, Dictionary<string, string> replArgs, Callback callback, object[] args)
        {
            textStyle = new GUIStyle();
            textStyle.normal.textColor = Color.white;
            textStyle.alignment = TextAnchor.MiddleLeft;
            textStyle.wordWrap = true;

            // An unknown ID logs a warning and closes the window before args, callback and content
            // are set.
            if (!Data.GameData.gameData.envData.PointFuncs.TryGetValue(id, out pointFuncData))
            {
                Debug.LogWarning(id + "的消费项目不存在");
                Close();
                return;
            }
            this.args = args;
            this.callback = callback;
            CalPoint(ref startTime, timeLong);

            content = pointFuncData.Desc;
            if (replArgs != null)
            {
                foreach (var e in replArgs)
                {
                    // Caller replacements run first, so a {point} supplied by the caller wins over
                    // the computed one below.
                    content = content.Replace(e.Key, e.Value);
                }
            }
            //点数可能是0
            content = content.Replace("{point}", point.ToString());
            // {total} and {off} are filled only when the total is positive, which also keeps the
            // division from dividing by zero; for example point 15 of total 20 gives ceil(100 *
            // 0.25) = 25.
            if (totalPoint > 0)
            {
                content = content.Replace("{total}", totalPoint.ToString());
                content = content.Replace("{off}", Mathf.CeilToInt(100f * (1f - (float)point / totalPoint)).ToString());
            }
        }

        protected override void OnWindow(bool enabled)
        {
            base.OnWindow(enabled);
            string[] btns = this.enough ? this.btns : this.btns2;

            string choose = null;
            int buttonW = 64;
            int buttonH = 26;

            GUI2X.Label(new Rect(0, 0, client.width, client.height - buttonH - 8), content, textStyle);


            // Equal gaps at both ends and between buttons; for example client width 224 with three
            // 64-wide buttons gives (224 - 192) / 4 = 8.
            int spacing = (int)((client.width - (buttonW * btns.Length)) / (btns.Length + 1));
            int x = spacing;
            int y = (int)(client.height - buttonH);
            for (int i = 0; i < btns.Length; i++)
            {
                if (SoundButton.OnGUI(new Rect(x, y, buttonW, buttonH), btns[i], GUIStyles.button))
                {
                    choose = btns[i];
                }
                x += (spacing + buttonW);
            }

            if (choose != null)
            {
                switch (choose)
                {
                    case BTN_OK:
                        // While the command lock is held, OK sends nothing, but the window still
                        // closes below.
                        if (!Data.GameData.gameData.cmdLock)
                        {
                            // The handler unsubscribes itself when the matching reply arrives, so
                            // the callback runs after this window has closed.
                            Data.GameData.gameData.OnSendCmdReturn += new Data.GameEventHandler(gameData_OnSendCmdReturn);
                            // Arguments go in this order: function ID, the caller's args, then the
                            // elapsed hours.
                            List<object> tempArgs = new List<object>();
                            tempArgs.Add(pointFuncData.FuncID);
                            tempArgs.AddRange(args);
                            tempArgs.Add(elapsedTime);
                            serialNo = Data.GameData.gameData.SendCmd(Data.GameCmd.My_FuncUse, true, tempArgs.ToArray());
                        }
                        break;
                    case BTN_PURCHASE:
                        new StoreUI().AddToPopup();
                        break;
                }
                choose = null;

                // Every button press closes the dialog, including Purchase, which opens the store
                // first.
                Close();
            }
        }

        /// <summary>
        /// 计算消费的点
        /// </summary>
        private void CalPoint(ref DateTime startTime, int timeLong)
        {
            switch (pointFuncData.FuncID)
            {
                case Data.Classes.PointFuncData.FuncIDs.Build_Complete:
                case Data.Classes.PointFuncData.FuncIDs.Unit_Complete:
                case Data.Classes.PointFuncData.FuncIDs.Tech_Complete:
                    // Duration in seconds rounded up to whole hours; for example 5400 gives 2.
                    int longHour = Mathf.CeilToInt(timeLong / 3600f);
                    // Whole hours since startTime by server time, rounded down.
                    elapsedTime = Mathf.FloorToInt((float)(Data.GameData.gameData.ServerTime - startTime).TotalHours);
                    // The total is twice the hourly rate over the full duration, and the cost is
                    // rate * (duration hours + elapsed hours); for example rate 5, 2 hours and 1
                    // elapsed give total 20 and point 15.
                    totalPoint = pointFuncData.Point * longHour * 2;
                    point = pointFuncData.Point * (longHour + elapsedTime);
                    Debug.Log(timeLong + ", " + longHour + ", " + elapsedTime + ", " + totalPoint + ", " + point);
                    break;
                default:
                    // Other functions cost the flat point value.
                    point = pointFuncData.Point;
                    break;
            }
            // The cost counts as covered when it is at most the user's points, a cost of 0
            // included.
            this.enough = point <= Data.GameData.gameData.userData.Point;
        }

        private void gameData_OnSendCmdReturn(Data.GameEventArgs e)
        {
            // Replies to other requests are ignored.
            if (serialNo == e.serialNo)
            {
                // Removing with a new delegate for the same method works because delegate equality
                // compares target and method.
                Data.GameData.gameData.OnSendCmdReturn -= new Data.GameEventHandler(gameData_OnSendCmdReturn);
                if (callback != null)
                    callback(e);
            }
        }
    }
}
