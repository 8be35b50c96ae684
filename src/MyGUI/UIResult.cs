namespace MyGUI
{
	/// <summary>
	/// What a window reports to its opener: the command and the id it concerns.
	/// </summary>
	public class UIResult
	{
		public delegate void Callback(UIResult result);

		public enum CMD
		{
			Close,
			Refresh,
		}

		public CMD cmd;
		public int value;

		public UIResult(CMD cmd)
		{
			this.cmd = cmd;
		}

		public UIResult(CMD cmd, int value)
		{
			this.cmd = cmd;
			this.value = value;
		}
	}
}
