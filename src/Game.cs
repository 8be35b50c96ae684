/*
 * Drives the game from one current scene: Start sets up audio, a virtual 320-high screen and the
 * login scene, then Update renders and tracks FPS, FixedUpdate runs input, network, scene and
 * battle logic, and OnGUI draws the GUI layers. Scenes are swapped by ChangeScene or stacked with
 * PushScene and PopScene, each level with its own PopupManager. A network disconnect leads to a
 * re-entry attempt or a return to login.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start and null until then.
	/// </summary>
	public static Game game;
	
	public static int screenWidth;
	public static int screenHeight;

	public static AudioSource sfxSource;
	public static AudioSource bgmSource;
		
	private string fps = string.Empty;
	private float updateInterval = 1.0F;		
	
	public Scene.IScene scene;
	
	
	public PopupManager popupManager;
	
		
	private Stack<Scene.IScene> sceneStack = new Stack<Scene.IScene> ();
	
	private Stack<PopupManager> popupManagerStack = new Stack<PopupManager> ();
	
	
	public Vector3 guiScale = Vector3.one;

	private MyGUI.BroadcastUI broadcastUI;
	
	public Scene.War.BattleProcessor battleProcessor;

	//用于有背景蒙灰时屏蔽UI操作
	private bool lockScreen;

	private static List<string> onScreenDebugLogs = new List<string>();
	public static event GlobalEventHandler OnRestStaticValue; 
	/// <summary>
	/// Keeps only the latest 15 lines, dropping the oldest, for the label drawn at the end of
	/// OnGUI.
	/// </summary>
	public static void OnScreenDebugLog (string info)
	{
		if (onScreenDebugLogs.Count >= 15)
		{
			onScreenDebugLogs.RemoveAt(0);
		}
		onScreenDebugLogs.Add(info);
	}

	// Use this for initialization
	private void Start ()
	{
		game = this;
		Data.GameData.OnGameDataCreate += GameData_OnGameDataCreate;
		// Needs at least two AudioSource components on this object: the first plays music, the
		// second sound effects.
		AudioSource[] audioSources = GetComponents<AudioSource> ();
		bgmSource = audioSources [0];
		sfxSource = audioSources [1];

		bgmSource.mute = !SaveData.saveData.Bgm;
		sfxSource.mute = !SaveData.saveData.Sfx;
		
		screenHeight = 320;							
		SetScreen ();
		
		this.popupManager = new PopupManager ();
		this.battleProcessor = new Scene.War.BattleProcessor ();
		MyGUI.Share.ShareManager.instance.Init();
		this.ChangeScene (new Scene.Login.LoginScene (true), null);

		timeleft = this.updateInterval;
		this.broadcastUI = new MyGUI.BroadcastUI();
		NativeManager.clearLocacleNotificationNum();
		NativeManager.onDashboardShown += NativeManager_onDashboardShown;
		NativeManager.onViewDoGoBack += NativeManager_onViewDoGoBack;
		NativeManager.onSessionUserChanged += NativeManager_onUserChanged;
		NativeManager.PPInit (0, "PP_APP_KEY_PLACEHOLDER");
	}

	private void NativeManager_onSessionError (string msg)
	{
		MessageBox.Show(msg, null, null, "OK");
	}

	private void NativeManager_onViewDoGoBack ()
	{
		if (bgmSource.clip != null)
		{
			bgmSource.Stop();
			bgmSource.Play();
		}
	}

	private void NativeManager_onDashboardShown ()
	{
		if (bgmSource.isPlaying)
		{
			bgmSource.Stop();
		}
	}

	private void NativeManager_onUserChanged (string id)
	{
		if (scene != null && !(scene is Scene.Login.LoginScene))
		{
		}
	}

	private void SetScreen ()
	{
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;
		// Width keeps the screen's aspect at the 320 virtual height: a 1136x640 screen gives
		// ceil(320*1136/640) = 568.
		screenWidth = Mathf.CeilToInt (screenHeight * (float)Screen.width / Screen.height);
		
		// A 180-degree turn about X flips Y, and the shift of 160 times the aspect is half the
		// virtual width, e.g. 284 for 1136x640.
		Camera.mainCamera.worldToCameraMatrix = Matrix4x4.TRS (new Vector3 (-160f * ((float)Screen.width / Screen.height), 160f, 0f), Quaternion.AngleAxis (180, Vector3.right), Vector3.one);
		
		// A 640-high screen gives scale 2, or 1 when GUI2X.is2X halves it.
		float scale = GUI2X.is2X ? (float)Screen.height / (2 * screenHeight): (float)Screen.height / screenHeight;
		guiScale = new Vector3 (scale, scale, 1f);
	}

	private void GameData_OnGameDataCreate ()
	{
		// Handlers are attached to each newly created GameData instance, since the events belong
		// to that instance.
		Data.GameData.gameData.OnSendCmdReturn += new Data.GameEventHandler (gameData_OnSendCmdReturn);
		Data.GameData.gameData.OnDisconnect += gameData_OnDisconnect;
		this.battleProcessor.Stop ();
	}

	public void RestStaticValue ()
	{
		if (OnRestStaticValue != null)
			OnRestStaticValue();
	}

	private void gameData_OnDisconnect (Data.GameEventArgs e)
	{

		this.battleProcessor.Stop ();

		if (scene != null && !(scene is Scene.Login.LoginScene))
		{
			MessageBox.Show ("You have been disconnected from the server. Reconnecting...", null, (MessageBox.Result r) => {
				EnterGame_EventRemove();
				this.ChangeScene(new Scene.Login.LoginScene(false), null);
			}, "Cancel");

			// Re-entry is tried only when the cylero account is logged in, or Game Center is while
			// cylero is not mid-login; otherwise only the message box remains.
			if ((Data.AccountData.cylero.Logined || (Data.AccountData.cylero.state != Data.Cylero.State.Logining && Data.AccountData.gameCenter.Logined)))
			{
				EnterGame_EventAdd();
				// The uid goes in the first or third EnterGame argument depending on the account
				// type; PlayPhone ids get a PP prefix.
				switch (Scene.Login.LoginScene.useAccount)
				{
					case Scene.Login.LoginScene.UseAccount.GameCenter:
						Data.GameData.gameData.EnterGame(string.Empty, "1", Data.AccountData.gameCenter.uid);
						break;
					case Scene.Login.LoginScene.UseAccount.Cylero:
						Data.GameData.gameData.EnterGame(Data.AccountData.cylero.uid, "1", string.Empty);
						break;
					case Scene.Login.LoginScene.UseAccount.PlayPhone:
						Data.GameData.gameData.EnterGame("PP" + NativeManager.PPUserID(),"1", string.Empty);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Paired with EnterGame_EventRemove, which success, failure and Cancel all call, so handlers
	/// do not pile up across disconnects.
	/// </summary>
	void EnterGame_EventAdd ()
	{
		Data.GameData.gameData.OnEnterGameSucc +=  HandleGameDatagameDataOnEnterGameSucc;
		Data.GameData.gameData.OnEnterGameFail += HandleGameDatagameDataOnEnterGameFail;
	}
	
	void EnterGame_EventRemove ()
	{
		Data.GameData.gameData.OnEnterGameSucc -= HandleGameDatagameDataOnEnterGameSucc;
		Data.GameData.gameData.OnEnterGameFail -= HandleGameDatagameDataOnEnterGameFail;
	}
	void HandleGameDatagameDataOnEnterGameSucc (Data.GameEventArgs e)
	{
		EnterGame_EventRemove ();
		MessageBox.CloseAll ();
		// Battle processing, stopped on disconnect, resumes only after a successful re-entry.
		game.battleProcessor.Start ();
	}
	
	void HandleGameDatagameDataOnEnterGameFail (Data.GameEventArgs e)
	{
		EnterGame_EventRemove ();
		MessageBox.Show (e.message.ToNormal (), null, (MessageBox.Result r) => {
			this.ChangeScene (new Scene.Login.LoginScene (false), null);
		}, "OK");
	}
		
	private void gameData_OnSendCmdReturn (Data.GameEventArgs e)
	{
		// Code "0" means success; other codes show a box only with non-empty message text.
		if (Data.GameData.gameData.Logined && e.code != "0")
		{
			string msg = e.message.ToNormal();
			if (!string.IsNullOrEmpty (msg))			
			{
				MessageBox.Show (msg, null, null, "OK");
				Debug.LogWarning (e.code + ":" + e.message);
			}
		}
	}

	public void LockScreen ()
	{
		this.lockScreen = true;		
	}
	
	public void UnlockScreen ()
	{
		this.lockScreen = false;				
	}

	/// <summary>
	/// FPS碎片时间
	/// </summary>
	private float timeleft;

	/// <summary>
	/// FPS累积次数和
	/// </summary>
	private float accum;
	/// <summary>
	/// 渲染次数
	/// </summary>
	private int frames;

	private int lastScreenWidth;
	private int lastScreenHeight;

	// Update is called once per frame
	void Update ()
	{
		// Reset before rendering and flushed after, so each frame's draws start at depth zero and
		// are submitted together.
		Core.Image2D.zBuffer = 0f;
		
		if (this.scene != null) {
			this.scene.Render ();
		}		
		
		Core.DrawBatch.batch.Flush ();
		
		//计算FPS
		//FPS碎片时间
		timeleft -= UnityEngine.Time.deltaTime;
		//FPS累积次数和
		accum += (UnityEngine.Time.timeScale / UnityEngine.Time.deltaTime);
		++frames;
		
		// Interval ended - update FPS text and start new interval
		if (timeleft <= 0.0)
		{
			fps = (accum / frames).ToString ("f2");
			
			timeleft = this.updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}

	void FixedUpdate ()
	{
		//是否屏幕尺寸发生变化
		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
		{
			SetScreen(); 
		}

		Touch.Logic ();
		Data.GameData.gameData.Logic ();
		if (scene != null)
			scene.Logic(MyGUI.TutorialManager.Logic ()&& popupManager.Count == 0 && !this.lockScreen);
		this.battleProcessor.Logic ();
	}

	void OnGUI ()
	{
		UnityEngine.GUI.matrix = UnityEngine.Matrix4x4.Scale (this.guiScale);
		// Runs on each OnGUI call, which Unity makes several times per frame, so press edges
		// advance per call.
		GUITouch.Logic ();		
		
		bool tutorialAllowsInput = MyGUI.TutorialManager.CheckOnGUI(); //教程引导，开启时避免UI被触碰
	    bool guiEnabled = tutorialAllowsInput && popupManager.Count == 0 && !lockScreen; 
		
		GUI.skin.font = GUIStyles.midFont;
		GUI.enabled = true;
		if (scene != null)
			scene.OnGUI (guiEnabled);
		
		// GUI.enabled is reset after each layer so one layer disabling controls does not carry
		// into the next.
		UnityEngine.GUI.enabled = true;	
		broadcastUI.OnGUI (guiEnabled);
		UnityEngine.GUI.enabled = true;
		
		// Popups skip the popup-count check, so the open popup stays usable while it blocks the
		// scene.
		popupManager.OnGUI(!lockScreen && tutorialAllowsInput); //如果引导中的View消失则不再引导
		
		UnityEngine.GUI.enabled = true;		
		
		MyGUI.TutorialManager.OnGUI (); //教程引导，开启时避免UI被触碰，并显示引导箭头和对话
		
		UnityEngine.GUI.Label(new Rect(0, 20, 480, 400), String.Join("\n", onScreenDebugLogs.ToArray()));
	}
			
	public void ChangeScene (Scene.IScene scene, object args)
	{
		if (this.scene != null) {
			this.scene.Release ();
			this.scene = null;
		}
		// Scenes pushed under it are released too, with their popup managers.
		while (this.sceneStack.Count > 0) {
			this.sceneStack.Pop ().Release ();
		}
		this.popupManagerStack.Clear ();
		
		this.popupManager.Clear();

		// Frees assets left unused by the released scenes before the new scene loads its own.
		Resources.UnloadUnusedAssets ();

		if (scene != null) {
			scene.Init (args);
		}
		
		this.scene = scene;
	}
	
	public void PushScene (Scene.IScene scene, object args)
	{
		Debug.Log("PushScene");
		if (this.scene != null) {
            // The covered scene is kept without Release so PopScene can restore it as it was.
            sceneStack.Push(this.scene);
			this.scene = null;
		}		
		
        // Pushed even when no scene was current, so the two stacks can differ in size; PopScene
        // pops each only when non-empty.
        popupManagerStack.Push(popupManager);
		
		Resources.UnloadUnusedAssets ();
		
		if (scene != null) {
			scene.Init (args);
		}
		
		this.popupManager = new PopupManager ();
		this.scene = scene;
	}
	
	public void PopScene ()
	{
		if (this.scene != null) {
			this.scene.Release ();
			this.scene = null;
		}
		
		Resources.UnloadUnusedAssets ();
		
		if (this.sceneStack.Count > 0) {
			// With an empty stack the scene stays null.
			this.scene = this.sceneStack.Pop ();
		}
		
		if (this.popupManagerStack.Count > 0) {
			this.popupManager = this.popupManagerStack.Pop ();
		}
	}
}
