// Stand-in for the PlayPhone Android SDK: the session object MNDirect.getSession returns.
namespace com.playphone.multinet
{
	public class MNSession
	{
		public const int OFFLINE = 0;
		public const int LOGGEDIN = 50;

		internal long userId;
		internal int status = OFFLINE;

		public long getMyUserId()
		{
			return userId;
		}
	}
}
