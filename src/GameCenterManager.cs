/*
 * Receives player authentication and friend data from native code as delimited strings and turns
 * them into typed static events. Each callback splits its payload on the "|||" separator.
 * Authentication expects an id and an alias, the friend list becomes a string array, and friend
 * data is split again on commas into an id-to-value dictionary. Awake names the GameObject after
 * the class so that name-addressed native messages reach these callbacks.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

public class GameCenterManager : MonoBehaviour
{
    #region Event/Delegate
    public delegate void AuthenticateSucessEventHandler(string playerID, string alias);
	public delegate void RetrieveFriendsSucessEventHandler(string[] friendIds);
    public delegate void GetFriendDatasSucessEventHandler(Dictionary<string, string> friendDatas);
    public delegate void ErrorEventHandler(string error);

    public static event AuthenticateSucessEventHandler onAuthenticateSucess;
    public static event ErrorEventHandler onAuthenticateFailed;

    public static event RetrieveFriendsSucessEventHandler onRetrieveFriendsSucess;
    public static event ErrorEventHandler onRetrieveFriendsFailed;

    public static event GetFriendDatasSucessEventHandler onGetFriendDatasSucess;
    public static event ErrorEventHandler onGetFriendDatasFailed;

    #endregion

    public static bool isGameCenterAPIAvailable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
	    return false;
    }

    public static void authenticateLocalPlayer()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else
        {
            // Raised within the same call, before authenticateLocalPlayer returns, so attach
            // handlers first.
            if (onAuthenticateFailed != null)
            {
                onAuthenticateFailed("Not iOS");
            }
        }
    }

    public static void retrieveFriends()
    {
    }

    public static void getFriendDatas(string[] friendIds)
    {
    }

    #region callback  methods
    void Awake()
    {
        gameObject.name = GetType().ToString();
    }
	
	public void authenticateSucess(string returnValue)
	{
		Debug.Log("gcauthenticateSucess");
        // RemoveEmptyEntries drops blank parts. "P1|||" yields one part and is reported as a
        // failure, while "P1|||Ann|||x" succeeds with P1 and Ann and ignores the rest.
        string[] result = returnValue.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
        if (result.Length < 2)
        {
            if (onAuthenticateFailed != null)
            {
                onAuthenticateFailed("Authenticate Failed");
            }
            return;
        }
        if (onAuthenticateSucess != null)
        {
            onAuthenticateSucess(result[0], result[1]);
        }
	}
    public void authenticateFailed(string error)
    {
        Debug.Log("gcauthenticateFailed: " + error);
        if (onAuthenticateFailed != null)
        {
            onAuthenticateFailed(error);
        }
    }

    public void retrieveFriendsSucess(string returnValue)
    {
        Debug.Log("gcretrieveFriendsSucess");

        // An empty payload yields an empty array, which is still delivered as a success.
        string[] result = returnValue.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);      
        if (onRetrieveFriendsSucess != null)
        {
            onRetrieveFriendsSucess(result);
        }
    }
    public void retrieveFriendsFailed(string error)
    {
        Debug.Log("retrieveFriendsFailed: " + error);
        if (onRetrieveFriendsFailed != null)
        {
            onRetrieveFriendsFailed(error);
        }
    }

    public void getFriendDatasSucess(string returnValue)
    {
        Debug.Log("gcgetFriendDatasSucess");

        string[] result = returnValue.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> friendDatas = new Dictionary<string, string>();
        foreach (string one in result)
        {
            // Each entry is "id,value", so "p1,42|||p2,7" becomes {p1: 42, p2: 7}. Entries without
            // a comma are skipped and parts after the second are ignored. A repeated id keeps its
            // last value because the indexer overwrites.
            string[] friendData = one.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (friendData.Length >= 2)
            {
                friendDatas[friendData[0]] = friendData[1];
            }
        }

        if (onGetFriendDatasSucess != null)
        {
            onGetFriendDatasSucess(friendDatas);
        }
    }
    public void getFriendDatasFailed(string error)
    {
        Debug.Log("gcgetFriendDatasFailed: " + error);
        if (onGetFriendDatasFailed != null)
        {
            onGetFriendDatasFailed(error);
        }
    }

    #endregion
}
