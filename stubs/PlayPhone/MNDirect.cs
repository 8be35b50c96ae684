// Stand-in for the PlayPhone Android SDK: MNDirect, the session and the leaderboard score.
namespace com.playphone.multinet
{
	public static class MNDirect
	{
		internal static readonly MNSession session = new MNSession();

		// The last score posted to the leaderboard.
		public static long PostedScore { get; private set; }

		public static void postGameScore(long score)
		{
			PostedScore = score;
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
