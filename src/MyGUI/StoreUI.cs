/*
 * Lists the products offered by the native store, starts a purchase when one is tapped, and turns
 * a completed checkout into a server request that credits points. The static constructor hooks the
 * native success and failure events once for the type. The success path splits the reported item
 * and transaction IDs and calls AddPoint. AddPoint records the pending transaction in SaveData
 * before sending, and its handler removes the record on a non-error reply and sends the next saved
 * one, so Init can resend records left from an earlier run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    public class StoreUI : WindowUIEx
    {
        public delegate void Callback(Data.GameEventArgs e);

        private const string BTN_CLOSE = "Close";
        private const string BTN_SYNC = "Synchronize";
        private string[] btns = { BTN_CLOSE };

        VList list = new VList(40, 1);

        /// <summary>
        /// Icon cache by product ID; a missing resource loads as null and is cached as null, so it
        /// is not loaded again.
        /// </summary>
        private Dictionary<string, Texture2D> icons = new Dictionary<string, Texture2D>();

        List<PlayPhoneProduct> playPhoneProducts = new List<PlayPhoneProduct>();

        GUIStyle listItemStyle;

        //折扣图
        Texture2D rateImg;

        public StoreUI() : base(new Rect((Game.screenWidth - 200) >> 1, (Game.screenHeight - 278) >> 1, 200, 278), "Store")
        {
            listItemStyle = new GUIStyle(frameStyle);
            // A copy of frameStyle whose pressed state shows the selected frame.
            listItemStyle.active.background = Resources.Load("gui/window/frame_selected") as Texture2D;

            // Only rates of exactly 1.5 and 2 get a bonus image; any other rate, including 1 or
            // below, leaves rateImg null.
            if (GameData.gameData.envData.Params.AddPointRate > 1)
            {
                if (GameData.gameData.envData.Params.AddPointRate == 1.5)
                {
                    rateImg = Resources.Load("gui/store/img150") as Texture2D;
                }
                else if (GameData.gameData.envData.Params.AddPointRate == 2)
                {
                    rateImg = Resources.Load("gui/store/img200") as Texture2D;
                }
            }
            else
            {
                rateImg = null;
            }
            // The product list is fetched once, when the window is built.
            playPhoneProducts = NativeManager.PPGetVShopInfo();
        }

        /// <summary>
        /// Runs once for the type, before the first instance or static call, so the handlers stay
        /// attached whether or not a window is open.
        /// </summary>
        static StoreUI()
        {
            Game.OnRestStaticValue += new GlobalEventHandler(Game_OnRestStaticValue);
            NativeManager.onCheckoutVShopPackSuccess += new NativeManager.CheckoutVShopPackSuccessHandler(NativeManager_onCheckoutVShopPackSuccess);
            NativeManager.onCheckoutVShopPackFail += new NativeManager.CheckoutVShopPackFailHandler(NativeManager_onCheckoutVShopPackFail);
        }

        private static void Game_OnRestStaticValue()
        {
        }

        /// <summary>
        /// Resends the saved pending transaction, if any; each handled reply then moves on to the
        /// next saved one.
        /// </summary>
        public static void Init()
        {
            SaveData.StoreSaveData saveData = SaveData.saveData.GetStoreSave();
            if (saveData != null)
            {
                AddPoint(saveData.transactionId, saveData.itemID);
            }
        }

        protected override void OnWindow(bool enabled)
        {
            base.OnWindow(enabled);
            // The list fills the client area above the bottom bar.
            list.OnGUI(enabled, new Rect(0, 0, client.width, client.height - bottomHeight), playPhoneProducts, OnGUI_Item, blankStyle);

            #region 底部按钮
            switch (OnGUI_Bottom(btns, new bool[] { enabled, enabled }))
            {
                case BTN_CLOSE:
                    Close();
                    break;
            }
            #endregion
        }

        private Texture2D GetIcon(string id)
        {
            Texture2D icon;
            if (!icons.TryGetValue(id, out icon))
            {
                icon = Resources.Load("icon/consume/" + id) as Texture2D;
                icons.Add(id, icon);
            }
            return icon;
        }

        private void OnGUI_Item(bool enabled, Rect clip, Rect r, PlayPhoneProduct data)
        {
            GUI2X.BeginGroup(r);
            GUI.enabled = enabled;
            // A tap shows a waiting message and asks the native store for one unit of the product.
            if (SoundButton.OnGUI(new Rect(0, 0, r.width, r.height), string.Empty, listItemStyle))
            {
                MessageBox.Show("Processing Store Purchase...");
                NativeManager.PPPurchaseProduct(data.productIdentifier, 1);
            }

            GUI.enabled = true;
            Texture2D icon = GetIcon(data.productIdentifier);
            if (icon != null)
            {
                GUI2X.DrawTexture(new Rect(4, 4, 32, 32), icon);
            }

            if (rateImg != null)
            {
                // Drawn at x 100, over the right part of the row.
                GUI2X.DrawTexture(new Rect(100, 4, 73, 31), rateImg);
            }

            GUI2X.Label(new Rect(44, 4, r.width - 44, 16), data.title, textStyleL);
            // price is read as a count of hundredths; for example "199" shows "$ 1.99".
            GUI2X.Label(new Rect(44, 20, r.width - 44, 16), "$ " + (float.Parse(data.price) / 100), textStyleL);
            GUI2X.EndGroup();
        }

        private static void NativeManager_onCheckoutVShopPackFail(int code, string msg)
        {
            MessageBox.CloseAll();
            // A failure always clears the open messages, and the text is shown for any code other
            // than -999.
            if (code != -999)
            {
                MessageBox.Show(msg, null, null, "OK");
            }
        }

        /// <summary>
        /// Serial number of the latest AddPoint request; a chained AddPoint overwrites it, so only
        /// the newest request is matched.
        /// </summary>
        static string serialNo;

        /// <summary>
        /// 增加点数
        /// </summary>
        private static void AddPoint(string transactionId, string itemID)
        {
            Debug.Log("--------->itemID:" + itemID + "  " + transactionId);
            GameEventHandler handler = null;
            handler = (e) =>
            {
                if (e.serialNo == serialNo)
                {
                    // An "error" reply leaves the handler subscribed and the saved record in
                    // place.
                    if (e.code != "error")
                    {
                        int temPoint = 0;
                        try
                        {
                            // Reads AddPoint/Point from the reply; a missing element leaves
                            // temPoint at 0, and the waiting message is then just closed.
                            temPoint = XmlExtension.Int32Value(e.data.Element("AddPoint").Element("Point"));
                        }
                        catch (Exception) { }
                        if (temPoint == 0)
                        {
                            MessageBox.CloseAll();
                        }
                        else
                        {
                            MessageBox.Show("Purchase successfully, you will get " + temPoint + " C later.", null, null, "OK");
                        }

                        GameData.gameData.OnSendCmdReturn -= handler;
                        Debug.Log("充值成功" + e.code);
                        // The saved record is removed only after the server has answered, so an
                        // unanswered purchase stays saved for Init to resend.
                        SaveData.saveData.RemoveStoreSave(transactionId);

                        // Sends the next pending record, if one remains.
                        SaveData.StoreSaveData saveData = SaveData.saveData.GetStoreSave();
                        if (saveData != null)
                        {
                            AddPoint(saveData.transactionId, saveData.itemID);
                        }
                    }
                }
            };

            // Saved before sending, so the credit can be resent later if no reply arrives.
            SaveData.saveData.AddStoreSave(transactionId, itemID);
            GameData.gameData.OnSendCmdReturn += handler;
            // The transaction ID is sent with a fixed prefix and a quantity of 1.
            serialNo = GameData.gameData.SendCmd(Data.GameCmd.My_AddPoint, false, itemID, "playPhone" + transactionId, 1);
        }

        private static void NativeManager_onCheckoutVShopPackSuccess(string args)
        {
            // Expects "itemID|||transactionId"; empty parts are dropped, so anything other than
            // two non-empty parts shows a format error.
            string[] ary = args.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
            if (ary != null && ary.Length == 2)
            {
                string itemID = ary[0];

                string transactionId = ary[1];

                ///增加点数
                AddPoint(transactionId, itemID);
            }
            else
            {
                MessageBox.Show("Data format error", null, null, "OK");
            }
        }
    }
}
