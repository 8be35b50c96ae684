using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Data;
using Data.Enums;
using Data.Classes;
using Core;
using Core.Timers;

namespace MyGUI.Share
{
	/// <summary>
	/// Singleton that stores pending user events from the server and takes one off the queue every
	/// 3 s to offer it in a ShareUI.
	/// </summary>
	class ShareManager
	{
		private static ShareManager _instance;
		private Queue<UserEventData> queue;
		private string serialNo;
		public bool enabled;
		private Core.Timer timer;

		private ShareManager()
		{
			queue = new Queue<UserEventData>();
			timer = new Core.Timer(3000);
		}

		public static ShareManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ShareManager();
				}
				return _instance;
			}
		}

		public void Logic(bool enabled)
		{
			bool wasEnabled = this.enabled;
			this.enabled = enabled;
			if (enabled && !timer.started)
			{
				timer.Start();
			}

			// Runs straight away when it is first enabled, and after that only when the 3000 ms
			// timer fires.
			if (enabled && (wasEnabled != enabled || timer.Logic()))
			{
				// Waits while the new-player task is still active (CurNewerTask not 0) or a
				// ShareUI is already showing, so only one share popup appears at a time.
				if (GameData.gameData.userData.CurNewerTask == 0 && queue.Count > 0
					&& !Game.game.popupManager.popupWindows.Any(window => window is ShareUI))
				{
					UserEventData data = queue.Dequeue();
					if (data.EventID == 1000)
					{
						MessageBox.Show("Congratulation, you've complate all recruit quest.\n", null, null, "OK");
					}
					new ShareUI(data.ID, data.EventID, true, true, OnUIReturn).AddToPopup();
				}
			}
		}

		public void Init()
		{
			GameData.OnGameDataCreate += new GlobalEventHandler(GameData_onGameDataCreate);
		}

		void GameData_onGameDataCreate()
		{
			GameData.gameData.OnEventChange += new GameEventHandler(instance.OnEventChange);
		}

		void OnUIReturn(UIResult r)
		{
		}

		private void OnEventChange(GameEventArgs args)
		{
			GameData.gameData.OnSendCmdReturn -= gameData_OnSendCmdReturn;
			GameData.gameData.OnSendCmdReturn += new GameEventHandler(gameData_OnSendCmdReturn);
			// The serial number ties the reply to this particular request; with overlapping
			// requests only the latest reply is taken, as each lists every pending event.
			serialNo = GameData.gameData.SendCmd(GameCmd.My_EventList, false, new object[] { 1 });
		}

		void gameData_OnSendCmdReturn(GameEventArgs args)
		{
			// Unsubscribes only on the reply that matches, so unrelated command replies leave the
			// handler attached.
			if (args.cmd == GameCmd.My_EventList && serialNo == args.serialNo)
			{
				GameData.gameData.OnSendCmdReturn -= gameData_OnSendCmdReturn;
				if (args.code == "0")
				{
					List<UserEventData> list = DataUtil.PareseArrayNode<UserEventData>(args.data.Element("UserEvent"), "row");
					foreach (UserEventData data in list)
					{
						queue.Enqueue(data);
					}
				}
			}
		}
	}
}
