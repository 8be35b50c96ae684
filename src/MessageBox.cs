using UnityEngine;
using MyGUI;

/// <summary>
/// A message with a row of buttons, shown on top of the current popups, one box at a time: a new
/// box takes the place of the one shown, which gets no callback. A button closes the box and gives
/// its caption to the callback.
/// </summary>
public class MessageBox : WindowUIEx
{
	public delegate void Callback(MessageBox.Result r);

	public class Result
	{
		/// <summary>
		/// The caption of the pressed button.
		/// </summary>
		public string result;
	}

	/// <summary>
	/// The box shown and not yet closed.
	/// </summary>
	static MessageBox shown;

	const float width = 240;

	string text;
	Callback callback;
	string[] buttons;
	bool[] buttonEnableds;

	MessageBox(string text, string title, Callback callback, string[] buttons)
	{
		this.text = text;
		this.callback = callback;
		// Without buttons the box gets an OK button.
		this.buttons = buttons == null || buttons.Length == 0 ? new string[] { "OK" } : buttons;
		buttonEnableds = new bool[this.buttons.Length];
		Init(new Rect(), title ?? string.Empty);

		// Tall enough for the text above the button row, centred on the screen.
		float textHeight = GUI2X.CalcHeight2X(textStyleM, new GUIContent(text), width - 16);
		Rect r = new Rect(0, 0, width, 28 + 8 + textHeight + 8 + bottomHeight);
		r.x = Mathf.FloorToInt((Game.screenWidth - r.width) / 2);
		r.y = Mathf.FloorToInt((Game.screenHeight - r.height) / 2);
		ResetRect(r);
	}

	protected override void Init(Rect rect, string title)
	{
		base.Init(rect, title);
		textStyleM.wordWrap = true;
	}

	public static MessageBox Show(string text, string title = null, Callback callback = null, params string[] buttons)
	{
		CloseAll();
		MessageBox box = new MessageBox(text, title, callback, buttons);
		shown = box;
		box.AddToPopup();
		return box;
	}

	public static void CloseAll()
	{
		if (shown != null)
		{
			shown.Close();
		}
	}

	public override void Close()
	{
		base.Close();
		if (shown == this)
		{
			shown = null;
		}
	}

	protected override void OnWindow(bool enabled)
	{
		GUI2X.Label(new Rect(0, 0, client.width, client.height - bottomHeight), text, textStyleM);

		for (int i = 0; i < buttonEnableds.Length; i++)
		{
			buttonEnableds[i] = enabled;
		}
		string pressed = OnGUI_Bottom(buttons, buttonEnableds);
		if (pressed != null)
		{
			Close();
			if (callback != null)
			{
				callback(new Result { result = pressed });
			}
		}
	}
}
