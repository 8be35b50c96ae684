/*
 * Caches player settings and per-role records in PlayerPrefs behind a lazily created singleton.
 * The constructor reads every key once; after that, getters return the cached fields and each
 * setter writes its key and calls PlayerPrefs.Save at once, with the music and sound setters also
 * muting the game's audio sources. Event and store records sit in two-level dictionaries keyed
 * first by role ID. They are stored as entries joined by "||||", with each entry's fields joined
 * by "|||". The per-role views always use the current player's RoleID from GameData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Data;

public class SaveData
{
	private static SaveData _saveData;	

    private int notification;
    private bool bgm;
    private bool sfx;
    private string lastServer;
    private bool showBuildingLv;
    private string hotSaleKey;
    /// <summary>
    /// Maps role ID to event ID to record, and holds every role found in PlayerPrefs, not only the
    /// current one.
    /// </summary>
    private Dictionary<int,Dictionary<int,EventSaveData>> userEvent;
    /// <summary>
    /// Maps role ID to transaction ID to record.
    /// </summary>
    private Dictionary<int,Dictionary<string,StoreSaveData>> storeSave;

	public SaveData()
    {
        // When a key is absent, the defaults are notification 1, music and sound on, and building
        // levels hidden; booleans are stored as 1 or 0.
        notification = PlayerPrefs.GetInt("notification", 1);
        bgm = PlayerPrefs.GetInt("bgm", 1) == 1;
        sfx = PlayerPrefs.GetInt("sfx", 1) == 1;
        lastServer = PlayerPrefs.GetString("lastServer");
        showBuildingLv = PlayerPrefs.GetInt("showBuildingLv", 0) == 1;
        hotSaleKey = PlayerPrefs.GetString("hotSaleKey", string.Empty);

        userEvent = new Dictionary<int, Dictionary<int, EventSaveData>>();
        // Entries that setData rejects are skipped. An ID that repeats under the same role makes
        // Dictionary.Add throw out of the constructor, and so does a non-numeric numeric field,
        // through int.Parse.
        string[] usrEvents = PlayerPrefs.GetString("userEvent", string.Empty).Split(new string[] { "||||" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in usrEvents)
        {
            EventSaveData saveData = new EventSaveData();
            if (saveData.setData(item))
            {
                Dictionary<int, EventSaveData> temp;
                if (userEvent.TryGetValue(saveData.RoleID, out temp))
                    temp.Add(saveData.ID, saveData);
                else
                {
                    temp = new Dictionary<int, EventSaveData>();
                    temp.Add(saveData.ID, saveData);
                    userEvent.Add(saveData.RoleID, temp);
                }
            }
        }

        storeSave = new Dictionary<int, Dictionary<string, StoreSaveData>>();
        string[] storeSaves = PlayerPrefs.GetString("StoreSave", string.Empty).Split(new string[] { "||||" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in storeSaves)
        {
            StoreSaveData saveData = new StoreSaveData();
            if (saveData.setData(item))
            {
                Dictionary<string, StoreSaveData> temp;
                if (storeSave.TryGetValue(saveData.RoleID, out temp))
                    temp.Add(saveData.transactionId, saveData);
                else
                {
                    temp = new Dictionary<string, StoreSaveData>();
                    temp.Add(saveData.transactionId, saveData);
                    storeSave.Add(saveData.RoleID, temp);
                }
            }
        }
	}

    public static SaveData saveData
    {
        get
        {
            // Built on first access, so the settings load the first time any member is used.
            if (_saveData == null)
                _saveData = new SaveData();

            return _saveData;
        }
    }

    public int Notification
    {
        get
        {
            return notification;
        }

        set
        {
            notification = value;
            PlayerPrefs.SetInt("notification", notification);
            PlayerPrefs.Save();
        }
    }

    public bool Bgm
    {
        get
        {
            return bgm;
        }

        set
        {
            bgm = value;
            PlayerPrefs.SetInt("bgm", value ? 1 : 0);
            PlayerPrefs.Save();
            // Applies the change to Game.bgmSource right away, as well as saving it.
            Game.bgmSource.mute = !value;
        }
    }

    public bool Sfx
    {
        get
        {
            return sfx;
        }

        set
        {
            sfx = value;
            PlayerPrefs.SetInt("sfx", value ? 1 : 0);
            PlayerPrefs.Save();
            Game.sfxSource.mute = !value;
        }
    }

    public string LastServer
    {
        get
        {
            return lastServer;
        }

        set
        {
            lastServer = value;
            PlayerPrefs.SetString("lastServer", value);
            PlayerPrefs.Save();
        }
    }

    public bool ShowBuildingLv
    {
        get
        {
            return showBuildingLv;
        }

        set
        {
            showBuildingLv = value;
            PlayerPrefs.SetInt("showBuildingLv", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public string HotSaleKey
    {
        get
        {
            return hotSaleKey;
        }

        set
        {
            hotSaleKey = value;
            PlayerPrefs.SetString("hotSaleKey", value);
            PlayerPrefs.Save();
        }
    }

    public Dictionary<int, EventSaveData> UserEvent
    {
        get
        {
            // Reads the current RoleID on every access and stores an empty dictionary for a role
            // seen for the first time. Callers therefore always get the live dictionary, and their
            // edits are kept in userEvent.
            if (userEvent.ContainsKey(GameData.gameData.userData.RoleID))
                return userEvent[GameData.gameData.userData.RoleID];
            else
            {
                Dictionary<int, EventSaveData> temp = new Dictionary<int, EventSaveData>();
                userEvent[GameData.gameData.userData.RoleID] = temp;
                return temp;
            }
            
        }
    }

    /// <summary>
    /// Merges a flag for type into the current role's record for ID. An existing record is changed
    /// in place and keeps its TimeStr unless a non-empty timeStr is given; it is dropped once both
    /// Facebook and Twitter are set. eventID is used only when a record is created. Afterwards
    /// every role's records are rewritten to the userEvent key.
    /// </summary>
    public void AddEvent(int ID, int eventID, string timeStr, string type)
    {
        EventSaveData data;
        if (UserEvent.TryGetValue(ID, out data))
        {
            if (!string.IsNullOrEmpty(timeStr))
                data.TimeStr = timeStr;
            if (type == "Facebook")
                data.Facebook = true;
            if (type == "Twitter")
                data.Twitter = true;
            if (data.Twitter && data.Facebook)
                UserEvent.Remove(data.ID);
        }
        else
        {
            data = new EventSaveData();
            if (!string.IsNullOrEmpty(timeStr))
                data.TimeStr = timeStr;
            data.RoleID = GameData.gameData.userData.RoleID;
            data.ID = ID;
            data.EventID = eventID;
            if (type == "Facebook")
                data.Facebook = true;
            if (type == "Twitter")
                data.Twitter = true;
            UserEvent[ID] = data;
        }
        
        List<string> dataStrs = new List<string>();
        foreach (Dictionary<int, EventSaveData> item in userEvent.Values)
            foreach (EventSaveData temp in item.Values)
                dataStrs.Add(temp.ToSaveString());

        PlayerPrefs.SetString("userEvent", string.Join("||||", dataStrs.ToArray()));
        PlayerPrefs.Save();
    }

    public Dictionary<string, StoreSaveData> StoreSave
    {
        get
        {
            if (storeSave.ContainsKey(GameData.gameData.userData.RoleID))
                return storeSave[GameData.gameData.userData.RoleID];
            else
            {
                Dictionary<string, StoreSaveData> temp = new Dictionary<string, StoreSaveData>();
                storeSave[GameData.gameData.userData.RoleID] = temp;
                return temp;
            }
            
        }
    }

    public StoreSaveData GetStoreSave()
    {
        // Returns one record of the current role, or null when it has none. A Dictionary has no
        // defined order, so which record comes back is not specified.
        if (StoreSave.Values.Any())
            return StoreSave.Values.First();
        return null;
    }

    public void RemoveStoreSave(string transactionId)
    {
        StoreSaveData deleteData = null;
        bool founded = false;
        // Searches every role, not only the current one, and removes the first record with that
        // transaction ID. The StoreSave key is rewritten even when nothing matched.
        foreach (Dictionary<string, StoreSaveData> tempList in storeSave.Values)
        {
            foreach (StoreSaveData temp in tempList.Values)
            {
                if (temp.transactionId.Equals(transactionId))
                {
                    founded = true;
                    deleteData = temp;
                    break;
                }
            }
            if (founded)
                break;
        }
        if (deleteData != null)
            storeSave[deleteData.RoleID].Remove(deleteData.transactionId);

        List<string> dataStrs = new List<string>();
        foreach (Dictionary<string, StoreSaveData> item in storeSave.Values)
            foreach (StoreSaveData temp in item.Values)
                dataStrs.Add(temp.ToSaveString());
        PlayerPrefs.SetString("StoreSave", string.Join("||||", dataStrs.ToArray()));
        PlayerPrefs.Save();
    }

    public void AddStoreSave(string transactionId, string itemID)
    {
        // Does nothing if the current role already holds this transaction ID. Otherwise it adds
        // the record and rewrites the StoreSave key with every role's records.
        if (!StoreSave.ContainsKey(transactionId))
        {
            StoreSaveData data = new StoreSaveData();
            data.RoleID = GameData.gameData.userData.RoleID;
            data.transactionId = transactionId;
            data.itemID = itemID;
            StoreSave.Add(transactionId, data);

            List<string> dataStrs = new List<string>();
            foreach (Dictionary<string, StoreSaveData> item in storeSave.Values)
                foreach (StoreSaveData temp in item.Values)
                    dataStrs.Add(temp.ToSaveString());
            PlayerPrefs.SetString("StoreSave", string.Join("||||", dataStrs.ToArray()));
            PlayerPrefs.Save();
        }
    }

    public class EventSaveData
    {
        public int RoleID;
        public int ID;
        public int EventID;
        public bool Facebook;
        public bool Twitter;
        public string TimeStr;

        public EventSaveData() { }

        public bool setData(string str)
        {
            string[] strs = str.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
            // Needs at least four fields, the first non-empty: "5|||12|||7|||t|||Facebook" gives
            // RoleID 5, ID 12, EventID 7, TimeStr "t" and Facebook true. The flags are found by
            // matching any field, so their order does not matter.
            if (strs != null && strs.Length >= 4 && !string.IsNullOrEmpty(strs[0]))
            {
                RoleID = int.Parse(strs[0]);
                ID = int.Parse(strs[1]);
                EventID = int.Parse(strs[2]);
                TimeStr = strs[3];
                Facebook = strs.Any(item => item == "Facebook");
                Twitter = strs.Any(item => item == "Twitter");
                return true;
            }
            return false;
        }

        public string ToSaveString()
        {
            // Writes the four fixed fields, then Facebook and Twitter only when set, which is the
            // layout setData reads back.
            string returnStr = RoleID.ToString() + "|||" + ID.ToString() + "|||"
                + EventID.ToString() + "|||" + TimeStr;
            if (Facebook)
                returnStr = returnStr + "|||" + "Facebook";
            if (Twitter)
                returnStr = returnStr + "|||" + "Twitter";
            return returnStr;
        }
    }

    public class StoreSaveData
    {
        public int RoleID;
        public string transactionId;
        public string itemID;

        public StoreSaveData() { }

        public bool setData(string str)
        {
            string[] strs = str.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
            // Accepts exactly three fields, namely role ID, transaction ID and item ID:
            // "5|||abc|||gem" parses, while an entry with a missing or extra field is rejected.
            if (strs != null && strs.Length == 3)
            {
                RoleID = int.Parse(strs[0]);
                transactionId = strs[1];
                itemID = strs[2];
                return true;
            }
            return false;
        }

        public string ToSaveString()
        {
            return RoleID.ToString() + "|||" + transactionId + "|||" + itemID;
        }
    }
}
