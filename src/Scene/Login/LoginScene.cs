/*
 * Runs the login screen as a state machine drawn from OnGUI. The constructor picks the first
 * state, and on each OnGUI pass any pending nextState becomes curState, gets its _Init call once,
 * and then the current state's _Render draws it. Popup, message box, native session and GameData
 * callbacks only write nextState, so every transition takes effect on the following OnGUI pass.
 * Init loads assets, clears shared game data and starts two coroutines that cache a server list
 * and notice text in PlayerPrefs. The main path is Menu → SelectServer → LoginWait; a missing role
 * detours through race selection, a sliding name-input page and role creation, then returns to
 * LoginWait.
 */
using System;
using Core;
using UnityEngine;
using System.Collections;
using Data;
using Data.Classes;
using LitJson;
using MyGUI;
using Scene.City;
using SystemUI;

namespace Scene.Login {
	public class LoginScene : IScene {
		//- 状态
		private enum State {
			None,
			Menu,
			SelectServer,
			LoginWait,
			LoginFail,
			SelectRace,
			TransToInputData,
			InputData,
			TransToSelectRace,
			CreateRoleWait,
			CreateRoleFail,
			GCLogin,	//- GameCenter正在登陆
			HFLogin,	//- Cylero正在登陆
			PPConnecting,	//-Connectting PlayPhone
		}
		//- 登陆方式
		public enum UseAccount {
			GameCenter,
			Cylero,
			PlayPhone
		}
		/// <summary>
		/// Chooses which account id LoginWait_Render passes to EnterGame; it defaults to
		/// UseAccount.PlayPhone and no code in this class assigns it.
		/// </summary>
		public static UseAccount useAccount = UseAccount.PlayPhone;
		
		
		/// <summary>
		/// curState is what OnGUI draws; nextState is a pending request, with None meaning no
		/// change. Setting nextState to the current state runs that state's _Init again.
		/// </summary>
		private State curState;
		private State nextState;
		
		/// <summary>
		/// GUIStyle
		/// </summary>
		private GUIStyle textFieldStyle;
		private GUIStyle btnStyle = GUIStyles.button;
		private GUIStyle btnStyleLarge;
		private GUIStyle noticeTextStyle;
		
		private Texture bg;
		private string message;
		
		//- SelectRace
		private Texture figure1;
		private Texture figure2;
		private Texture figure3;
		private GUIStyle selectRaceBottom;
		/// <summary>
		/// 0 means no figure picked; 1 to 3 match figure1 to figure3. It enables the Next button
		/// and is sent to CreateUserRole.
		/// </summary>
		private int selectRace;
		
		//- InputData
		private GUIStyle inputDataBottom;
		private GUIStyle inputDataFrame;
		
		
		/// <summary>
		/// Both names are capped at 10 characters by their TextFields and must be non-empty before
		/// Complete is enabled.
		/// </summary>
		private string roleName = string.Empty;
		private string baseName = string.Empty;
		

		private GUIStyle smallText;
		
		private ScrollLabel noticeLabel;
		private Texture2D noticeImg;
		
		//- Trans
		private Vector2 transPos;
		
		//- 登入石和表情Icon
		private Texture2D gameCenterIcon;
		private Texture2D cyleroIcon;
		private Texture2D facebookIcon;
		private Texture2D twitterIcon;
		private Texture2D optionIcon;
		
		private string[] hosts = new string[] {
			"gameserver.example",
		};
		
		/// <summary>
		/// Filled from the PlayerPrefs "notice" cache in Init, then replaced when _GetNotice
		/// succeeds.
		/// </summary>
		private string notice = "";
		
		/// <summary>
		/// 登陆的超时
		/// </summary>
		public Timer timeout = new Timer(20000, 1);
		
		//- 等待登陆消息框
		private MessageBox waitMsgBox;
		
		private bool toReg = false;
		
		private MessageBox loginWaitMsgBox;
		
		/// <summary>
		/// When checkPlayPhone is true, the native UI command handler is subscribed and the screen
		/// starts in PPConnecting; Release removes that handler. Both branches leave curState as
		/// None so that the first OnGUI pass runs the chosen state's _Init.
		/// </summary>
		public LoginScene(bool checkPlayPhone)
		{
			if (checkPlayPhone)
			{
				NativeManager.onSessionExecUICommandReceived += NativeManager_onSessionExecUICommandReceived;
				
				this.curState = State.None;
				this.nextState = State.PPConnecting;
			}
			else
			{
				this.curState = State.None;
				this.nextState = State.Menu;
			}
		}
		
		public string SceneName {
			get {
				return "Login";
			}
		}

		
		/// <summary>
		/// The four custom styles are built together behind the textFieldStyle null check, so they
		/// are created once per instance. Icons reload on every call. GameData.Dispose drops any
		/// previous session's data before a new login. The title music is restarted only when
		/// another clip is playing, so it keeps playing across repeated Init calls.
		/// </summary>
		public void Init (object args) {
			bg = (Texture)Resources.Load("login/bg");
			
			if (textFieldStyle == null) {
				textFieldStyle = new GUIStyle();
				textFieldStyle.normal.textColor = Color.white;
				textFieldStyle.font = GUIStyles.largeFont;
				textFieldStyle.alignment = TextAnchor.MiddleLeft;
				
				smallText = new GUIStyle(GUIStyles.textFieldWhite);
				smallText.font = GUIStyles.smallFont;
				smallText.clipping = TextClipping.Overflow;
				smallText.normal.textColor = Color.yellow;
				
				btnStyleLarge = new GUIStyle(GUIStyles.button);
				btnStyleLarge.font = GUIStyles.largeFont;
				
				noticeTextStyle = new GUIStyle(textFieldStyle);
				noticeTextStyle.wordWrap = true;
			}
			
			cyleroIcon = (Texture2D)Resources.Load("icon/cylero", typeof(Texture2D));
			facebookIcon = (Texture2D)Resources.Load("icon/facebook", typeof(Texture2D));
			twitterIcon = (Texture2D)Resources.Load ("icon/twitter", typeof(Texture2D));
			gameCenterIcon = (Texture2D)Resources.Load ("icon/gameCenter", typeof(Texture2D));
			optionIcon = (Texture2D)Resources.Load ("icon/option", typeof(Texture2D));
			noticeImg = GUI2X.Load("login/noticeBG");
			noticeLabel = new ScrollLabel();
			
			Game.game.RestStaticValue();
			
			if (Game.bgmSource.clip != Sound.title) {
				Game.bgmSource.Stop();
				Game.bgmSource.clip = Sound.title;
				Game.bgmSource.Play();
			}
			
			GameData.Dispose();
			
			notice = PlayerPrefs.GetString("notice", string.Empty);
			
			Game.game.StartCoroutine(_GetServerList());
			Game.game.StartCoroutine(_GetNotice());
		}
		
		/// <summary>
		/// Requests the server list from a randomly chosen host, adding a random v value from 0 to
		/// 99 so the URL varies between requests. Each entry is stored as "name,url" and entries
		/// are joined with "|", so two servers become "A,url1|B,url2" under the "serverList" key.
		/// </summary>
		private IEnumerator _GetServerList() {
			WWW http = null;
			if (Application.platform == RuntimePlatform.Android)
			{
				http = new WWW("http://" + hosts[UnityEngine.Random.Range(0, hosts.Length)] + "/share/list_android.aspx?v=" + UnityEngine.Random.Range(0, 100));
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				http = new WWW("http://" + hosts[UnityEngine.Random.Range(0, hosts.Length)] + "/share/list.aspx?v=" + UnityEngine.Random.Range(0, 100));
				Debug.Log("isiPhone");
			}
			
			// Suspends the coroutine until the download completes.
			yield return http;
			
			try
			{
				Debug.Log(http.text);
				JsonData json = JsonMapper.ToObject(http.text);
				// Only a positive code replaces the cached list; zero, a negative code or any
				// exception leaves the previous PlayerPrefs value in place, and the exception is
				// just logged.
				int code = Convert.ToInt32(json["code"].ToString());
				if (code > 0)
				{
					JsonData serverList = json["serverList"];
					var list = new System.Collections.Generic.List<string>();
					for (int i = 0; i < serverList.Count; ++i)
					{
						JsonData item = serverList[i];
						list.Add(item["name"].ToString().Trim() + "," + item["url"].ToString().Trim());
					};
					PlayerPrefs.SetString("serverList", string.Join("|", list.ToArray()));
					PlayerPrefs.Save();
				}
			}
			catch(Exception e)
			{
				Debug.Log(e);
			}
		}
		
		/// <summary>
		/// Same request pattern as _GetServerList. Each message is trimmed and the messages are
		/// joined with blank lines, so ["a","b"] becomes "a\n\nb". The result is written both to
		/// the field shown this session and to PlayerPrefs for the next Init.
		/// </summary>
		private IEnumerator _GetNotice() {
			WWW http = null;
			if (Application.platform == RuntimePlatform.Android)
			{
				http = new WWW("http://" + hosts[UnityEngine.Random.Range(0, hosts.Length)] + "/share/notice_android.aspx?v=" + UnityEngine.Random.Range(0, 100));
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				http = new WWW("http://" + hosts[UnityEngine.Random.Range(0, hosts.Length)] + "/share/notice.aspx?v=" + UnityEngine.Random.Range(0, 100));
			}
			
			yield return http;
			
			try
			{
				Debug.Log(http.text);
				JsonData json = JsonMapper.ToObject(http.text);
				int code = Convert.ToInt32(json["code"].ToString());
				if (code > 0)
				{
					JsonData ns = json["notice"];
					var tmp = new System.Collections.Generic.List<string>();
					for(int i = 0; i < ns.Count; ++i)
					{
						JsonData j = ns[i];
						tmp.Add(j["msg"].ToString().Trim());
					}
					notice = string.Join("\n\n", tmp.ToArray());
					PlayerPrefs.SetString("notice", notice);
					PlayerPrefs.Save();
				}
			}
			catch(Exception e)
			{
				Debug.Log(e);
			}
		}

		/// <summary>
		/// 处理场景卸载时的清理工作
		/// </summary>
		public void Release()
		{
			// Removing a handler that was never added has no effect on a C# event, so this is
			// harmless when the constructor skipped the subscription.
			NativeManager.onSessionExecUICommandReceived -= NativeManager_onSessionExecUICommandReceived;
        }
		
		/// <summary>
		/// 处理场景逻辑
		/// </summary>
		public void Logic(bool enabled) {
		}
		
		public void Render() {
		}
		
		public void OnGUI (bool enabled) {
			// The background is drawn first on every pass, under whatever the current state
			// renders.
			GUI2X.DrawTexture(new Rect(0, 0, Game.screenWidth, Game.screenHeight), bg, ScaleMode.StretchToFill);
			
			// Recolors smallText only for the version label and restores it afterwards, so other
			// uses of smallText keep the yellow set in Init.
			var temp = smallText.normal.textColor;
			smallText.normal.textColor = GUIStyles.ColorNormal;
			GUI2X.Label(new Rect(Game.screenWidth - 40, Game.screenHeight - 16, 50, 16), "Ver 1.2.3", smallText);
			smallText.normal.textColor = temp;
			
			// 检查下一个状态
			if (nextState != State.None) {
				curState = nextState;
				nextState = State.None;
				
				switch (curState) {
				case State.SelectServer:
					this.SelectServer_Init();
					break;
				case State.LoginWait:
					this.LoginWait_Init();
					break;
				case State.LoginFail:
					this.LoginFail_Init();
					break;
				case State.SelectRace:
					this.SelectRace_Init();
					break;
				case State.TransToInputData:
					this.TransToInputData_Init();
					break;
				case State.TransToSelectRace:
					this.TransToSelectRace_Init();
					break;
				case State.CreateRoleWait:
					this.CreateRoleWait_Init();
					break;
				case State.CreateRoleFail:
					this.CreateRoleFail_Init();
					break;
				case State.Menu:
					this.Menu_Init();
					break;
				case State.PPConnecting:
					this.PPConnecting_Init();
					break;
				}
			}
			
			// 绘制当前状态
			switch (curState) {
			case State.Menu:
				Menu_Render(enabled);
				break;
			case State.SelectRace:
				this.SelectRace_Render(enabled, new Vector2(0, 0));
				break;
			case State.TransToInputData:
				this.TransToInputData_Render(enabled);
				break;
			case State.InputData:
				this.InputData_Render(enabled, new Vector2(0, 0));
				break;
			case State.TransToSelectRace:
				this.TransToSelectRace_Render(enabled);
				break;
			case State.LoginWait:
				this.LoginWait_Render(enabled);
				break;
			case State.PPConnecting:
				this.PPConnecting_Render(enabled);
				break;
			}
		}
		
		private void Menu_Init()
		{
			NativeManager.PPBtnShow();
		}
		
		/// <summary>
		/// Places a 140-wide group centered in the right half of the screen: with screenWidth 480,
		/// X is 240 and the group's left edge is 240 + (240 - 140) / 2 = 290. If the native user is
		/// already logged in, the button moves to SelectServer; otherwise it opens the native
		/// dashboard and the state stays Menu.
		/// </summary>
		private void Menu_Render(bool enabled)
		{
			const int w = 140;
			int X = Game.screenWidth >> 1;
			GUI2X.BeginGroup(new Rect(X + ((X - w) >> 1), 160, w, 160));
			// 按钮
			int x = 0;
			int y = 0;
			int height = 36;
			
			GUI.enabled = enabled;
			if (NativeManager.PPIsUserLoggedIn())
			{
				if(SoundButton.OnGUI(new Rect(x, y, w, height), "Enter Game", btnStyleLarge))
					nextState = State.SelectServer;
			}
			else
			{
				if(SoundButton.OnGUI(new Rect(x, y, w, height), "Login", btnStyleLarge))
					NativeManager.PPShowDashboard();
			}
			
			GUI.enabled = true;
			GUI2X.EndGroup();
			
			// 公告板
			int rw = 210;
			// The notice board's right edge sits on the screen's center line, because its left
			// edge is X minus its width.
			Rect r = new Rect(X - rw, 100, rw, 158);
			GUI2X.DrawTexture(r, noticeImg);
			noticeLabel.OnGUI(r, notice, new RectOffset(14, 14, 32, 14), null, noticeTextStyle, enabled);
			
			// 设置按钮
			Rect optBtnR = new Rect(Game.screenWidth - 20 - 32, Game.screenHeight - 50, 32, 32);
			GUI2X.DrawTexture(optBtnR, optionIcon);
			
			// The option icon is drawn as a plain texture and checked with a raw touch hit test
			// instead of a GUI button.
			if (enabled && GUITouch.IsGUIRectClick(optBtnR)) {
				new OptionUI(true).AddToPopup();
			}
		}
		
		/// <summary>
		/// Acts only on "OnLoginScreenWait" while in PPConnecting; other commands, or this command
		/// in any other state, are ignored.
		/// </summary>
		void NativeManager_onSessionExecUICommandReceived (string cmd)
		{
			if (cmd == "OnLoginScreenWait")
			{
				if (curState == State.PPConnecting)
				{
					nextState = State.Menu;
				}
			}
		}
		
		private void PPConnecting_Init()
		{
			NativeManager.PPBtnShow();
		}
		
		/// <summary>
		/// Polls the native login on every pass. Once a user is logged in it skips Menu and goes
		/// straight to SelectServer.
		/// </summary>
		private void PPConnecting_Render(bool enabled)
		{
			const int w = 140;
			int X = Game.screenWidth >> 1;
			
			// 按钮
			GUI.enabled = enabled;
			GUI2X.Label(new Rect(X + ((X - w) >> 1), 160, w, 36), "Connecting...", textFieldStyle);
			
			// 公告板
			int rw = 210;
			Rect r = new Rect(X - rw, 100, rw, 158);
			GUI2X.DrawTexture(r, noticeImg);
			noticeLabel.OnGUI(r, notice, new RectOffset(14, 14, 32, 14), null, noticeTextStyle, enabled);
			
			if (NativeManager.PPIsUserLoggedIn())
			{
				nextState = State.SelectServer;
			}
		}
		
		/// <summary>
		/// 初始化GameCenter登陆界面
		/// </summary>
		private void GCLogin_Init() {
			timeout.Reset();
			timeout.Start();
			
			waitMsgBox = MessageBox.Show("Authenticating... \nPlease wait!");
		}
		
		/// <summary>
		/// 绘制GameCenter登陆界面
		/// </summary>
		private void GCLogin_Render(bool enabled) {
			// While the wait box is open, each pass checks for failure or timeout first, then for
			// success.
			if (waitMsgBox != null && waitMsgBox.IsShown) {
				if (AccountData.gameCenter.state == GameCenter.State.Failed || timeout.Logic()) {
					
					// Authenticate失败或者超时
					MessageBox.Show("Authenticate failed!", null, delegate(MessageBox.Result r) {
						nextState = State.Menu;
					}, new string[] {
						"OK"
					});	
				}
				else if (AccountData.gameCenter.Logined) {
					// Authenticate成功
					MessageBox.CloseAll();
					nextState = State.SelectServer;
				}
			}
		}
		
		/// <summary>
		/// 初始化Cylero账号登陆界面
		/// </summary>
		private void HFLogin_Init() {
			// The popup's result picks the next state: success moves to SelectServer, anything
			// else returns to Menu.
			Game.game.popupManager.AddPopup(new HFLoginUI(delegate(bool sucess) {
				if (sucess) {
					nextState = State.SelectServer;
				}
				else {
					nextState = State.Menu;
				}
			}, toReg));
		}		
		
		/// <summary>
		/// 初始化服务器选择界面
		/// </summary>
		private void SelectServer_Init() {
			NativeManager.PPBtnShow();
			// Confirming in the server popup leads to LoginWait; cancelling returns to Menu.
			new SelectServerUI(delegate(bool ok) {
				if (ok) {
					nextState = State.LoginWait;
				}
				else {
					nextState = State.Menu;
				}
			}).AddToPopup();
		}
		
		/// <summary>
		/// Subscribes to the three GameData outcome events before showing the wait box. Its Cancel
		/// callback unsubscribes, disposes GameData and returns to Menu.
		/// </summary>
		private void LoginWait_Init() {
			NativeManager.PPBtnHide();
			// 进入游戏
			EnterGame_EventAdd();				
				
			loginWaitMsgBox = MessageBox.Show ("Entering game... \nPlease wait!", null, delegate(MessageBox.Result r){
				EnterGame_EventRemove();
				GameData.Dispose();
				nextState = State.Menu;
			}, new string[] {"Cancel"} );
		}
		
		/// <summary>
		/// Clearing loginWaitMsgBox on the first pass makes EnterGame run once per LoginWait_Init,
		/// even though this method is called on every frame.
		/// </summary>
		private void LoginWait_Render(bool enabled)
		{
			// 防止重复发送
			if (loginWaitMsgBox != null && loginWaitMsgBox.IsShown)
			{
				loginWaitMsgBox = null;
				
				switch (useAccount) {
				case UseAccount.GameCenter:
					// GameCenter登陆
					Data.GameData.gameData.EnterGame(string.Empty, "1", AccountData.gameCenter.uid);
					break;
				case UseAccount.Cylero:
					Data.GameData.gameData.EnterGame(AccountData.cylero.uid, "1", string.Empty);
					break;
				case UseAccount.PlayPhone:
					// The PlayPhone id is sent with a "PP" prefix, so a native id of 12345 is sent
					// as "PP12345".
					Data.GameData.gameData.EnterGame("PP" + NativeManager.PPUserID(), "1", string.Empty);
					Debug.Log("UserID = PP" + NativeManager.PPUserID());
					break;
				}
			}
		}
		
		/// <summary>
		/// 初始化登陆失败后的界面
		/// </summary>
		private void LoginFail_Init() {
			MessageBox.Show(this.message, null, delegate (MessageBox.Result r) {
				nextState = State.Menu;
			}, new string[] {"OK"});
		}

		/// <summary>
		/// 初始化选择种族
		/// </summary>
		private void SelectRace_Init() {
			// Each asset loads only while its field is still null, so it is reused on later visits
			// to this state.
			if (selectRaceBottom == null) {
				selectRaceBottom = new GUIStyle();
				selectRaceBottom.normal.background = (Texture2D)Resources.Load("login/selectRaceBottom", typeof(Texture2D));
				selectRaceBottom.border = new RectOffset(4, 4, 4, 4);
			}
			if (figure1 == null) {
				figure1 = (Texture)Resources.Load("login/figure1");
			}
			if (figure2 == null) {
				figure2 = (Texture)Resources.Load("login/figure2");
			}
			if (figure3 == null) {
				figure3 = (Texture)Resources.Load("login/figure3");
			}
		}
		
		/// <summary>
		/// The chosen figure is drawn white and the others gray; a click inside a figure's
		/// rectangle selects it. race1 is centered at x = 90, race2 sits near the right edge and
		/// race3 is in the middle, with all bottoms 60 pixels above the screen bottom.
		/// </summary>
		private void SelectRace_Render(bool enabled, Vector2 offset) {
			GUI2X.BeginGroup(new Rect(offset.x, offset.y, Game.screenWidth, Game.screenHeight));
			GUI.color = selectRace == 1 ? Color.white : Color.gray;
			Rect race1 = new Rect(90 - (figure1.width >> 1), Game.screenHeight - 60 - figure1.height, figure1.width, figure1.height);
			GUI2X.DrawTexture(race1, figure1);
			
			if (enabled && GUITouch.IsClick && race1.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position))) {
				selectRace = 1;
			}
			
			GUI.color = selectRace == 2 ? Color.white : Color.gray;
			Rect race2 = new Rect(Game.screenWidth - 90 - (figure1.width >> 1), Game.screenHeight - 60 - figure2.height, figure2.width, figure2.height);
			GUI2X.DrawTexture(new Rect(Game.screenWidth - 90 - (figure1.width >> 1), Game.screenHeight - 60 - figure2.height, figure2.width, figure2.height), figure2);
			if (enabled && GUITouch.IsClick && race2.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position))) {
				selectRace = 2;
			}
			
			GUI.color = selectRace == 3 ? Color.white : Color.gray;
			Rect race3 = new Rect((Game.screenWidth - figure1.width) >> 1, Game.screenHeight - 60 - figure3.height, figure3.width, figure3.height);
			GUI2X.DrawTexture(new Rect((Game.screenWidth - figure1.width) >> 1, Game.screenHeight - 60 - figure3.height, figure3.width, figure3.height), figure3);
			if (enabled && GUITouch.IsClick && race3.Contains(GUI2X.ScreenToGUIPoint(GUITouch.position))) {
				selectRace = 3;
			}
			
			GUI.color = Color.white;
			
			Rect toolsRect = new Rect(6, Game.screenHeight - 56, Game.screenWidth - 12, 45);
			GUI2X.BeginGroup(toolsRect, selectRaceBottom);
			int w = 80;
			int h = 29;
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(new Rect(9, (toolsRect.height - h) / 2, w, h), "< Previos", btnStyle)) {
				nextState = State.Menu;
			}
			// Next stays disabled until a figure has been chosen.
			GUI.enabled = enabled && selectRace>0;
			if (SoundButton.OnGUI(new Rect(toolsRect.width - 9 - w, (toolsRect.height - h) / 2, w, h), "Next >", btnStyle)) {
				nextState = State.TransToInputData;
			}
			GUI2X.EndGroup();
			// The two EndGroup calls close the toolbar group and then the page group opened with
			// offset.
			GUI2X.EndGroup();
			
			GUI.enabled = true;
		}
		
		private void TransToInputData_Init() {
			this.InitInputData();
			transPos = new Vector2(0, 0);
		}
		
		/// <summary>
		/// Draws both pages disabled and moves them left at 1000 per second. At a deltaTime of 0.02
		/// that is 20 per frame, so a 480-wide screen takes about 24 frames. Overshoot is clamped
		/// to -screenWidth, and only then does the state switch to InputData.
		/// </summary>
		private void TransToInputData_Render(bool enabled) {
			this.SelectRace_Render(false, transPos);
			this.InputData_Render(false, new Vector2(transPos.x + Game.screenWidth, 0));
			
			if (transPos.x > -Game.screenWidth) {
				transPos.x -= Time.deltaTime * 1000f;
			}
			
			if (transPos.x < -Game.screenWidth) {
				transPos.x = -Game.screenWidth;
				nextState = State.InputData;
			}
		}
		
		/// <summary>
		/// Loads the frame and toolbar styles once; TransToInputData_Init calls this because
		/// InputData has no _Init of its own.
		/// </summary>
		private void InitInputData() {
			if (inputDataBottom == null) {
				inputDataBottom = new GUIStyle();
				inputDataBottom.normal.background = (Texture2D)Resources.Load("login/inputDataBottom", typeof(Texture2D));
				inputDataBottom.border = new RectOffset(4, 4, 4, 4);
			}
			
			if (inputDataFrame == null) {
				inputDataFrame = new GUIStyle();
				inputDataFrame.normal.background = (Texture2D)Resources.Load("login/inputDataFrame", typeof(Texture2D));
				inputDataFrame.border = new RectOffset(4, 4, 4, 4);
			}
		}
		
		/// <summary>
		/// Takes offset so the transitions can draw this page shifted while it is disabled.
		/// </summary>
		private void InputData_Render(bool enabled, Vector2 offset) {
			GUI2X.BeginGroup(new Rect(offset.x, offset.y, Game.screenWidth, Game.screenHeight));
			
			int w = 420;
			int h = 118;
			Rect r = new Rect((Game.screenWidth - w) >> 1, 72, w, h);
			GUI2X.BeginGroup(r, inputDataFrame);
			GUI.enabled = enabled;
			this.roleName = GUI2X.TextField(new Rect(215, 23, 210, 32), this.roleName, 10, this.textFieldStyle);
			this.baseName = GUI2X.TextField(new Rect(215, 60, 210, 32), this.baseName, 10, this.textFieldStyle);
			GUI.enabled = true;
			GUI2X.EndGroup();
			
			GUI.color = Color.white;
			
			Rect toolsRect = new Rect(6, Game.screenHeight - 56, Game.screenWidth - 12, 45);
			GUI.enabled = true;
			GUI2X.BeginGroup(toolsRect, inputDataBottom);
			w = 80;
			h = 29;
			GUI.enabled = enabled;
			if (SoundButton.OnGUI(new Rect(9, (toolsRect.height - h) / 2, w, h), "< Previos", btnStyle)) {
				nextState = State.TransToSelectRace;
			}
			
			// Complete needs both names to be non-empty as well as enabled input.
			GUI.enabled = enabled && !string.IsNullOrEmpty(roleName) && !string.IsNullOrEmpty(baseName);
			if (SoundButton.OnGUI(new Rect(toolsRect.width - 9 - w, (toolsRect.height - h) / 2, w, h), "Complete >", btnStyle)) {
				nextState = State.CreateRoleWait;
			}
			GUI2X.EndGroup();
			GUI2X.EndGroup();
			
			GUI.enabled = true;
		}
		
		private void TransToSelectRace_Init() {
			// Starts from the fully slid position; TransToSelectRace_Render moves the pages right
			// until x reaches 0.
			transPos = new Vector2(-Game.screenWidth, 0);
		}
		
		private void TransToSelectRace_Render(bool enabled) {
			this.SelectRace_Render(false, transPos);
			this.InputData_Render(false, new Vector2(transPos.x + Game.screenWidth, 0));
			
			if (transPos.x < 0) {
				transPos.x += Time.deltaTime * 1000f;
			}
			
			if (transPos.x > 0) {
				transPos.x = 0f;
				nextState = State.SelectRace;
			}
		}
		
		/// <summary>
		/// 初始化创建角色等待界面
		/// </summary>
		private void CreateRoleWait_Init() {
			// The wait box is shown before the events are subscribed and the request is sent.
			// Cancel unsubscribes and returns to InputData, keeping the typed names.
			MessageBox.Show("Creating character...", null, delegate(MessageBox.Result r) {
				CreateRole_EventRemove();
				nextState = State.InputData;
			}, new string[] {"Cancel"});
			CreateRole_EventAdd();
			Data.GameData.gameData.CreateUserRole(AccountData.username, AccountData.userkey, roleName, baseName, selectRace);
		}
		
		/// <summary>
		/// 初始化创建角色失败界面
		/// </summary>
		private void CreateRoleFail_Init() {
			MessageBox.Show(message, null, delegate(MessageBox.Result r) {
				nextState = State.InputData;
			}, new string[] {"OK"});
		}
		
		
		/// <summary>
		/// Always paired with EnterGame_EventRemove. Every handler below removes all three events,
		/// so only the first outcome of a request is handled.
		/// </summary>
		private void EnterGame_EventAdd() {
			GameData.gameData.OnEnterGameSucc += HandleGameDatagameDataOnEnterGameSucc;
			GameData.gameData.OnEnterGameFail += HandleGameDatagameDataOnEnterGameFail;
			GameData.gameData.OnNeedCreateUserRole += HandleGameDatagameDataOnNeedCreateUserRole;
		}
		
		private void EnterGame_EventRemove() {
			GameData.gameData.OnEnterGameSucc -= HandleGameDatagameDataOnEnterGameSucc;
			GameData.gameData.OnEnterGameFail -= HandleGameDatagameDataOnEnterGameFail;
			GameData.gameData.OnNeedCreateUserRole -= HandleGameDatagameDataOnNeedCreateUserRole;
		}
		
		private void CreateRole_EventAdd() {
			GameData.gameData.OnCreateUserRoleSucc += HandleGameDatagameDataOnCreateUserRoleSucc;
			GameData.gameData.OnCreateUserRoleFail += HandleGameDatagameDataOnCreateUserRoleFail;
		}
		
		private void CreateRole_EventRemove() {
			GameData.gameData.OnCreateUserRoleSucc -= HandleGameDatagameDataOnCreateUserRoleSucc;
			GameData.gameData.OnCreateUserRoleFail -= HandleGameDatagameDataOnCreateUserRoleFail;
		}
		
		/// <summary>
		/// Stores the server message so that CreateRoleFail_Init can display it.
		/// </summary>
		private void HandleGameDatagameDataOnCreateUserRoleFail(GameEventArgs e) {
			CreateRole_EventRemove();
			
			message = e.message;
			nextState = State.CreateRoleFail;
		}
		
		/// <summary>
		/// Success goes back to LoginWait, which sends EnterGame again now that the role exists.
		/// </summary>
		private void HandleGameDatagameDataOnCreateUserRoleSucc(GameEventArgs e) {
			CreateRole_EventRemove();
				
			nextState = State.LoginWait;
		}

		/// <summary>
		/// Saves the account, closes the open boxes and chat, then switches to CityScene before
		/// starting the battle processor and saving soldiers.
		/// </summary>
		private void HandleGameDatagameDataOnEnterGameSucc(GameEventArgs e) {
			EnterGame_EventRemove();
			AccountData.cylero.Save();
			MessageBox.CloseAll();
			ChatUI.chatUI.Close();
			Game.game.ChangeScene(new CityScene(), null);
			Game.game.battleProcessor.Start();
			HeroData.SoldierSaveAll();
			
			// GameCenter friends are fetched when the logged-in uid differs from the stored ID;
			// Facebook and Twitter friends are fetched only when no ID is stored yet.
			if (AccountData.gameCenter.Logined && AccountData.gameCenter.uid != GameData.gameData.userData.GameCenterID) {
					AccountData.gameCenter.GetFriends();
			}
			if (AccountData.facebook.Logined && string.IsNullOrEmpty(GameData.gameData.userData.FacebookID)) {
				AccountData.facebook.GetFriends();
			}
			if (AccountData.twitter.Logined && string.IsNullOrEmpty(GameData.gameData.userData.TwitterID)) {
				AccountData.twitter.GetFriends();
			}
			
			StoreUI.Init();
		}
		
		/// <summary>
		/// The message is kept for LoginFail_Init, whose OK button returns to Menu.
		/// </summary>
		private void HandleGameDatagameDataOnEnterGameFail(GameEventArgs e) {
			EnterGame_EventRemove();
			message = e.message;
			nextState = State.LoginFail;
		}
		
		/// <summary>
		/// Closes the entering-game wait box and starts the race and name flow that creates the
		/// missing role.
		/// </summary>
		private void HandleGameDatagameDataOnNeedCreateUserRole(GameEventArgs e)
		{
			EnterGame_EventRemove();
			MessageBox.CloseAll();
			nextState = State.SelectRace;
		}
	}
}
