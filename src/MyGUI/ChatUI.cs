namespace MyGUI
{
	/// <summary>
	/// The chat window, one for the whole game; nothing opens it, the login scene only closes it and the
	/// city listens for it showing and hiding.
	/// </summary>
	public class ChatUI : WindowUI
	{
		public static ChatUI chatUI = new ChatUI();

		public static event GlobalEventHandler OnChatShow;
		public static event GlobalEventHandler OnChatHide;

		protected override void OnShow()
		{
			if (OnChatShow != null)
			{
				OnChatShow();
			}
		}

		protected override void OnClosed()
		{
			if (OnChatHide != null)
			{
				OnChatHide();
			}
		}
	}
}
