// Stand-in for the PlayPhone Android SDK: the floating PlayPhone button over the game.
namespace com.playphone.multinet
{
	public static class MNDirectButton
	{
		public static bool Visible { get; private set; }

		public static void show()
		{
			Visible = true;
		}

		public static void hide()
		{
			Visible = false;
		}
	}
}
