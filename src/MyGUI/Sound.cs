using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// The game's audio clips: the music of the login and city scenes and the sound effects.
	/// </summary>
	public static class Sound
	{
		public static AudioClip title = Load("sound/title");
		public static AudioClip game = Load("sound/game");
		public static AudioClip Collect = Load("sound/collect");
		public static AudioClip click = Load("sound/click");

		static AudioClip Load(string path)
		{
			return Resources.Load(path, typeof(AudioClip)) as AudioClip;
		}
	}
}
