// Stand-in for the PlayPhone Android SDK: MNDirectUIHelper. The stand-in's dashboard is open for the
// rest of the frame ShowDashboard is called in; it has gone back to the game when its reports arrive.
using UnityEngine;

namespace com.playphone.multinet
{
	public static class MNDirectUIHelper
	{
		internal static float shownAt = -1f;

		public static bool isDashboardVisible()
		{
			return shownAt == Time.time;
		}
	}
}
