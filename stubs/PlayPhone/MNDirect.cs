// Stand-in for the PlayPhone Android SDK: MNDirect and the session; a score posted to the leaderboard goes nowhere.
namespace com.playphone.multinet
{
	public static class MNDirect
	{
		internal static readonly MNSession session = new MNSession();

		public static void postGameScore(long score)
		{
		}

		public static bool isUserLoggedIn()
		{
			return session.status == MNSession.LOGGEDIN;
		}

		public static MNSession getSession()
		{
			return session;
		}

		public static int getSessionStatus()
		{
			return session.status;
		}
	}
}
