using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using Data.Classes;

namespace Data
{
    /// <summary>
    /// The session with the game server: requests go out through WWW and their replies are read in
    /// Logic(), once a frame. Every reply refreshes userData / envData from its &lt;User&gt; / &lt;Env&gt;
    /// and the server time from its time attribute before its events are raised. A request that
    /// fails in transport gives code "error", ends the session (Logined false) and raises
    /// OnDisconnect.
    /// </summary>
    public class GameData
    {
        private class Request
        {
            public WWW www;
            public string name;
            public GameCmd cmd;
            public string serialNo;
            public bool lockCmd;
        }

        private const float HeartInterval = 30f;

        private static GameData _gameData;

        public static event GlobalEventHandler OnGameDataCreate;

        public event GameEventHandler OnSendCmdReturn;
        public event GameEventHandler OnDisconnect;
        public event GameEventHandler OnEnterGameSucc;
        public event GameEventHandler OnEnterGameFail;
        public event GameEventHandler OnNeedCreateUserRole;
        public event GameEventHandler OnCreateUserRoleSucc;
        public event GameEventHandler OnCreateUserRoleFail;
        public event GameEventHandler OnEventChange;

        private List<Request> requests = new List<Request>();
        private int serial;
        private float nextHeart;
        private DateTime serverTime = DateTime.Now;
        private float serverTimeAt = Time.realtimeSinceStartup;

        /// <summary>
        /// The base URL of the game server chosen in SelectServerUI.
        /// </summary>
        public string gameServer { get; set; }
        public UserData userData { get; private set; }
        public EnvData envData { get; private set; }
        public bool Logined { get; private set; }
        /// <summary>
        /// The latest broadcast of the heartbeat; null when its reply had none.
        /// </summary>
        public string Broadcast { get; private set; }

        /// <summary>
        /// Created on first use, raising OnGameDataCreate.
        /// </summary>
        public static GameData gameData
        {
            get
            {
                if (_gameData == null)
                {
                    _gameData = new GameData();
                    if (OnGameDataCreate != null)
                        OnGameDataCreate();
                }
                return _gameData;
            }
        }

        /// <summary>
        /// Drops the instance with its session; replies still on the way are never read.
        /// </summary>
        public static void Dispose()
        {
            _gameData = null;
        }

        /// <summary>
        /// The server's clock: its last time attribute plus the local time elapsed since.
        /// </summary>
        public DateTime ServerTime
        {
            get { return serverTime.AddSeconds(Time.realtimeSinceStartup - serverTimeAt); }
        }

        /// <summary>
        /// True while a command sent with lockCmd waits for its reply.
        /// </summary>
        public bool cmdLock
        {
            get { return requests.Exists(r => r.lockCmd); }
        }

        public void EnterGame(string uid, string serverId, string gameCenterId)
        {
            AccountData.username = uid;
            AccountData.userkey = gameCenterId;
            Send("EnterGame", GameCmd.Unkown, false, new object[] { uid, serverId, gameCenterId });
        }

        public void CreateUserRole(string username, string userkey, string roleName, string baseName, int race)
        {
            Send("CreateUserRole", GameCmd.Unkown, false, new object[] { username, userkey, roleName, baseName, race });
        }

        /// <summary>
        /// Returns the serial number that the reply's GameEventArgs.serialNo carries.
        /// </summary>
        public string SendCmd(GameCmd cmd, bool lockCmd = false, params object[] args)
        {
            return Send(cmd.ToString(), cmd, lockCmd, args);
        }

        private string Send(string name, GameCmd cmd, bool lockCmd, object[] args)
        {
            Request r = new Request();
            r.name = name;
            r.cmd = cmd;
            r.serialNo = (++serial).ToString();
            r.lockCmd = lockCmd;
            string url = gameServer + "/game.ashx?cmd=" + WWW.EscapeURL(name) + "&sn=" + r.serialNo + "&uid=" + WWW.EscapeURL(AccountData.username ?? string.Empty);
            foreach (object arg in args)
            {
                string value = arg is Enum ? Convert.ToInt32(arg).ToString() : Convert.ToString(arg, CultureInfo.InvariantCulture);
                url += "&a=" + WWW.EscapeURL(value ?? string.Empty);
            }
            r.www = new WWW(url);
            requests.Add(r);
            return r.serialNo;
        }

        /// <summary>
        /// Reads the replies that have come, in the order sent, and sends the heartbeat every 30 s
        /// while logged in.
        /// </summary>
        public void Logic()
        {
            List<Request> done = requests.FindAll(r => r.www.isDone);
            foreach (Request r in done)
                requests.Remove(r);
            foreach (Request r in done)
                Reply(r);

            if (Logined && Time.time >= nextHeart)
            {
                nextHeart = Time.time + HeartInterval;
                SendCmd(GameCmd.My_Heart);
            }
        }

        private void Reply(Request r)
        {
            XElement result = null;
            string code;
            string message;
            if (r.www.error != null)
            {
                code = "error";
                message = r.www.error;
                Logined = false;
            }
            else
            {
                result = XElement.Parse(r.www.text);
                code = (string)result.Attribute("code");
                message = (string)result.Attribute("message");
                XAttribute time = result.Attribute("time");
                if (time != null)
                {
                    serverTime = DateTime.ParseExact(time.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    serverTimeAt = Time.realtimeSinceStartup;
                }
                XElement user = result.Element("User");
                if (user != null)
                {
                    if (userData == null)
                        userData = new UserData(user);
                    else
                        userData.Load(user);
                }
                XElement env = result.Element("Env");
                if (env != null)
                    envData = new EnvData(env);
                if (r.cmd == GameCmd.My_Heart)
                {
                    XElement broadcast = result.Element("Broadcast");
                    Broadcast = broadcast == null ? null : broadcast.Value;
                }
            }

            GameEventArgs e = new GameEventArgs(r.cmd, code, message, r.serialNo, result);
            switch (r.name)
            {
                case "EnterGame":
                    if (code == "0")
                    {
                        Logined = true;
                        nextHeart = Time.time + HeartInterval;
                        Raise(OnEnterGameSucc, e);
                    }
                    else if (code == "2")
                        Raise(OnNeedCreateUserRole, e);
                    else
                        Raise(OnEnterGameFail, e);
                    break;
                case "CreateUserRole":
                    Raise(code == "0" ? OnCreateUserRoleSucc : OnCreateUserRoleFail, e);
                    break;
                default:
                    Raise(OnSendCmdReturn, e);
                    break;
            }
            if (result != null && result.Element("EventChange") != null)
                Raise(OnEventChange, e);
            if (code == "error")
                Raise(OnDisconnect, e);
        }

        /// <summary>
        /// Invokes the handlers subscribed when the event is raised, so handlers may unsubscribe
        /// themselves or others meanwhile.
        /// </summary>
        private static void Raise(GameEventHandler handler, GameEventArgs e)
        {
            if (handler != null)
                handler(e);
        }
    }
}
