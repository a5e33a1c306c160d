/// <summary>
/// Text helpers for the interface.
/// </summary>
public static class StringUtils
{
	/// <summary>
	/// Seconds as minutes, seconds and hundredths, e.g. 75.5 gives "01:15:50".
	/// </summary>
	public static string MillisecondsToTime(float seconds)
	{
		int hundredths = (int)(seconds * 100.0f + 0.5f);
		return string.Format("{0:00}:{1:00}:{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
	}
}
