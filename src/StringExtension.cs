/// <summary>
/// Helpers for strings from the server.
/// </summary>
public static class StringExtension
{
	/// <summary>
	/// A server message made readable: its escaped "\n" become line breaks and the ends are trimmed.
	/// Null or empty stays as it is.
	/// </summary>
	public static string ToNormal(this string s)
	{
		return string.IsNullOrEmpty(s) ? s : s.Replace("\\n", "\n").Trim();
	}
}
