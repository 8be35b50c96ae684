using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// The Cylero account window (login, or registration when toReg). Only unreachable code opens it;
	/// closing it reports that no one signed in.
	/// </summary>
	public class HFLoginUI : WindowUIEx
	{
		public delegate void Callback(bool success);

		private Callback callback;

		public HFLoginUI(Callback callback, bool toReg)
		{
			this.callback = callback;
			Init(new Rect((Game.screenWidth - 240) >> 1, (Game.screenHeight - 120) >> 1, 240, 120), toReg ? "Register" : "Login");
		}

		protected override void OnWindow(bool enabled)
		{
			base.OnWindow(enabled);
			if (OnGUI_Bottom(new string[] { "Close" }, new bool[] { enabled }) != null)
			{
				Close();
			}
		}

		protected override void OnClosed()
		{
			callback(false);
		}
	}
}
