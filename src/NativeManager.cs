/*
 * Wraps static methods of four Android Java classes and relays their callbacks into Unity. Static
 * methods forward calls through AndroidJavaClass handles, which are created lazily on first use
 * and cached in static fields. Results come back synchronously as bools, ints, strings or a Java
 * session object. Asynchronous notifications arrive as one-string messages on the public instance
 * methods, which Awake makes reachable by renaming the GameObject. They are re-raised as static
 * events, with numeric or delimited payloads parsed first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class NativeManager : MonoBehaviour
{
    #region Event/Delegate

    public delegate void ViewDoGoBackEventHandler();
    public delegate void DirectSessionStatusChangedHandler(int status);
    public delegate void DirectErrorOccurredHandler(string msg);
    public delegate void SessionUserChangedHandler(string id);
    public delegate void CheckoutVShopPackSuccessHandler(string itemID);
    public delegate void CheckoutVShopPackFailHandler(int code, string msg);
    public delegate void DashboardShownHandler();
    public delegate void SessionExecUICommandReceivedHandler(string cmd);
    public delegate void AndroidResumeHandler();
    public delegate void AndroidPauseHandler();

    public static event ViewDoGoBackEventHandler onViewDoGoBack;
    public static event DirectSessionStatusChangedHandler onDirectSessionStatusChanged;
    public static event DirectErrorOccurredHandler onDirectErrorOccurred;
    public static event SessionUserChangedHandler onSessionUserChanged;
    public static event CheckoutVShopPackSuccessHandler onCheckoutVShopPackSuccess;
    public static event CheckoutVShopPackFailHandler onCheckoutVShopPackFail;
    public static event DashboardShownHandler onDashboardShown;
    public static event SessionExecUICommandReceivedHandler onSessionExecUICommandReceived;
    public static event AndroidResumeHandler onAndroidResume;
    public static event AndroidPauseHandler onAndroidPause;

    #endregion

    #region variables & contants

    /// <summary>
    /// Named values for the int code delivered by onCheckoutVShopPackFail. Cast the code to this
    /// enum to compare it; for example, -999 is MN_VSHOP_PROVIDER_ERROR_CODE_CANCEL.
    /// </summary>
    public enum VShopErrorCode
    {
        MN_VSHOP_PROVIDER_ERROR_CODE_NO_ERROR = 0,
        MN_VSHOP_PROVIDER_ERROR_CODE_CANCEL = -999,
        MN_VSHOP_PROVIDER_ERROR_CODE_UNDEFINED = -998,
        MN_VSHOP_PROVIDER_ERROR_CODE_XML_PARSE_ERROR = -997,
        MN_VSHOP_PROVIDER_ERROR_CODE_XML_STRUCTURE_ERROR = -996,
        MN_VSHOP_PROVIDER_ERROR_CODE_NETWORK_ERROR = -995
    };

    /// <summary>
    /// PPSessionStatus casts the native int to this enum. A value with no named member, such as 60,
    /// still casts but equals no member. onDirectSessionStatusChanged passes its status as a plain
    /// int instead.
    /// </summary>
    public enum SessionStatus
    {
        OFFLINE = 0,
        CONNECTING = 1,
        LOGGEDIN = 50,
        IN_GAME_WAIT = 100,
        IN_GAME_START = 110,
        IN_GAME_PLAY = 120,
        IN_GAME_END = 180
    };
    

    /// <summary>
    /// Each handle is null until its getter first runs and is then reused, so every call after the
    /// first skips the class lookup.
    /// </summary>
    private static AndroidJavaClass _managerC;
    private static AndroidJavaClass _directButtonC;
    private static AndroidJavaClass _directC;
    private static AndroidJavaClass _UIHelperC;

    #endregion

    #region Constructors

    void Awake()
    {
        // Renames the GameObject to "NativeManager" so that messages addressed by that name reach
        // these callbacks.
        gameObject.name = GetType().ToString();
    }
    
    #endregion

    #region Native Methods
    static NativeManager()
    {
    }
    private static AndroidJavaClass GetManagerC()
    {
        if (_managerC == null)
        {
            _managerC = new AndroidJavaClass(
                "com.playphone.games.battlenova.PlayPhoneManager");
        }
        return _managerC;
    }

    private static AndroidJavaClass GetDirectButtonC()
    {
        if (_directButtonC == null)
        {
            _directButtonC = new AndroidJavaClass(
                "com.playphone.multinet.MNDirectButton");
        }
        return _directButtonC;
    }

    private static AndroidJavaClass GetDirectC()
    {
        if (_directC == null)
        {
            _directC = new AndroidJavaClass(
                "com.playphone.multinet.MNDirect");
        }
        return _directC;
    }

    private static AndroidJavaClass GetUIHelperC()
    {
        if (_UIHelperC == null)
        {
            _UIHelperC = new AndroidJavaClass(
                "com.playphone.multinet.MNDirectUIHelper");
        }
        return _UIHelperC;
    }

    public static void openUrl(string url)
    {
        // Android opens the URL through Unity; the iOS branch has no body, so there it does nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(url);
        }
    }

    public static void addLocacleNotification(int time, string text)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        
    }

    public static void clearLocacleNotification()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

    }

    public static void clearLocacleNotificationNum()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

    }

    #endregion

    #region PlayPhone Native Methods

    public static void PPInit(int id, string code)
    {
        GetManagerC().CallStatic("Init", id, code);
    }

    public static void PPBtnShow()
    {
        GetDirectButtonC().CallStatic("show");
    }

    public static void PPBtnHide()
    {
        GetDirectButtonC().CallStatic("hide");
    }

    public static void PPShowDashboard()
    {
        GetManagerC().CallStatic("ShowDashboard");
    }

    public static void PostGameScore(long score)
    {
        GetDirectC().CallStatic("postGameScore", score);
    }

    public static bool PPIsUserLoggedIn()
    {
        return GetDirectC().CallStatic<bool>("isUserLoggedIn");
    }

    public static string PPUserID()
    {
        // Makes two JNI round trips: the logged-in check, then fetching the session object and its
        // numeric id. The id is returned as decimal text, so 12345 becomes "12345". When logged
        // out the result is an empty string, never null.
        if (PPIsUserLoggedIn())
        {
            AndroidJavaObject sessionObj = GetDirectC().CallStatic<AndroidJavaObject>("getSession");
            return sessionObj.Call<long>("getMyUserId").ToString();
        }
        return string.Empty;
    }

    public static SessionStatus PPSessionStatus()
    {
        return (SessionStatus)GetDirectC().CallStatic<int>("getSessionStatus");
    }

    public static bool PPIsDashboardVisible()
    {
        return GetUIHelperC().CallStatic<bool>("isDashboardVisible");
    }

    public static void PPPurchaseProduct(string id, int num)
    {
        GetManagerC().CallStatic("PurchaseProduct", id, num);
    }

    public static List<PlayPhoneProduct> PPGetVShopInfo()
    {
        // The native string holds products joined by "||||", with each product's fields joined by
        // "|||". For example, "a|||Gold|||Pack|||0.99||||b|||Gem|||Pack|||1.99" yields two
        // products. Null or empty text gives an empty list, never null.
        string productsInfo = GetManagerC().CallStatic<string>("GetVShopInfo");

        if (!string.IsNullOrEmpty(productsInfo))
        {
            var result = new List<PlayPhoneProduct>();
            string[] eachInfos = productsInfo.Split(new string[] { "||||" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < eachInfos.Length; ++i)
            {
                // An entry that does not split into exactly four fields still adds a product, with
                // all its fields left null.
                result.Add(PlayPhoneProduct.productFromString(eachInfos[i]));
            }
            return result;
        }
        else
        {
            return new List<PlayPhoneProduct>();
        }
    }

    #endregion

    #region PlayPhone Callback Methods

    public void ViewDoGoBack(string returnValue)
    {
        // The string argument of this and the other no-argument callbacks is ignored. Native
        // messages carry one string, so the signature needs it.
        if (onViewDoGoBack != null)
        {
            onViewDoGoBack();
        }
    }
    public void DirectSessionStatusChanged(string status)
    {
        if (onDirectSessionStatusChanged != null)
        {
            // Parsing happens only when a handler is attached. The status must be decimal integer
            // text, otherwise int.Parse throws FormatException.
            onDirectSessionStatusChanged(int.Parse(status));
        }
    }
    public void DirectErrorOccurred(string msg)
    {
        if (onDirectErrorOccurred != null)
        {
            onDirectErrorOccurred(msg);
        }
    }
    public void CheckoutVShopPackSuccess(string returnValue)
    {
        if (onCheckoutVShopPackSuccess != null)
        {
            onCheckoutVShopPackSuccess(returnValue);
        }
    }
    public void CheckoutVShopPackFail(string returnValue)
    {
        if (onCheckoutVShopPackFail != null)
        {
            if (!string.IsNullOrEmpty(returnValue))
            {
                // The payload is "code|||message", so "-999|||Cancelled" raises (-999,
                // "Cancelled"). With fewer than two non-empty parts nothing is raised, and a
                // non-numeric code makes int.Parse throw.
                string[] results = returnValue.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                if (results.Length >= 2)
                    onCheckoutVShopPackFail(int.Parse(results[0]), results[1]);
            }
            else
            {
                // A null or empty payload raises code 0 with the message "error".
                onCheckoutVShopPackFail(0, "error");
            }

        }
    }
    public void DashboardShown(string returnValue)
    {
        if (onDashboardShown != null)
        {
            onDashboardShown();
        }
    }
    public void SessionExecUICommandReceived(string cmd)
    {
        if (onSessionExecUICommandReceived != null)
        {
            onSessionExecUICommandReceived(cmd);
        }
    }

    public void SessionUserChanged(string id)
    {
        if (onSessionUserChanged != null)
        {
            onSessionUserChanged(id);
        }
    }
    #endregion

    #region android lifecycle

    public void AndroidResume(string arg)
    {
        if (onAndroidResume != null)
        {
            onAndroidResume();
        }
    }

    public void AndroidPause(string arg)
    {
        if (onAndroidPause != null)
        {
            onAndroidPause();
        }
    }


    #endregion
}
