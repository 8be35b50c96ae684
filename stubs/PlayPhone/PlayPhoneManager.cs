// Stand-in for the PlayPhone Android SDK: the game's Java PlayPhoneManager class (sign-in through the
// dashboard, virtual shop, billing). Reports go out as the Java side's do, through
// UnityPlayer.UnitySendMessage to the "NativeManager" object, so they arrive at the next frame.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.playphone.multinet;
using com.unity3d.player;
using UnityEngine;

namespace com.playphone.games.battlenova
{
	public static class PlayPhoneManager
	{
		private static string paidTransaction;

		// The SDK remembers the signed-in user on the device, so the next start signs it in again.
		private static string UserFile { get { return Path.Combine(Application.persistentDataPath, "playphone_user.txt"); } }

		public static void Init(int id, string code)
		{
			MNDirect.session.userId = File.Exists(UserFile) ? long.Parse(File.ReadAllText(UserFile)) : 0;
			if (MNDirect.session.userId != 0)
			{
				MNDirect.session.status = MNSession.LOGGEDIN;
				Report("DirectSessionStatusChanged", MNSession.LOGGEDIN.ToString());
				Report("SessionUserChanged", MNDirect.session.userId.ToString());
			}
			else
			{
				// No user yet: the SDK shows its login screen and waits for the player.
				MNDirect.session.status = MNSession.OFFLINE;
				Report("DirectSessionStatusChanged", MNSession.OFFLINE.ToString());
				Report("SessionExecUICommandReceived", "OnLoginScreenWait");
			}
		}

		// The stand-in user signs in on the dashboard at once; the dashboard then returns to the game.
		public static void ShowDashboard()
		{
			MNDirectUIHelper.shownAt = Time.time;
			Report("DashboardShown", string.Empty);
			if (!MNDirect.isUserLoggedIn())
			{
				string id = Environment.GetEnvironmentVariable("PLAYPHONE_USER_ID");
				MNDirect.session.userId = long.Parse(string.IsNullOrEmpty(id) ? "10001" : id);
				MNDirect.session.status = MNSession.LOGGEDIN;
				File.WriteAllText(UserFile, MNDirect.session.userId.ToString());
				Report("DirectSessionStatusChanged", MNSession.LOGGEDIN.ToString());
				Report("SessionUserChanged", MNDirect.session.userId.ToString());
			}
			Report("ViewDoGoBack", string.Empty);
		}

		// Billing answers unpaid, unless a test has paid the next purchase with PayNextPurchase. The answer
		// comes after the SDK's own checkout screen, half a second here.
		public static void PurchaseProduct(string id, int num)
		{
			string method = paidTransaction != null ? "CheckoutVShopPackSuccess" : "CheckoutVShopPackFail";
			string arg = paidTransaction != null ? id + "|||" + paidTransaction : "-998|||The purchase was not paid.";
			paidTransaction = null;
			Task.Delay(500).ContinueWith(t => Report(method, arg));
		}

		// For tests only: the next PurchaseProduct succeeds with this transaction id.
		public static void PayNextPurchase(string transactionId)
		{
			paidTransaction = transactionId;
		}

		// vshop.txt beside this assembly: one "id|||title|||description|||price" a line (price in cents).
		public static string GetVShopInfo()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(PlayPhoneManager).Assembly.Location), "vshop.txt");
			return string.Join("||||", File.ReadAllLines(path).Where(line => line.Length > 0));
		}

		private static void Report(string method, string arg)
		{
			UnityPlayer.UnitySendMessage("NativeManager", method, arg);
		}
	}
}
