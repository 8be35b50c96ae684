/*
 * Exposes static login, user and request calls and relays native results back as static events.
 * Off iOS, login reports "Not iOS" through onLoginFailed synchronously, and the string-returning
 * calls return null. Native callbacks reach the public instance methods by GameObject name, which
 * Awake sets to the class name. Request results arrive as "key|||result" and are split so that
 * subscribers receive both parts separately.
 */
using System;
using UnityEngine;

public class TwitterManager : MonoBehaviour
{

    #region Event/Delegate
	public delegate void LoginSucessEventHandler(string result);
	public delegate void RequestSucessEventHandler(string key, string result);
    public delegate void RequestErrorEventHandler(string key, string result);
    public delegate void ErrorEventHandler(string error);

    /// <summary>
    /// The events are static, so handlers stay registered across scenes until removed with -=. They
    /// are raised only when at least one handler is attached.
    /// </summary>
    public static event LoginSucessEventHandler onLoginSucess;
    public static event ErrorEventHandler onLoginFailed;

    public static event RequestSucessEventHandler onRequestSucess;
    public static event RequestErrorEventHandler onRequestFailed;

    #endregion

    public static void init(string key, string secret)
    {
		Debug.Log(Application.platform);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    public static bool isLoggedIn()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
	    return false;
    }

    public static void login()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else
        {
            // Raised inside login() itself, so a handler must be attached before the call to see
            // it.
            if (onLoginFailed != null)
            {
                onLoginFailed("Not iOS");
            }
        }
    }

    public static void logout()
    {

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }
	
	public static string getUserID()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        return null;
	}
	public static string getUsername()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        return null;
	}
	public static string getFriendIds()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        return null;
	}
	public static string publishStream(string msg)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        return null;
	}
	public static string getUserInfo(string userID)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        return null;
	}

    #region callback  methods
    void Awake()
    {
        // Sets the name to "TwitterManager", the name native callbacks target.
        gameObject.name = GetType().ToString();
    }
	
	public void loginSucess(string result)
	{
		// Logs without the payload; the raw result string is passed to subscribers unchanged.
		Debug.Log("ttloginSucess");
        if (onLoginSucess != null)
        {
            onLoginSucess(result);
        }
	}
	public void loginFailed(string error)
	{
		Debug.Log("ttloginFailed: "+error);
        if (onLoginFailed != null)
        {
            onLoginFailed(error);
        }
	}
	
    public void requestSucceeded(string returnValue) 
    {
		Debug.Log("ttrequestSucceeded:"+returnValue);
		
		// Payload is "key|||result"; an empty result stays as an empty second part.
		string[] result = returnValue.Split(new string[]{"|||"}, StringSplitOptions.None);
        if (onRequestSucess != null)
        {
            // Parts after the second are dropped, so "k|||a|||b" delivers k and a.
            onRequestSucess(result[0], result[1]);
        }
    }
    public void requestFailed(string error) 
    { 
		Debug.Log("ttrequestFailed: "+error);
        // Same "key|||result" layout as requestSucceeded; an empty error stays as an empty second part.
        string[] result = error.Split(new string[] { "|||" }, StringSplitOptions.None);
        if (onRequestFailed != null)
        {
            // The split runs even with no subscriber; only raising the event is skipped.
            onRequestFailed(result[0], result[1]);
        }
	}
    #endregion
}
