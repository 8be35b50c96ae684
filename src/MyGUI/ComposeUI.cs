/*
 * Lets the player pick a hero level, lists the craftable equipment for the player's race at that
 * level, shows the picked formula's materials and gold cost, and sends a compose or replenish
 * request. OnShow prepares the list style and calls ChangeLv, which refills and sorts the equips
 * list and clears the selection. OnWindow draws the level column, the formula list and the
 * materials panel each frame. Update sets the moneyEnough and materialEnough flags when a formula
 * is picked and whenever the timer fires, and those flags together with the selection decide which
 * bottom buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data;
using Data.Classes;

namespace MyGUI
{
    public class ComposeUI : WindowUIEx
    {
        /// <summary>
        /// Each value equals the hero level it filters on: ChangeLv casts it to int and compares it
        /// with EquipData.HeroLevel. Lv0 is the default of selectedLv, so the first
        /// ChangeLv(Level.Lv1) differs from it and fills the list.
        /// </summary>
        private enum Level
        {
            Lv0 = 0,
            Lv1 = 1,
            Lv10 = 10,
            Lv20 = 20,
            Lv30 = 30,
            Lv40 = 40,
        }

        private const string BTN_REPLENISH = "Replenish";
        private const string BTN_COMPOSE = "Compose";
        private const string BTN_CLOSE = "Close";

        private Level selectedLv;
        /// <summary>
        /// Entries of the left-hand level column, drawn in this order; Lv0 is not offered.
        /// </summary>
        private List<Level> lvs = new List<Level>() { Level.Lv1, Level.Lv10, Level.Lv20, Level.Lv30, Level.Lv40 };
        private VList lvList = new VList(26, 4);

        public EquipIcon equipIcon = new EquipIcon();

        private List<EquipData> equips = new List<EquipData>();
        private VList list = new VList(40, 1);

        /// <summary>
        /// Formula shown in the materials panel; null until the player picks one and reset to null
        /// on each level change, which disables Replenish and Compose.
        /// </summary>
        private EquipData selectedEquip;

        private string[] btns = new string[] { BTN_REPLENISH, BTN_COMPOSE, BTN_CLOSE };

        private GUIStyle listItemStyle;

        private EquipLabel equipLabel = new EquipLabel();

        /// <summary>
        /// Cached results of Update, so a change in gold or stock shows up only on the next timer
        /// tick or selection.
        /// </summary>
        private bool moneyEnough;
        private bool materialEnough;

        /// <summary>
        /// Throttles the Update call made from OnWindow; it is started once in the constructor.
        /// </summary>
        private Core.Timer timer = new Core.Timer(500);

        public ComposeUI() : base(new Rect(0, 0, Game.screenWidth, Game.screenHeight), "Compose")
        {
            timer.Start();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // A copy of frameStyle, so changing its onNormal background, which the toggle uses for
            // the selected item, leaves the shared frame style alone.
            listItemStyle = new GUIStyle(frameStyle);
            listItemStyle.onNormal.background = Resources.Load("gui/window/frame_selected") as Texture2D;
            // ChangeLv returns early on an unchanged level, so if the window was last left on Lv1
            // the old list and selection are kept; any other level is switched back to Lv1.
            ChangeLv(Level.Lv1);
        }

        private void ChangeLv(Level lv)
        {
            // Clicking the level that is already selected skips the rebuild, so the current
            // selection survives.
            if (lv != selectedLv)
            {
                selectedLv = lv;
                int heroLevel = (int)lv;
                equips.Clear();
                selectedEquip = null;
                foreach (var e in GameData.gameData.envData.EquipRes.Values)
                {
                    // Keeps only entries that have a formula (Rel), match the player's race and
                    // have exactly this hero level; for example Lv10 keeps items whose HeroLevel
                    // is 10.
                    if (e.Rel != null && e.Class == GameData.gameData.userData.Race && e.HeroLevel == heroLevel)
                    {
                        equips.Add(e);
                    }
                }
                // Sorts ascending by hero level, then quality, then ResID; all kept items share
                // one hero level, so in practice the order is quality then ResID.
                equips.Sort((EquipData x, EquipData y) =>
                {
                    if (x.HeroLevel != y.HeroLevel)
                    { return x.HeroLevel - y.HeroLevel; }
                    else if (x.Quality != y.Quality)
                    { return x.Quality - y.Quality; }
                    else
                    { return x.ResID - y.ResID; }
                });
            }
        }

        protected override void OnWindow(bool enabled)
        {
            base.OnWindow(enabled);
            Rect r = new Rect(0, 0, 70, 20);
            r.y = 0;
            r.width = 168;
            // The 168-wide right banner sits flush with the client's right edge, above the formula
            // list later drawn at the same x and width.
            r.x = client.width - r.width;
            r.height = 20;
            GUI2X.BeginGroup(r, bannerStyle);
            {
                Rect rr = new Rect(0, 0, r.width, r.height);
                GUI2X.Label(rr, "Formulas", textStyleM);
            }
            GUI2X.EndGroup();

            r.x = 74;
            // The middle banner starts after the 70-wide level column plus a 4 gap and ends 4
            // before the right banner; for example client width 480 gives 480 - 74 - 168 - 4 =
            // 234.
            r.width = client.width - r.x - r.width - 4;
            GUI2X.BeginGroup(r, bannerStyle);
            {
                Rect rr = new Rect(0, 0, r.width, r.height);
                GUI2X.Label(rr, "Materials", textStyleM);
            }
            GUI2X.EndGroup();


            r.x = 0;
            r.y = 0;
            r.width = 70;
            // The level column runs from the top down to the bottom button bar.
            r.height = client.height - bottomHeight - r.y;
            lvList.OnGUI(enabled, r, lvs, (bool enabled2, Rect clip, Rect r1, Level data) =>
            {
                GUI.enabled = enabled2;
                // The toggle has no text, and the level label is drawn over it afterwards; a click
                // calls ChangeLv, which ignores the level already selected.
                if (SoundToggle.OnGUI(r1, data == selectedLv, string.Empty, GUIStyles.button))
                { ChangeLv(data); }
                // Restores GUI.enabled so the label and later controls are not greyed out when the
                // list is disabled.
                GUI.enabled = true;
                GUI2X.Label(r1, "Lv: " + (int)data, textStyleM);
        }, blankStyle);

            r.width = 168;
            r.x = client.width - r.width;
            // Starts at 21, one below the 20-high banners.
            r.y = 21;
            r.height = client.height - bottomHeight - r.y;
            OnGUI_List(enabled, r);
            r.x = 74;
            r.width = client.width - r.x - r.width - 4;
            OnGUI_Materials(enabled, r);
            // Rechecks gold and materials on each timer tick, so the button states follow changes
            // while the window stays open.
            if (timer.Logic())
            { Update(); }

            // The flags line up with btns: Replenish needs a selection with materials short,
            // Compose needs a selection with both gold and materials enough, and Close needs only
            // the window enabled.
            switch (OnGUI_Bottom(btns, new bool[] { selectedEquip != null && !materialEnough && enabled, selectedEquip != null && moneyEnough && materialEnough && enabled, enabled },
                new GUIStyle[] { GUIStyles.button2, GUIStyles.button, GUIStyles.button }))
            {
                case BTN_REPLENISH:
                    if (selectedEquip != null)
                    {
                        // point adds up the sell price of each missing material times the number
                        // missing; for example needing 5, holding 2, price 10 gives 3 * 10 = 30.
                        int point = 0;
                        List<string> args = new List<string>();
                        foreach (var relItem in selectedEquip.Rel.Items)
                        {
                            int cur = 0;
                            // Owned stock is the sum of Count over all entries with the same
                            // ResID, so split stacks count together.
                            foreach (var e in from i in GameData.gameData.userData.Equips.Values where i.ResID == relItem.ID select i)
                            { cur += e.Count; }
                            if (cur < relItem.Count)
                            {
                                int count = relItem.Count - cur;
                                // A material with no EquipRes entry adds nothing to the point
                                // total but is still listed.
                                try { point += count * GameData.gameData.envData.EquipRes[relItem.ID].PointSell; }
                                catch (Exception) { }
                                // Each missing material becomes "id,count"; these are joined with
                                // | into one argument that ConsumeUI sends after the function ID.
                                args.Add(relItem.ID + "," + count);
                            }
                        }
                        PointFuncData.FuncIDs fid = PointFuncData.FuncIDs.Mission_Goods_Replenish;
                        Dictionary<string, string> replArgs = new Dictionary<string, string>();
                        // ConsumeUI applies these replacements before its own {point}
                        // substitution, so the description shows this material total.
                        replArgs.Add("{point}", point.ToString());
                        // No callback is passed, so nothing here reacts to the server reply.
                        new ConsumeUI(fid, replArgs, null, string.Join("|", args.ToArray())).AddToPopup();
                    }
                    break;
                case BTN_COMPOSE:
                    {
                        // no is assigned only after SendCmd returns and is read by the handler,
                        // which is subscribed before the request is sent.
                        string no = null;
                        GameEventHandler handler = null;
                        // The handler removes itself on the reply with this request's serial
                        // number, and shows success when its code is "0".
                        handler = (GameEventArgs args) =>
                        {
                            if (args.serialNo != no)
                                return;
                            GameData.gameData.OnSendCmdReturn -= handler;
                            if (args.code == "0")
                            {
                                MessageBox.Show("Compose Successful!", null, null, "OK");
                            }
                        };
                        GameData.gameData.OnSendCmdReturn += handler;
                        // The request carries only the formula's ResID; the local flags refresh on
                        // the next Update.
                        no = GameData.gameData.SendCmd(Data.GameCmd.My_EquipMake, true, selectedEquip.ResID);
                    }
                    break;
                case BTN_CLOSE:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Lists each required material on a 32-high row with 4 spacing, then a gold line in red
        /// when the player's money is below the formula's cost, then the item's details in the
        /// remaining height.
        /// </summary>
        private void OnGUI_Materials(bool enabled, Rect r)
        {
            GUI2X.BeginGroup(r, frameStyle);
            if (selectedEquip != null)
            {
                Rect rr = new Rect(8, 8, r.width - 16, 32);
                if (selectedEquip.Rel != null)
                {
                    foreach (var relItem in selectedEquip.Rel.Items)
                    {
                        OnGUI_Material(enabled, rr, relItem);
                        // Moves below the row plus 4; for example three materials sit at y 8, 44
                        // and 80, leaving the gold line at 116.
                        rr.y = rr.yMax + 4;
                    }
                    rr.height = 12;
                    // textStyleL is shared by other labels, so each label that depends on its
                    // color sets the color first.
                    textStyleL.normal.textColor = GameData.gameData.userData.Money < selectedEquip.Rel.Money ? Color.red : Color.white;
                    GUI2X.Label(rr, "Gold: " + selectedEquip.Rel.Money, textStyleL);
                }
                // With no formula the detail box starts at 8 + 32 + 4 = 44.
                rr.y += rr.height + 4;
                rr.height = r.height - rr.y - 8;
                equipLabel.OnGUI(rr, selectedEquip, new RectOffset(), null, enabled);
            }
            GUI2X.EndGroup();
        }

        private void OnGUI_Material(bool enabled, Rect r, Data.Classes.IDCountData relItem)
        {
            GUI2X.BeginGroup(r);
            // Looks up the material's icon, name and quality in EquipRes by its ID.
            EquipData equipData = GameData.gameData.envData.EquipRes[relItem.ID];
            equipIcon.OnGUI(new Rect(0, 0, 32, 32), equipData.ResID, equipData.Quality);
            QualityLabel.OnGUI(new Rect(40, 0, r.width - 44, 22), equipData.EquipName, equipData.Quality, textStyleL);

            int cur = 0;
            foreach (var e in from i in GameData.gameData.userData.Equips.Values where i.ResID == relItem.ID select i)
            { cur += e.Count; }
            // Shown as held/required, for example 2/5, in red when fewer are held than required.
            if (cur < relItem.Count)
            {
                textStyleL.normal.textColor = Color.red;
            }
            else
            {
                textStyleL.normal.textColor = Color.white;
            }
            GUI2X.Label(new Rect(40, 22, r.width - 44, 10), cur + "/" + relItem.Count, textStyleL);

            GUI2X.EndGroup();
        }

        private void OnGUI_List(bool enabled, Rect r)
        {
            list.OnGUI(enabled, r, equips, OnGUI_ListItem, blankStyle);
        }

        private void OnGUI_ListItem(bool enabled, Rect clip, Rect r, EquipData data)
        {
            GUI2X.BeginGroup(r);
            GUI.enabled = enabled;
            // Picking a new item runs Update at once, so the buttons update without waiting for
            // the timer; clicking the current item again does nothing.
            if (SoundToggle.OnGUI(new Rect(0, 0, r.width, r.height), data == selectedEquip, string.Empty, listItemStyle))
            {
                if (selectedEquip != data)
                {
                    selectedEquip = data;
                    Update();
                }
            }
            GUI.enabled = true;

            equipIcon.OnGUI(new Rect(4, 4, 32, 32), data.ResID, data.Quality);
            QualityLabel.OnGUI(new Rect(40, 4, r.width - 44, 32), data.EquipName, data.Quality, textStyleL);
            GUI2X.EndGroup();
        }

        /// <summary>
        /// materialEnough is true only when each material's owned total reaches its required count,
        /// and the loop stops at the first short one; a formula with no Rel counts as not enough.
        /// With no selection both flags keep their old values, and the buttons also test
        /// selectedEquip.
        /// </summary>
        public void Update()
        {
            if (selectedEquip != null)
            {
                if (selectedEquip.Rel == null)
                { materialEnough = false; }
                else
                {
                    materialEnough = true;
                    foreach (var relItem in selectedEquip.Rel.Items)
                    {
                        int cur = 0;
                        foreach (var e in from i in GameData.gameData.userData.Equips.Values where i.ResID == relItem.ID select i)
                        { cur += e.Count; }
                        if (cur < relItem.Count)
                        {
                            materialEnough = false;
                            break;
                        }
                    }
                    moneyEnough = GameData.gameData.userData.Money >= selectedEquip.Rel.Money;
                }
            }
        }
    }
}
