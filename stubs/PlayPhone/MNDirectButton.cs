// Stand-in for the PlayPhone Android SDK: the floating PlayPhone button over the game.
namespace com.playphone.multinet
{
	public static class MNDirectButton
	{
		public static void show()
		{
		}

		public static void hide()
		{
		}
	}
}
