/*
 * Runs one city screen: Init picks the city and calls Refresh, which rebuilds the stage's first
 * sprite list from CityData. After that, Logic calls Refresh(false) again whenever the timer
 * fires, and when the city's Class changes Refresh rebuilds the whole stage. Each frame, Logic
 * animates sprites, sends queued resource-collect commands one at a time, turns a pending
 * selection (nextSpr, set by clicks or ChangeSelect) into a state change, drains nextState by
 * running that state's Init, and then applies drag and zoom. OnGUI draws level badges, the top
 * bar, system buttons and whichever sidebars exist, and a sidebar that reports it has closed sends
 * the scene back to Normal. Collect replies come back through On_My_CityCollectRes, which sets
 * collectNext so the next Logic call sends the next queued building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;

using Core;
using Data;
using Data.Classes;
using MyGUI;
using MyGUI.Share;
using SystemUI;

namespace Scene.City
{
    public class CityScene : IScene
    {
        /// <summary>
        /// Static, so it outlives a single scene instance: once the hot-sale popup has been shown
        /// it stays true until Game.OnRestStaticValue resets it.
        /// </summary>
        private static  bool                                hotSalePopEnd = false;
        /// <summary>
        /// True while the _GetHotSale coroutine runs, so CheckHotSale cannot start a second one.
        /// </summary>
        private static  bool                                loadHotSale = false;
        private         Stage                               stage;

        /// <summary>
        /// State whose Init last ran; nextState holds a pending change that Logic applies.
        /// </summary>
        private         State                               curState;
        private         State                               _nextState;
        private         Timer                               timer;

        private         int                                 cityID;
        /// <summary>
        /// Building sprites keyed by BuildData.ID; ChangeSelect and the collect reply look
        /// buildings up here.
        /// </summary>
        private         Dictionary<int, BuildingSpr>        builderSprDic;
        /// <summary>
        /// Base tile positions keyed by the tile sprite's extra value, which Refresh matches
        /// against X*1000+Y of a building or ruin grid cell.
        /// </summary>
        private         Dictionary<int, Vector2>            basePosDic;
        private         Dictionary<int, Sprite2D>           baseSprDic;
        private         Dictionary<int, Sprite2D>           upingSprDic;
        private         Dictionary<int, Sprite2D>           techSprDic;
        private         Dictionary<int, Sprite2D>           soldierSprDic;
        /// <summary>
        /// Collect icons for buildings whose AddResID is 10001, keyed by building ID; only
        /// buildings that are ready to collect (or forced by a CurNewerTask value) get an entry.
        /// </summary>
        private         Dictionary<int, Sprite2D>           resSprDic10001;
        private         Dictionary<int, Sprite2D>           resSprDic10002;
        /// <summary>
        /// Lock sprites keyed by ruin ID.
        /// </summary>
        private         Dictionary<int, Sprite2D>           lockSprDic;
        /// <summary>
        /// Pending selection written by OnMouseClick, ChangeSelect and the sidebar callbacks; Logic
        /// compares it with selectSpr and acts when the two differ.
        /// </summary>
        private         Sprite2D                            nextSpr;
        private         Sprite2D                            _selectSpr;

        private         BuildSidebar                        buildSidebar = null;
        private         BuildingSidebar                     buildingSidebar = null;
        private         UnlockSidebar                       unlockSidebar = null;

        private         Sprite2D                            haloSpr;
        private         GUIStyle                            tileTextStyle;
        /// <summary>
        /// Grid cell for each ruin, indexed by the ruin ID in cityData.RuinList, so only IDs 0 to
        /// 20 can be looked up; Refresh turns a cell into the key x*1000+y to find the base tile.
        /// </summary>
        private readonly Vector2[]                          ruinList = new Vector2[21]
                                                            {
                                                                new Vector2(0,0),
                                                                new Vector2(6,5),
                                                                new Vector2(6,4),
                                                                new Vector2(5,5),
                                                                new Vector2(5,4),
                                                                new Vector2(5,3),
                                                                new Vector2(4,6),
                                                                new Vector2(4,5),
                                                                new Vector2(4,4),
                                                                new Vector2(3,5),
                                                                new Vector2(3,4),
                                                                new Vector2(2,4),
                                                                new Vector2(2,3),
                                                                new Vector2(2,2),
                                                                new Vector2(1,5),
                                                                new Vector2(1,4),
                                                                new Vector2(1,3),
                                                                new Vector2(6,3),
                                                                new Vector2(6,2),
                                                                new Vector2(6,1),
                                                                new Vector2(5,2),
                                                            };

        private         CityData                            cityData;

        /// <summary>
        /// Maps the serial number returned by SendCmd to the building ID of a collect request still
        /// waiting for its reply.
        /// </summary>
        Dictionary<string, int>                             collectResSerialnoDic = null;
        /// <summary>
        /// Building IDs waiting to be sent; a new collect is queued here whenever a request is
        /// already in flight or others are waiting.
        /// </summary>
        Queue<int>                                          collectResSendQueue = null;

        static          float                               defaultScale = 0.6f;
        /// <summary>
        /// Static camera zoom shared by all CityScene instances: on iPhone it is defaultScale when
        /// the screen height is 768 and 1 otherwise, and defaultScale on every other platform.
        /// Pinch zoom in mapLogic overwrites it.
        /// </summary>
        public static   float                               scale = (Application.platform == RuntimePlatform.IPhonePlayer) ? ((Screen.height == 768) ? defaultScale : 1f) : defaultScale;
        /// <summary>
        /// Role that last opened a city; Init resets the zoom only when the role differs.
        /// </summary>
        static          int                                 preRoleID = 0;

        private         TopBarUI                            topBar = null;

        /// <summary>
        /// Camera movement per Logic call in world units; mapLogic sets it from drags and flings
        /// and shrinks it by 0.85 each call.
        /// </summary>
        private         Vector2                             drageSpeed = Vector2.zero;
        /// <summary>
        /// Time of the last touch-down, used to decide whether a release counts as a fling.
        /// </summary>
        private         float                               doDragStartTime = 0f;
        /// <summary>
        /// Touch-down position divided by camera scale, compared with the release position to get
        /// the fling vector.
        /// </summary>
        private         Vector2                             doDragStartPos = Vector2.zero;
        private         bool                                doDrag = false;
        /// <summary>
        /// True only when the current touch started outside the sidebar, system buttons and top
        /// bar; clicks and drags are ignored otherwise.
        /// </summary>
        private         bool                                mouseDown = false;

        static CityScene()
        {
            // Runs once for the type, so the static hot-sale flags are reset however many scenes
            // are created.
            Game.OnRestStaticValue += Game_OnRestStaticValue;
        }

        private enum State
        {
            /// <summary>
            /// None is the "no pending change" value that ends the drain loop in Logic.
            /// </summary>
            None,
            Normal,
            Build,
            Building,
            Unlock,
        }
        private State nextState
        {
            get { return this._nextState; }
            set { this._nextState = value; }
        }
        /// <summary>
        /// Setting a different sprite returns the old one to its "normal" animation and moves the
        /// shared halo sprite under the new one, or hides the halo when set to null.
        /// </summary>
        private Sprite2D selectSpr
        {
            get { return this._selectSpr; }
            set
            {
                if (value != this._selectSpr)
                {
                    if (this._selectSpr != null)
                    {
                        this._selectSpr.ChangeAnim("normal");
                    }
                    this.haloSpr.visible = false;
                    if (value != null)
                    {
                        this.haloSpr.visible = true;
                        if (value is BuildingSpr)
                        {
                            // Buildings whose BuildRes is 71001, 72001 or 73001 get a halo at
                            // double size shifted 10 right; for example a building at (300,200)
                            // puts the halo at (310,200) with scale 2. Any other sprite gets scale
                            // 1 at its own position.
                            switch ((value as BuildingSpr).data.BuildRes)
                            {
                                case 71001:
                                    haloSpr.scale = new Vector2(2, 2);
                                    haloSpr.X = value.X + 10;
                                    haloSpr.Y = value.Y;
                                    break;
                                case 72001:
                                    haloSpr.scale = new Vector2(2, 2);
                                    haloSpr.X = value.X + 10 ;
                                    haloSpr.Y = value.Y;
                                    break;
                                case 73001:
                                    haloSpr.scale = new Vector2(2, 2);
                                    haloSpr.X = value.X + 10 ;
                                    haloSpr.Y = value.Y;
                                    break;
                                default:
                                    haloSpr.scale = Vector2.one;
                                    haloSpr.X = value.X;
                                    haloSpr.Y = value.Y;
                                    break;
                            }
                        }
                        else
                        {
                            haloSpr.scale = Vector2.one;
                            haloSpr.X = value.X;
                            haloSpr.Y = value.Y;
                        }
                    }
                    this._selectSpr = value;
                }
            }
        }



        public string SceneName { get { return "City"; } }

        /// <summary>
        /// Order matters: the styles and timers must exist before Refresh builds the stage, and
        /// Refresh must run before Logic or OnGUI touch stage or cityData.
        /// </summary>
        public void Init(object args)
        {
            ChatUI.OnChatShow += this.ChatUI_OnChatShow;
            ChatUI.OnChatHide += this.ChatUI_OnChatHide;
            this.lvPanel = (Texture)Resources.Load("gui/xp", typeof(Texture));
            tileTextStyle = new GUIStyle();
            this.tileTextStyle.normal.textColor = Color.white;
            this.tileTextStyle.font = GUIStyles.smallFont;
            this.tileTextStyle.alignment = TextAnchor.UpperLeft;
            this.tileTextStyle.wordWrap = false;
            this.textStyleM = new GUIStyle(GUIStyles.textFieldWhite);
            this.textStyleM.alignment = TextAnchor.MiddleCenter;
            this.textStyleM.clipping = TextClipping.Overflow;
            // Each time this timer fires, Logic calls Refresh(false) so overlays follow changes in
            // build status, jobs and collect times.
            this.timer = new Timer(3000);
            this.timer.Start();

            this.nextState = State.Normal;
            this.collectNext = false;
            // A null argument means the user's main city; any other argument must be a boxed int,
            // or the cast throws.
            if (args == null)
            {
                this.cityID = Data.GameData.gameData.userData.MainCityID;
            }
            else
            {
                this.cityID = (int)args;
            }
            // Stores the chosen city globally so other code can know which city is open.
            Data.GameData.gameData.userData.curCityID = cityID;

            if (preRoleID != Data.GameData.gameData.userData.RoleID)
            {
                preRoleID = Data.GameData.gameData.userData.RoleID;
               
                // Same formula as the field initialiser, so a different role starts at the
                // platform's default zoom instead of the previous role's pinch zoom.
                scale = (Application.platform == RuntimePlatform.IPhonePlayer) ? ((Screen.height == 768) ? defaultScale : 1f) : defaultScale;
            }

            topBar = new TopBarUI();
            SystemBtns.systemBtns.CheckShare(null);

            // If the city is not in userData.Citys, Refresh leaves cityID at -1 and returns false;
            // Init ignores that, and the next timer tick in Logic leaves the scene.
            this.Refresh(true);
            isChatShow = false;
            // The music is restarted only when another clip is playing, so re-entering the city
            // does not restart the same track.
            if (Game.bgmSource.clip != Sound.game)
            {
                Game.bgmSource.Stop();
                Game.bgmSource.clip = Sound.game;
                Game.bgmSource.Play();
            }

            // Logic stops this timer the first time it fires and then sets beginCheckHotSale,
            // which delays the hot-sale check after the scene opens.
            hotSaleTimer = new Timer(10000, 1);
            hotSaleTimer.Start();

            if (NativeManager.PPIsUserLoggedIn())
            {
                NativeManager.PostGameScore(Data.GameData.gameData.userData.Rep);
            }

            // The daily prize request is sent only when CurNewerTask is 0; On_My_DailyPrize
            // removes its own handler after the matching reply.
            if (Data.GameData.gameData.userData.CurNewerTask == 0)
            {
                Data.GameData.gameData.OnSendCmdReturn += On_My_DailyPrize;
                Data.GameData.gameData.SendCmd(GameCmd.My_DailyPrize);
            }
        }

        /// <summary>
        /// Starts the coroutine on the Game object, so it keeps running even if this scene is
        /// replaced before it finishes.
        /// </summary>
        private void CheckHotSale()
        {
            if (!loadHotSale)
            {
                Game.game.StartCoroutine(_GetHotSale());
            }
        }

        /// <summary>
        /// Fetches the current event as JSON, then shows HotSaleUI with a cached or downloaded
        /// image. The cache is used when the key is unchanged and no popup has been shown yet.
        /// Otherwise the image is downloaded when the key is new or no popup has succeeded yet.
        /// </summary>
        IEnumerator _GetHotSale()
        {
            loadHotSale = true;
            DateTime hotSaleETime = new DateTime();
            string hotSaleType = null;

            // Captured before the response overwrites HotSaleKey, so the checks below can tell a
            // new event from the one already seen.
            string preKey = SaveData.saveData.HotSaleKey;
            WWW http = new WWW(GameData.gameData.gameServer + "/event/event.ashx?m=arg");
            yield return http;
            int code = 0;
            // Any parse failure leaves code at 0, so nothing is shown; a missing field in arg can
            // also leave the key saved while the time is still default.
            try
            {
                LitJson.JsonData json = LitJson.JsonMapper.ToObject(http.text);
                code = Convert.ToInt32(json["code"].ToString());
                if (code > 0)
                {
                    LitJson.JsonData arg = json["arg"];
                    SaveData.saveData.HotSaleKey = arg["key"].ToString();
                    hotSaleETime = DateTime.Parse(arg["EndTime"].ToString());
                     hotSaleType = arg["type"].ToString();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            Debug.LogWarning("pre:" + preKey + "  cur:" + SaveData.saveData.HotSaleKey + "  Time:" + hotSaleETime.ToString() + "  showEnd:" + hotSalePopEnd);
            // Shown only when the server reported code > 0, a key is stored, and the end time is
            // still later than the server time.
            if (code > 0 && !String.IsNullOrEmpty(SaveData.saveData.HotSaleKey) && hotSaleETime > GameData.gameData.ServerTime)
            {
                Texture2D hotSaleImg = null;
                // Same key as last time and no popup yet: try the cached image first. For example,
                // with preKey "A" and server key "A", a readable cache file shows the popup and
                // sets hotSalePopEnd, so the download below is skipped.
                if (!hotSalePopEnd && SaveData.saveData.HotSaleKey == preKey)
                {
                    try
                    {
                        byte[] imgByte = File.ReadAllBytes(Application.persistentDataPath + "/hotSale.png");
                        // The 830x420 size is only the starting size; LoadImage resizes the
                        // texture to the decoded image.
                        hotSaleImg = new Texture2D(830, 420);
                        hotSaleImg.LoadImage(imgByte);
                        new HotSaleUI(hotSaleImg, hotSaleETime,hotSaleType).AddToPopup();
                        hotSalePopEnd = true;
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
                // Downloads when the cached attempt did not show anything or the key changed; with
                // preKey "A" and a server key "B" the cache is skipped and the new image replaces
                // the file.
                if (!hotSalePopEnd || (preKey != SaveData.saveData.HotSaleKey))
                {

                    WWW http2 = new WWW(GameData.gameData.gameServer + "/event/event.png");
                    yield return http2;

                    try
                    {
                        // A failed request is thrown into the catch below, so the file is not
                        // overwritten and no popup appears.
                        if (http2.error != null)
                            throw new Exception(http2.error);
                        hotSaleImg = http2.texture;
                        File.WriteAllBytes(Application.persistentDataPath + "/hotSale.png", http2.bytes);
                        new HotSaleUI(hotSaleImg, hotSaleETime, hotSaleType).AddToPopup();
                        hotSalePopEnd = true;
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
            }
            // Cleared at the end so a later CheckHotSale can run again; the catch blocks only log,
            // so a failure still reaches this line.
            loadHotSale= false;
        }

        /// <summary>
        /// Clears both static flags so the popup can show again after the game resets its static
        /// values.
        /// </summary>
        static void Game_OnRestStaticValue()
        {
            hotSalePopEnd = false;
            loadHotSale = false;
        }

        void ChatUI_OnChatHide()
        {
            isChatShow = false;
        }

        void ChatUI_OnChatShow()
        {
            isChatShow = true;
        }

        /// <summary>
        /// Only queues the change; Normal_Init runs in the next Logic call.
        /// </summary>
        public void ToNormal()
        {
            if (this.curState != State.Normal)
            {
                this.nextState = State.Normal;
            }
        }
        /// <summary>
        /// Queues a selection of the building with this ID; an unknown ID leaves nextSpr null,
        /// which Logic turns into a return to Normal when something was selected.
        /// </summary>
        public void ChangeSelect(int buildingID)
        {
            this.nextSpr = null;
            if (this.builderSprDic.ContainsKey(buildingID))
            {
                this.nextSpr = builderSprDic[buildingID];
            }
        }

        /// <summary>
        /// Rebuilds the sprite list from cityData and returns false only when the city is no longer
        /// in userData.Citys. Sprite objects are carried over by ID from the previous dictionaries,
        /// so existing buildings and overlays keep their state across the periodic refresh.
        /// </summary>
        public bool Refresh(bool changeCity)
        {
            // TryGetValue sets cityData to null on failure, which makes OnGUI draw nothing.
            if (!GameData.gameData.userData.Citys.TryGetValue(this.cityID, out this.cityData))
            {
                Debug.LogError("Error CityScene Init cityID = " + this.cityID);
                this.cityID = -1;
                return false;
            }


            // A change of city Class means a different stage layout, so it forces the full rebuild
            // even for a periodic refresh.
            if (this.preCityClazz != this.cityData.Class)
            {
                this.preCityClazz = this.cityData.Class;
                changeCity = true;
            }

            // Full rebuild: new stage, camera and empty dictionaries, so nothing from the previous
            // city can be reused below.
            if (changeCity)
            {
                this.selectSpr=null;
                this.nextSpr = null;
                this.stage = new Stage();
                this.stage.LoadStage("city", "city_" + cityData.Class);
                // Centres the camera at x 860 and a third of the world height.
                this.stage.camera.SetPosCenter(480f+380f, this.stage.worldHeight / 3);
                this.stage.camera.SetScale(scale);

                this.baseSprDic = new Dictionary<int, Sprite2D>(32);
                this.basePosDic = new Dictionary<int, Vector2>(32);
                this.upingSprDic = new Dictionary<int, Sprite2D>(32);
                this.techSprDic = new Dictionary<int, Sprite2D>(32);
                this.soldierSprDic = new Dictionary<int, Sprite2D>(32);
                this.builderSprDic = new Dictionary<int, BuildingSpr>(32);
                this.resSprDic10001 = new Dictionary<int, Sprite2D>(32);
                this.resSprDic10002 = new Dictionary<int, Sprite2D>(32);
                this.lockSprDic = new Dictionary<int, Sprite2D>(32);
                this.collectResSerialnoDic = new Dictionary<string, int>();
                this.collectResSendQueue = new Queue<int>();
                // Base tiles carry their grid key in extra; tiles with extra 0 or less are not
                // indexed and cannot hold buildings.
                foreach (Sprite2D baseSpr in this.stage.maps[0].sprites)
                {
                    if (baseSpr.extra > 0)
                    {
                        this.basePosDic.Add(baseSpr.extra, new Vector2(baseSpr.X, baseSpr.Y));
                        this.baseSprDic.Add(baseSpr.extra, baseSpr);
                    }
                }
            }

            // The halo is cloned again after a full rebuild because the old one belonged to the
            // discarded stage.
            if (this.haloSpr == null || changeCity)
            {
                this.haloSpr = this.stage.spriteSeeds["s_selected"].Clone();
                this.haloSpr.visible = false;
                // Index 0 puts it first in the list; OnMouseClick walks the list from the end, so
                // the halo is hit-tested last.
                this.stage.maps[0].sprites.Insert(0, haloSpr);
            }


            // Strips everything except base tiles, the halo and number popups; removal happens
            // after the loop because the list cannot change while it is enumerated.
            List<Sprite2D> removeTemp = new List<Sprite2D>();
            List<Sprite2D> numTemp = new List<Sprite2D>();
            foreach (Sprite2D spr in this.stage.maps[0].sprites)
            {
                spr.mouseEnabled = true;
                switch (spr.name)
                {
                    case "b_cityBasic1":
                    case "b_cityBasic2":
                    case "b_cityBasic3":
                        spr.visible = true;
                        spr.mouseEnabled = true;
                        break;
                    case "s_selected":
                        break;
                    case "s_num":
                        numTemp.Add(spr);
                        break;
                    default:
                        removeTemp.Add(spr);
                        break;
                }
            }
            foreach (Sprite2D spr in removeTemp)
            {
                this.stage.maps[0].sprites.Remove(spr);
            }



            // Old dictionaries are kept only as lookup sources; the fresh ones below receive just
            // the sprites still needed, so overlays for buildings that no longer qualify are
            // dropped.
            Dictionary<int, BuildingSpr> lastBuilderSprDic = this.builderSprDic;
            Dictionary<int, Sprite2D> lastUpingSprDic = this.upingSprDic;
            Dictionary<int, Sprite2D> lastTechSprDic = this.techSprDic;
            Dictionary<int, Sprite2D> lastSoldierSprDic = this.soldierSprDic;
            Dictionary<int, Sprite2D> lastResSprDic10001 = this.resSprDic10001;
            Dictionary<int, Sprite2D> lastResSprDic10002 = this.resSprDic10002;
            Dictionary<int, Sprite2D> lastLockSprDic = this.lockSprDic;

            this.upingSprDic = new Dictionary<int, Sprite2D>(32);
            this.techSprDic = new Dictionary<int, Sprite2D>(32);
            this.soldierSprDic = new Dictionary<int, Sprite2D>(32);
            this.builderSprDic = new Dictionary<int, BuildingSpr>(32);
            this.resSprDic10001 = new Dictionary<int, Sprite2D>(32);
            this.resSprDic10002 = new Dictionary<int, Sprite2D>(32);
            this.lockSprDic = new Dictionary<int, Sprite2D>(32);
            List<Sprite2D> buildersTemp = new List<Sprite2D>(32);

            // Fallback spot for a building with no matching base tile: a diagonal starting at
            // (50,50) and stepping 40 right and 20 down per such building.
            int testX = 50;
            int testY = 50;
            foreach (BuildData data in cityData.Builds.Values)
            {
                BuildData d = data;
                BuildingSpr builderSpr = null;
                if (!lastBuilderSprDic.TryGetValue(d.ID, out builderSpr))
                {
                    builderSpr = new BuildingSpr(d, this.stage.spriteSeeds, cityData.Class);
                }
                else
                {
                    builderSpr.Update(d, this.stage.spriteSeeds, cityData.Class);
                }
                // Grid key used by base tiles; for example X=3, Y=5 gives 3005.
                int xy = d.X * 1000 + d.Y;
                if (this.baseSprDic.ContainsKey(xy))
                {
                    Sprite2D baseSpr = this.baseSprDic[xy];
                    // The base tile is hidden and made unclickable so clicks reach the building on
                    // top.
                    baseSpr.mouseEnabled = false;
                    baseSpr.visible = false;
                    Vector2 baseTemp = this.basePosDic[xy];
                    builderSpr.X = baseTemp.x;
                    builderSpr.Y = baseTemp.y;
                    buildersTemp.Add(builderSpr);
                    // Add throws if two builds in cityData share an ID.
                    this.builderSprDic.Add(builderSpr.data.ID, builderSpr);
                }
                else
                {
                    builderSpr.X = testX;
                    builderSpr.Y = testY;
                    buildersTemp.Add(builderSpr);
                    this.builderSprDic.Add(builderSpr.data.ID, builderSpr);
                    testX += 40;
                    testY += 20;
                }
                // Buildings with status Building or BuildWait get no overlays at all.
                switch (d.Status)
                {
                    case BuildData.BuildStatus.Building:
                    case BuildData.BuildStatus.BuildWait:
                        break;
                    default:
                        Sprite2D upingSpr = null;
                        Sprite2D smallSpr = null;
                        if (d.Status == BuildData.BuildStatus.Uping
                            || d.Status == BuildData.BuildStatus.UpWait)
                        {
                            // A reused UpSpr is updated with the current status rather than
                            // recreated.
                            if (!lastUpingSprDic.TryGetValue(builderSpr.data.ID, out upingSpr))
                            {
                                upingSpr = new UpSpr(builderSpr.data.ID, builderSpr.data.Status, this.stage.spriteSeeds);
                                this.upingSprDic.Add(builderSpr.data.ID, upingSpr);
                            }
                            else
                            {
                                (upingSpr as UpSpr).Update(builderSpr.data.ID, builderSpr.data.Status);

                                this.upingSprDic.Add(builderSpr.data.ID, upingSpr);
                            }
                        }
                        // smallSpr is reused for the soldier, tech and resource icons, so after
                        // this block it holds the last of them that was assigned.
                        if (GameData.gameData.userData.SoldierJobs.Values.Any(jobItem => jobItem.BuildID == d.ID))
                        {
                            if (!lastSoldierSprDic.TryGetValue(builderSpr.data.ID, out smallSpr))
                            {
                                smallSpr = this.stage.spriteSeeds["s_soldier"].Clone();
                            }
                            soldierSprDic.Add(d.ID, smallSpr);
                        }
                        if (GameData.gameData.userData.TechJobs.Values.Any(jobItem => jobItem.BuildID == d.ID))
                        {
                            if (!lastTechSprDic.TryGetValue(builderSpr.data.ID, out smallSpr))
                            {
                                smallSpr = this.stage.spriteSeeds["s_tech"].Clone();
                            }
                            techSprDic.Add(d.ID, smallSpr);
                        }
                        if (d.AddResID == 10001)
                        {
                            // The icon shows once NextCollectTime has passed. It also shows when
                            // CurNewerTask is 91003, 92003 or 93003 and no 10001 building has been
                            // collected yet (collect10001).
                            if (TimeUtil.getTimeRemaining(d.NextCollectTime).TotalMilliseconds <= 0
                                ||
                                (!collect10001
                                 && (GameData.gameData.userData.CurNewerTask == 91003 || GameData.gameData.userData.CurNewerTask == 92003 || GameData.gameData.userData.CurNewerTask == 93003))
                                )
                            {
                                if (!lastResSprDic10001.TryGetValue(builderSpr.data.ID, out smallSpr))
                                {
                                    smallSpr = this.stage.spriteSeeds["s_res1"].Clone();
                                }
                                resSprDic10001.Add(builderSpr.data.ID, smallSpr);
                            }
                        }
                        else if (d.AddResID == 10002)
                        {
                            // Same rule for 10002, using CurNewerTask 91004, 92004 or 93004 and
                            // collect10002.
                            if (TimeUtil.getTimeRemaining(d.NextCollectTime).TotalMilliseconds <= 0
                               ||
                               (!collect10002
                                && (GameData.gameData.userData.CurNewerTask == 91004 || GameData.gameData.userData.CurNewerTask == 92004 || GameData.gameData.userData.CurNewerTask == 93004))
                               )
                            {
                                if (!lastResSprDic10002.TryGetValue(builderSpr.data.ID, out smallSpr))
                                {
                                    smallSpr = this.stage.spriteSeeds["s_res2"].Clone();
                                }
                                resSprDic10002.Add(builderSpr.data.ID, smallSpr);
                            }
                        }
                        // Positions the overlays that smallSpr and upingSpr point to above the
                        // building; when both exist they are placed side by side.
                        if (smallSpr != null && upingSpr != null)
                        {
                            this.setSprXY(builderSpr, smallSpr, upingSpr);
                        }
                        else if (smallSpr != null)
                        {
                            this.setSprXY(builderSpr, smallSpr);
                        }
                        else if (upingSpr != null)
                        {
                            this.setSprXY(builderSpr, upingSpr);
                        }
                        break;
                }
            }
            foreach (IDCountData ruinData in cityData.RuinList)
            {
                // Only ruins whose Count is 1 get a lock sprite.
                if (ruinData.Count == 1)
                {
                    Sprite2D ruinSpr = null;
                    if (!lastLockSprDic.TryGetValue(ruinData.ID, out ruinSpr))
                    {
                        ruinSpr = new LockSpr(ruinData, cityData.Class, this.stage.spriteSeeds);
                    }

                    // Example: ruin ID 3 maps to cell (5,5), key 5005. The base tile with that
                    // extra is hidden, and the lock takes its position. A missing key throws
                    // KeyNotFoundException.
                    Vector2 posTemp = this.ruinList[ruinData.ID];
                    int xy = (int)(posTemp.x * 1000 + posTemp.y);
                    Sprite2D baseSpr = this.baseSprDic[xy];
                    baseSpr.mouseEnabled = false;
                    baseSpr.visible = false;
                    posTemp = this.basePosDic[xy];
                    ruinSpr.X = posTemp.x;
                    ruinSpr.Y = posTemp.y;

                    this.lockSprDic.Add(ruinData.ID, ruinSpr);
                    buildersTemp.Add(ruinSpr);
                }
            }
            // Buildings and locks are sorted with Sprite2D's own ordering. Overlays, then number
            // popups, are appended after them, so they sit later in the list and are hit-tested
            // before the buildings.
            buildersTemp.Sort();
            this.stage.maps[0].sprites.AddRange(buildersTemp);

            this.stage.maps[0].sprites.AddRange(upingSprDic.Values);
            this.stage.maps[0].sprites.AddRange(resSprDic10001.Values);
            this.stage.maps[0].sprites.AddRange(resSprDic10002.Values);
            this.stage.maps[0].sprites.AddRange(techSprDic.Values);
            this.stage.maps[0].sprites.AddRange(soldierSprDic.Values);
            this.stage.maps[0].sprites.AddRange(numTemp);
            return true;
        }

        /// <summary>
        /// Places one overlay 60 above the building, or two overlays 26 left and right of centre.
        /// Example: a default building at (200,300) with two overlays puts spr at (174,240) and
        /// spr2 at (226,240). BuildRes 71001, 72001 and 73001 shift the centre 10 right.
        /// </summary>
        private void setSprXY(BuildingSpr buildSpr, Sprite2D spr, Sprite2D spr2=null)
        {
            if (spr2 == null)
            {
                switch (buildSpr.data.BuildRes)
                {
                    case 71001:
                        spr.X = buildSpr.X + 10;
                        spr.Y = buildSpr.Y - 60;
                        break;
                    case 72001:
                        spr.X = buildSpr.X + 10;
                        spr.Y = buildSpr.Y - 60;
                        break;
                    case 73001:
                        spr.X = buildSpr.X + 10;
                        spr.Y = buildSpr.Y - 60;
                        break;
                    default:
                        spr.X = buildSpr.X;
                        spr.Y = buildSpr.Y - 60;
                        break;
                }
            }
            else
            {
                switch (buildSpr.data.BuildRes)
                {
                    case 71001:
                        spr.X = buildSpr.X + 10 - 26;
                        spr.Y = buildSpr.Y - 60;
                        spr2.X = buildSpr.X + 10 + 26;
                        spr2.Y = buildSpr.Y - 60;
                        break;
                    case 72001:
                        spr.X = buildSpr.X + 10 - 26;
                        spr.Y = buildSpr.Y - 60;
                        spr2.X = buildSpr.X + 10 + 26;
                        spr2.Y = buildSpr.Y - 60;
                        break;
                    case 73001:
                        spr.X = buildSpr.X + 10 - 26;
                        spr.Y = buildSpr.Y - 60;
                        spr2.X = buildSpr.X + 10 + 26;
                        spr2.Y = buildSpr.Y - 60;
                        break;
                    default:
                        spr.X = buildSpr.X - 26;
                        spr.Y = buildSpr.Y - 60;
                        spr2.X = buildSpr.X + 26;
                        spr2.Y = buildSpr.Y - 60;
                        break;
                }
            }
        }

        /// <summary>
        /// Only undoes the chat subscriptions made in Init.
        /// </summary>
        public void Release()
        {
            ChatUI.OnChatShow -= this.ChatUI_OnChatShow;
            ChatUI.OnChatHide -= this.ChatUI_OnChatHide;
        }

        /// <summary>
        /// Entering Normal clears the pending and current selection and closes any open sidebar.
        /// OnGUI sets a sidebar field to null only once that sidebar's OnGUI reports it has closed.
        /// </summary>
        private void Normal_Init()
        {
            this.nextSpr = null;
            this.selectSpr = null;
            if (this.buildSidebar != null)
            {
                this.buildSidebar.Close();
            }
            if (buildingSidebar != null)
            {
                buildingSidebar.Close();
            }
            if (unlockSidebar != null)
            {
                unlockSidebar.Close();
            }
        }
        
        /// <summary>
        /// Handles touch input only when enabled, but the momentum step at the end runs every call,
        /// so a fling keeps gliding while input is disabled.
        /// </summary>
        private void mapLogic(bool enabled)
        {
            if (enabled)
            {
                Vector2 pos = Touch.position;
                if (Touch.IsDown)
                {
                    // A default Rect has zero size and contains no point, so with no active
                    // sidebar only the system buttons and top bar can block the touch.
                    Rect sidebarRect = new Rect();
                    if (this.curState == State.Build && buildSidebar != null)
                    {
                        sidebarRect = new Rect(buildSidebar.rect);
                    }
                    else if (curState == State.Building && buildingSidebar != null)
                    {
                        sidebarRect = new Rect(buildingSidebar.rect);
                    }
                    else if (curState == State.Unlock && unlockSidebar != null)
                    {
                        sidebarRect = new Rect(unlockSidebar.rect);
                    }
                    this.mouseDown = !sidebarRect.Contains(pos) && !SystemBtns.systemBtns.IsOver(pos) && !topBar.IsOver(pos);

                    this.doDrag = true;
                    this.drageSpeed = new Vector2(0, 0);
                    this.doDragStartTime = Time.time;
                    // Stored divided by scale so the fling vector below is in world units.
                    this.doDragStartPos = pos / this.stage.camera.scale;
                }
                if (Touch.IsZoom)
                {
                    // Pinch zoom applies only when CurNewerTask is 0, and it updates the static
                    // scale so the next CityScene keeps it. Any zoom gesture also stops the
                    // camera.
                    if (GameData.gameData.userData.CurNewerTask == 0)
                    {
                        scale = this.stage.camera.scale * Touch.ZoomDelta;
                        this.stage.camera.SetScale(scale);
                    }
                    this.drageSpeed = Vector2.zero;
                }
                else if (this.mouseDown)
                {
                    if (Touch.IsClick)
                    {
                        this.OnMouseClick();
                    }
                    // Drag movement is the negated screen delta divided by scale, so the map
                    // follows the finger; like zoom it is allowed only when CurNewerTask is 0.
                    if (Touch.IsDrag && GameData.gameData.userData.CurNewerTask == 0)
                    {
                        this.drageSpeed = new Vector2(-Touch.DragDelta.x / this.stage.camera.scale, -Touch.DragDelta.y / this.stage.camera.scale);
                    }
                }
                // Runs on release: a fling is computed only if something set drageSpeed and less
                // than 0.5 s has passed since touch-down.
                if (!Touch.IsDownOrHold)
                {
                    this.mouseDown = false;

                    if (this.doDrag)
                    {
                        if ((this.drageSpeed != Vector2.zero) && (Time.time - this.doDragStartTime) < 0.5f)
                        {
                            // Average movement per fixed step over the touch. Example: 100 world
                            // units in 0.25 s with fixedDeltaTime 0.02 gives 100 * 0.02 / 0.25 = 8
                            // units per call.
                            this.drageSpeed = (this.doDragStartPos - pos / this.stage.camera.scale) * (Time.fixedDeltaTime / (Time.time - this.doDragStartTime));
                        }
                        else
                        {
                            this.drageSpeed = Vector2.zero;
                        }
                        this.doDrag = false;
                    }
                }
            }
            if (this.drageSpeed.x != 0 || this.drageSpeed.y != 0)
            {
                this.stage.camera.MovePos(this.drageSpeed.x, this.drageSpeed.y);
                // Decay factor 0.85 per call; after 10 calls about 0.2 of the speed is left
                // (0.85^10 is about 0.197).
                this.drageSpeed.x *= 0.85f;
                this.drageSpeed.y *= 0.85f;
            }
        }

        /// <summary>
        /// Without a buildSidebar, Build cannot show anything, so it queues Normal; the drain loop
        /// in Logic runs Normal_Init in the same call.
        /// </summary>
        private void Build_Init()
        {
            if (this.buildSidebar != null)
            {
                this.buildSidebar.TransToShow();
            }
            else
            {
                nextState = State.Normal;
            }
        
            if (buildingSidebar != null)
            {
                buildingSidebar.Close();
            }
            if (unlockSidebar != null)
            {
                unlockSidebar.Close();
            }
        }
        private void Building_Init()
        {
            if (buildingSidebar != null)
            {
                buildingSidebar.TransToShow();
            }
            if (this.buildSidebar != null)
            {
                this.buildSidebar.Close();
            }
            if (unlockSidebar != null)
            {
                unlockSidebar.Close();
            }
        }
        private void Unlock_Init()
        {
            if (unlockSidebar != null)
            {
                unlockSidebar.TransToShow();
            }

            if (buildingSidebar != null)
            {
                buildingSidebar.Close();
            }
            if (this.buildSidebar != null)
            {
                this.buildSidebar.Close();
            }
        }

        /// <summary>
        /// Per-frame step. The order is: hot-sale check, sprite animation, tutorial camera lock,
        /// collect queue, periodic refresh, selection to state, the state drain, then touch input.
        /// </summary>
        public void Logic(bool enabled)
        {
            if (this.hotSaleTimer.Logic())
            {
                this.hotSaleTimer.Stop();
                beginCheckHotSale = true;
            }

            // The hot-sale check waits until CurNewerTask is 0 and no popup window is open, so it
            // can be deferred across many frames.
            if (Data.GameData.gameData.userData.CurNewerTask == 0 && beginCheckHotSale && Game.game.popupManager.popupWindows.Count==0)
            {
                CheckHotSale();
                beginCheckHotSale = false;
            }
            this.preNewerTask = Data.GameData.gameData.userData.CurNewerTask;

            if (this.stage != null)
            {
                List<Sprite2D> removeTemp = new List<Sprite2D>();
                // Custom sprites run their own Logic; a NumSpr returning true is removed after the
                // loop, since the list cannot change while it is enumerated.
                foreach (Sprite2D spr in this.stage.maps[0].sprites)
                {
                    if (spr is BuildingSpr)
                    {
                        (spr as BuildingSpr).Logic();
                    }
                    else if (spr is UpSpr)
                    {
                        (spr as UpSpr).Logic();
                    }
                    else if (spr is NumSpr)
                    {
                        if ((spr as NumSpr).Logic())
                        {
                            removeTemp.Add(spr);
                        }
                    }
                    else
                    {
                        spr.NextFrameLoop();
                    }
                }
                foreach (Sprite2D spr in removeTemp)
                {
                    this.stage.maps[0].sprites.Remove(spr);
                }
            }

            // For CurNewerTask values 91007 to 91016, 92007 to 92016 or 93007 to 93016 the camera
            // is pinned at (380,250). Any other positive value pins it at (610,125). The pin is
            // reapplied every frame, so momentum cannot move the view.
            if ((GameData.gameData.userData.CurNewerTask >= 91007 && GameData.gameData.userData.CurNewerTask < 91017) ||
                (GameData.gameData.userData.CurNewerTask >= 92007 && GameData.gameData.userData.CurNewerTask < 92017) ||
                (GameData.gameData.userData.CurNewerTask >= 93007 && GameData.gameData.userData.CurNewerTask < 93017))
            {
                this.stage.camera.SetPos(380, 250);
            }
            else if (GameData.gameData.userData.CurNewerTask > 0)
            {
                this.stage.camera.SetPos(610, 125);
            }


            // collectNext is set by On_My_CityCollectRes, so at most one queued collect is sent
            // per reply. Each send adds one handler subscription, and the handler removes one.
            if (this.collectNext && this.collectResSendQueue != null && this.collectResSendQueue.Count > 0)
            {
                int buildingID = this.collectResSendQueue.Dequeue();
                Data.GameData.gameData.OnSendCmdReturn += this.On_My_CityCollectRes;
                this.collectResSerialnoDic.Add(Data.GameData.gameData.SendCmd(Data.GameCmd.My_CityCollectRes, false, this.cityID, buildingID), buildingID);
                this.collectNext = false;
            }

            if (this.timer.Logic())
            {
                // A false result means the city disappeared, so the scene is left.
                if (!this.Refresh(false))
                {
                    this.OnSystemUICallback();
                }
            }
            if (this.nextSpr != this.selectSpr)
            {
                if (nextSpr != null)
                {
                    // When OldRoleID > 0, only buildings open a sidebar. Locks and empty base
                    // tiles are highlighted, but the state does not change.
                    if (this.cityData.OldRoleID > 0)
                    {
                        if (this.nextSpr is BuildingSpr)
                        {
                            if (this.curState != State.Building)
                            {
                                this.nextState = State.Building;
                            }
                            if (buildingSidebar != null)
                            {
                                buildingSidebar.SetData(Data.GameData.gameData.userData.Race, this.cityID, (nextSpr as BuildingSpr).data.ID, this.BuildingSidebarCallback);
                            }
                            else
                            {
     
                                buildingSidebar = new MyGUI.BuildingSidebar(Data.GameData.gameData.userData.Race, this.cityID, (nextSpr as BuildingSpr).data.ID, this.BuildSidebarCallback);
                            }
                            this.selectSpr = nextSpr;
                        }
                        else if (this.nextSpr is LockSpr)
                        {
                            this.selectSpr = nextSpr;
                        }
                        else if (this.nextSpr.extra > 0)
                        {
                            this.selectSpr = nextSpr;
                        }
                    }
                    else
                    {
                        if (this.nextSpr is BuildingSpr)
                        {
                            if (this.curState != State.Building)
                            {
                                this.nextState = State.Building;
                            }
                            if (buildingSidebar != null)
                            {
                                buildingSidebar.SetData(Data.GameData.gameData.userData.Race, this.cityID, (nextSpr as BuildingSpr).data.ID, this.BuildingSidebarCallback);
                            }
                            else
                            {

                                buildingSidebar = new MyGUI.BuildingSidebar(Data.GameData.gameData.userData.Race, this.cityID, (nextSpr as BuildingSpr).data.ID, this.BuildSidebarCallback);
                            }
                            this.selectSpr = nextSpr;
                            
                        }
                        else if (this.nextSpr is LockSpr)
                        {
                            if (this.curState != State.Unlock)
                            {
                                this.nextState = State.Unlock;
                            }
                            if (unlockSidebar != null)
                            {
                                unlockSidebar.setData(this.cityData.CityID, (nextSpr as LockSpr).data.ID, this.cityData.Class, BuildSidebarCallback);
                            }
                            else
                            {
                                unlockSidebar = new UnlockSidebar(this.cityData.CityID, (nextSpr as LockSpr).data.ID, this.cityData.Class, BuildSidebarCallback);
                            }
                            this.selectSpr = nextSpr;
                        }
                        else if (this.nextSpr.extra > 0)
                        {
                            // A base tile's extra splits into a row and an index; for example 3005
                            // gives curId 3 and curIndex 5 for the build sidebar.
                            int curId = Mathf.FloorToInt(nextSpr.extra / 1000);
                            int curIndex = nextSpr.extra % 1000;
                            if (this.curState != State.Build)
                            {
                                this.nextState = State.Build;
                            }
                            if (this.buildSidebar != null)
                            {
                                this.buildSidebar.SetXY(curId, curIndex);
                            }
                            else
                            {
                                this.buildSidebar = new BuildSidebar(this.cityID, curId, curIndex, this.BuildSidebarCallback);
                            }
                            this.selectSpr = nextSpr;
                        }
                    }
                }
                else
                {
                    // Clearing the selection returns the scene to Normal.
                    if (this.curState != State.Normal)
                    {
                        this.nextState = State.Normal;
                    }
                    this.selectSpr = nextSpr;
                }
            }
            // Loops because an Init may queue another state; Build_Init without a sidebar queues
            // Normal, which then runs here in the same call.
            while (this.nextState != State.None)
            {
                this.curState = this.nextState;
                this.nextState = State.None;
                switch (this.curState)
                {
                    case State.Normal:
                        this.Normal_Init();
                        break;
                    case State.Build:
                        this.Build_Init();
                        break;
                    case State.Building:
                        this.Building_Init();
                        break;
                    case State.Unlock:
                        this.Unlock_Init();
                        break;
                }
            }
            this.mapLogic(enabled);

            MyGUI.Share.ShareManager.instance.Logic(true);
        }
        /// <summary>
        /// The stage is not drawn while chat is shown.
        /// </summary>
        public void Render()
        {
            if (stage != null && !isChatShow)
            {
                this.stage.Render();
            }
        }

        /// <summary>
        /// Level badge background, loaded from Resources in Init; badges are drawn without it if
        /// loading failed.
        /// </summary>
        private Texture                                     lvPanel;
        /// <summary>
        /// City Class seen by the last Refresh; a change forces a full rebuild.
        /// </summary>
        private int                                         preCityClazz = 0;

        protected GUIStyle textStyleM;

        /// <summary>
        /// Set once a 10001 building has been collected while CurNewerTask &gt; 0. This stops the
        /// CurNewerTask rule in Refresh and OnMouseClick from forcing that icon.
        /// </summary>
        bool                                                collect10001 = false;
        bool                                                collect10002 = false;
        /// <summary>
        /// Set by the collect reply when more buildings are queued; Logic sends the next one and
        /// clears it.
        /// </summary>
        bool                                                collectNext = false;
        private int                                         preNewerTask;

        private bool                                        beginCheckHotSale;
        Timer hotSaleTimer;

        static Dictionary<string, int> ph;

        /// <summary>
        /// Draws nothing until Refresh has found the city, and nothing while chat is shown.
        /// Sidebars closing here only queue the Normal state; Logic applies it.
        /// </summary>
        public void OnGUI(bool enabled)
        {
            if (cityData == null)
            {
                return;
            }
            if (isChatShow)
            {
                return;
            }
            GUI.enabled = true;

            // Same active-sidebar rectangle as in mapLogic, passed on to the top bar and system
            // buttons.
            Rect sidebarRect = new Rect();
            if (this.curState == State.Build && buildSidebar != null)
            {
                sidebarRect = new Rect(buildSidebar.rect);
            }
            else if (curState == State.Building && buildingSidebar != null)
            {
                sidebarRect = new Rect(buildingSidebar.rect);
            }
            else if (curState == State.Unlock && unlockSidebar != null)
            {
                sidebarRect = new Rect(unlockSidebar.rect);
            }


            if (SaveData.saveData.ShowBuildingLv)
            {
                foreach (Sprite2D spr in this.stage.maps[0].spritesInCamera)
                {
                    if (spr is BuildingSpr)
                    {
                        BuildingSpr building = (spr as BuildingSpr);
                        string level = building.data.Level.ToString();

                        // Screen rectangle padded by 30 px on each side, so badges near the edge
                        // are still drawn but ones far outside are skipped.
                        var viewRect = new Rect(-30, -30, Screen.width + 60, Screen.height + 60);

                        // The badge anchor is 15 world units below the building's position,
                        // converted to screen coordinates by the camera matrix.
                        var mpos = this.stage.camera.Trans.MultiplyPoint3x4(new Vector3(building.X, building.Y+15, 0));

                        if (!viewRect.Contains(new Vector2(mpos.x, mpos.y)))
                            continue;

						// A 25x21 box whose bottom edge sits at the anchor, centred on it
						// horizontally.
						Rect rect = new Rect(mpos.x - 12, mpos.y - 21, 25, 21);
						if (this.lvPanel != null)
						{
                            GUI2X.DrawTexture(rect, this.lvPanel);
						}
						GUI.color = Color.white;
                        GUI2X.Label(rect.Offset(new Vector2(0,-1)), level  , this.textStyleM);
                    }
                }
            }
            this.topBar.OnGUI(enabled, sidebarRect);
            SystemBtns.systemBtns.OnGUI(enabled, sidebarRect, this.OnSystemUICallback);
            // A sidebar's OnGUI returns true once it has finished closing; the reference is
            // dropped, and Normal is queued only if that sidebar's state is current.
            if (this.buildSidebar != null)
            {
                if (this.buildSidebar.OnGUI(enabled))
                {
                    this.buildSidebar = null;
                    if (this.curState == State.Build)
                    {
                        this.nextState = State.Normal;
                    }
                }
            }
            if (buildingSidebar != null)
            {
                if (buildingSidebar.OnGUI(enabled))
                {
                    buildingSidebar = null;
                    if (curState == State.Building)
                    {
                        this.nextState = State.Normal;
                    }
                }
            }
            if (unlockSidebar != null)
            {
                if (unlockSidebar.OnGUI(enabled))
                {
                    unlockSidebar = null;
                    if (curState == State.Unlock)
                    {
                        this.nextState = State.Normal;
                    }
                }
            }
        }
        /// <summary>
        /// Leaves the city: the main city returns to the space scene, and any other city returns to
        /// its planet scene with the city ID.
        /// </summary>
        protected void OnSystemUICallback()
        {
            if (this.cityID == Data.GameData.gameData.userData.MainCityID)
            {
                Game.game.ChangeScene(new Space.SpaceScene(), null);
            }
            else
            {
                Game.game.ChangeScene(new Planet.PlanetScene(), this.cityID);
            }
        }
        /// <summary>
        /// A Close command queues Normal. A null result clears the pending selection, which Logic
        /// then turns into a deselect and a return to Normal.
        /// </summary>
        protected  void BuildSidebarCallback(UIResult r)
        {
            if (r != null)
            {
                switch (r.cmd)
                {
                    case UIResult.CMD.Close:
                        this.nextState = State.Normal;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.nextSpr = null;
            }
        }

        protected  void BuildingSidebarCallback(UIResult r)
        {
            if (r != null)
            {
                switch (r.cmd)
                {
                    case UIResult.CMD.Close:
                        this.nextState = State.Normal;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.nextSpr = null;
            }
        }

        /// <summary>
        /// Converts the touch to world coordinates and selects the topmost hit sprite, or starts a
        /// resource collect when the hit building is ready. Example: touch (300,200) at scale 0.6
        /// with the camera at (100,50) gives world (600, 383.3).
        /// </summary>
        protected void OnMouseClick()
        {
            Camera2D camera = this.stage.camera;
            Vector2 pos = Touch.position;
            Vector2 worldPos = new Vector2(pos.x / camera.scale + camera.x, pos.y / camera.scale + camera.y);

            Sprite2D clickSpr = null;

            // Walks from the end of the list so that sprites added later, such as overlays, win
            // over the buildings under them.
            for (int i = this.stage.maps[0].sprites.Count - 1; i >= 0; i--)
            {
                Sprite2D spr = this.stage.maps[0].sprites[i];
                if (!spr.mouseEnabled || !spr.visible)
                {
                    continue;
                }
                if (spr.cdGroups == null || spr.cdGroups.Length == 0)
                {
                    continue;
                }
                // Only the first rectangle of the first collision group is tested, offset by the
                // sprite's position.
                Rect rect = spr.cdGroups[0][0];
                Rect spriteRect = new Rect(spr.X + rect.x, spr.Y + rect.y, rect.width, rect.height);
                if (spriteRect.Contains(worldPos))
                {
                    clickSpr = spr;
                    break;
                }
            }
            // Clicking the sprite that is already selected does nothing; a click on empty map
            // gives null and deselects.
            if (this.selectSpr != clickSpr)
            {
                BuildingSpr b = clickSpr as BuildingSpr;
                // Collecting is possible only in the player's own city (OldRoleID 0), on a
                // building with an AddResID that is not under construction.
                if (b != null && cityData.OldRoleID == 0
                    && b.data.AddResID > 0
                    && b.data.Status != BuildData.BuildStatus.Building
                    && b.data.Status != BuildData.BuildStatus.BuildWait)
                {
                    if (TimeUtil.getTimeRemaining(b.data.NextCollectTime).TotalMilliseconds <= 0 || ((!collect10001 && b.data.AddResID == 10001 && (GameData.gameData.userData.CurNewerTask == 91003 || GameData.gameData.userData.CurNewerTask == 92003 || GameData.gameData.userData.CurNewerTask == 93003))
                        || (!collect10002 && b.data.AddResID == 10002 && (GameData.gameData.userData.CurNewerTask == 91004 || GameData.gameData.userData.CurNewerTask == 92004 || GameData.gameData.userData.CurNewerTask == 93004))))
                    {
                        // A building already in flight or queued is not requested twice, but the
                        // collect sound still plays.
                        if (!this.collectResSerialnoDic.ContainsValue(b.data.ID) && !this.collectResSendQueue.Contains(b.data.ID) )
                        {
                            // With nothing pending, the command goes out now; otherwise it waits
                            // in the queue until the previous reply sets collectNext.
                            if (this.collectResSendQueue.Count == 0 && this.collectResSerialnoDic.Count == 0)
                            {
                                Data.GameData.gameData.OnSendCmdReturn += this.On_My_CityCollectRes;
                                this.collectResSerialnoDic.Add(Data.GameData.gameData.SendCmd(Data.GameCmd.My_CityCollectRes, false, cityData.CityID, b.data.ID), b.data.ID);
                            }
                            else
                            {
                                this.collectResSendQueue.Enqueue(b.data.ID);
                            }
                            // These flags record the first collection of each resource while
                            // CurNewerTask > 0, ending the forced-icon rule.
                            if (GameData.gameData.userData.CurNewerTask > 0)
                            {
                                collect10001 = b.data.AddResID == 10001 ? true : collect10001;
                                collect10002 = b.data.AddResID == 10002 ? true : collect10002;
                            }
                        }
                        Game.sfxSource.PlayOneShot(Sound.Collect);
                    }
                    else
                    {
                        // A building that is not ready yet is selected instead of collected.
                        this.nextSpr = clickSpr;
                    }
                }
                else
                {
                    this.nextSpr = clickSpr;
                }
            }
        }

        /// <summary>
        /// Removes itself on the first My_DailyPrize reply, so the prize message appears at most
        /// once per Init.
        /// </summary>
        protected void On_My_DailyPrize(GameEventArgs e)
        {
            if (e.cmd == GameCmd.My_DailyPrize)
            {
                Data.GameData.gameData.OnSendCmdReturn -= this.On_My_DailyPrize;
                if (e.code == "0")
                {
                    if (!string.IsNullOrEmpty(e.message))
                    {
                        MessageBox.Show(e.message, null, null, "OK");
                    }
                }
            }
        }

        /// <summary>
        /// Handles only replies whose serial number this scene sent; each one removes one handler
        /// subscription, matching the one added per send.
        /// </summary>
        protected void On_My_CityCollectRes(GameEventArgs e)
        {
            if (e.cmd == GameCmd.My_CityCollectRes && this.collectResSerialnoDic.ContainsKey(e.serialNo))
            {
                Data.GameData.gameData.OnSendCmdReturn -= this.On_My_CityCollectRes;
                this.collectResSerialnoDic.Remove(e.serialNo);

                if (e.code == "0")
                {
                    // Reads BuildID, AddResID and AddResCount from the CollectRes element of the
                    // reply.
                    int buildingID = e.data.Element("CollectRes").Element("BuildID").Int32Value();
                    int addResID = e.data.Element("CollectRes").Element("AddResID").Int32Value();
                    int addResCount = e.data.Element("CollectRes").Element("AddResCount").Int32Value();

                    BuildingSpr buildingSpr;
                    if (this.builderSprDic.TryGetValue(buildingID, out buildingSpr))
                    {
                        // Floating text 50 above the building; for example AddResID 10002 with
                        // count 120 reads "b+120". The NumSpr removes itself once its Logic
                        // returns true.
                        NumSpr numSpr = new NumSpr(buildingSpr.X, buildingSpr.Y - 50, this.stage.spriteSeeds);
                        numSpr.str = (addResID == 10001 ? "a+" : "b+")  + addResCount;
                        this.stage.maps[0].sprites.Add(numSpr);
                    }
                    // Refreshes immediately so the collect icon disappears without waiting for the
                    // timer.
                    this.Refresh(false);
                }

                // Runs on success and on failure, so an error reply still lets the next queued
                // building be sent.
                this.collectNext = this.collectResSendQueue.Count > 0;
            }
        }

        /// <summary>
        /// Toggled by the chat show and hide events; while true, Render and OnGUI draw nothing.
        /// </summary>
        bool isChatShow=false;
    }
}
