/*
 * Bridges a Unity scene to a native social login and sharing layer. The static methods are the
 * calls the game makes. The public instance methods that take one string are the entry points
 * native code messages back into. Each one logs the payload and re-raises it as a static event.
 * Because the events are static, subscribers attach to the class rather than to a component, and a
 * handler stays registered until it is removed. Awake renames the hosting GameObject to the class
 * name so that name-addressed messages find it.
 */
using System;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{

    #region Event/Delegate
    public delegate void SucessEventHandler();
    public delegate void ErrorEventHandler(string error);

    /// <summary>
    /// Raised from loginSucess. Every event in this class is raised only when at least one handler
    /// is attached; otherwise the callback is logged and dropped.
    /// </summary>
    public static event SucessEventHandler onLoginSucess;
    public static event ErrorEventHandler onLoginFailed;
	
	public delegate void RequestSucessEventHandler(string result);
	public static event RequestSucessEventHandler onGetMeSucess;
    public static event ErrorEventHandler onGetMeFailed;
	
	public static event RequestSucessEventHandler onGetFriendsSucess;
	public static event ErrorEventHandler onGetFriendsFailed;

    public static event SucessEventHandler onDialogDidComplete;
    public static event ErrorEventHandler onDialogDidNotComplete;

    #endregion

    public static void init(string appid)
    {
		Debug.Log (Application.platform);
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
            // Off iOS the failure is raised synchronously inside login(), so a handler attached
            // after the call misses it.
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
	
    public static void getMe()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }
	
    public static void getFriends()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }
	
	public static void showPostMessageDialog()
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }	
	}
	
	public static void showPostMessageDialogWithLink(string link, string iconUrl,
	                                                    string name, string caption, string desc)
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
	}
	
	public static void postMessageWithLink(string msg, string link, string iconUrl,
	                                                string name, string caption, string desc)
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
	}
	

    #region callback  methods
    void Awake()
    {
        // GetType().ToString() yields "FacebookManager" here, which is the name native messages
        // target. Renaming the object afterwards would stop them arriving.
        gameObject.name = GetType().ToString();
    }
	
	public void loginSucess()
	{
		Debug.Log("fbloginSucess");
        if (onLoginSucess != null)
        {
            onLoginSucess();
        }
	}
	public void loginFailed(string error)
	{
		Debug.Log("fbloginFailed: "+error);
        if (onLoginFailed != null)
        {
            onLoginFailed(error);
        }
	}
	
    //request me
    public void getMeSucess(string returnValue)
    {
		// The payload is passed on as raw text and is not parsed, so subscribers decode it
		// themselves.
		Debug.Log("fbgetMeSucess:"+returnValue);
        if (onGetMeSucess != null)
        {
            onGetMeSucess(returnValue);
        }
    }
    public void getMeFailed(string error) 
    {
		Debug.Log("fbgetMeFailed: "+error);
        if (onGetMeFailed != null)
        {
            onGetMeFailed(error);
        }
    }
	
	public void getFriendsSucess(string returnValue)
	{
		Debug.Log("fbgetFriendsSucess:"+returnValue);
		if(onGetFriendsSucess != null)
		{
			onGetFriendsSucess(returnValue);	
		}
	}
	public void getFriendsFailed(string error)
	{
		Debug.Log("fbgetFriendsFailed: "+error);
		if(onGetFriendsFailed != null)
		{
			onGetFriendsFailed(error);
		}
	}
	
    /// <summary>
    /// The payload is only logged. onDialogDidComplete takes no arguments, so listeners learn that
    /// a dialog finished but not its result.
    /// </summary>
    public void dialogDidComplete(string returnValue)
    {
        Debug.Log("fbdialogDidComplete:" + returnValue);
        if (onDialogDidComplete != null)
        {
            onDialogDidComplete();
        }
    }
    public void dialogDidNotComplete(string error)
    {
        Debug.Log("fbdialogDidNotComplete: " + error);
        if (onDialogDidNotComplete != null)
        {
            onDialogDidNotComplete(error);
        }
    }

    /// <summary>
    /// Only logs. No event is tied to this callback or to requestFailed, so their payloads reach no
    /// subscriber.
    /// </summary>
    public void requestSucess(string returnValue)
    {
        Debug.Log("fbrequestSucess: " + returnValue);
    }
    public void requestFailed(string error)
    {

        Debug.Log("fbrequestFailed: " + error);
    }

    #endregion
}
