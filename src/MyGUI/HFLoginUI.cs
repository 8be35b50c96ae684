namespace MyGUI
{
	/// <summary>
	/// The Cylero account window (login, or registration when toReg). Only unreachable code opens it,
	/// so it holds nothing.
	/// </summary>
	public class HFLoginUI : WindowUIEx
	{
		public delegate void Callback(bool success);

		public HFLoginUI(Callback callback, bool toReg)
		{
		}
	}
}
