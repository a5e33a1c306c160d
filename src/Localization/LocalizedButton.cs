using pumpkin.display;

/// <summary>
/// A button whose label comes from the strings; the Interface tells buttons apart by mc.name.
/// </summary>
public class LocalizedButton
{
	public enum Alignment
	{
		center,
		left
	}

	public MovieClip mc;
	public Alignment alignment;

	public LocalizedButton(MovieClip _mc, Alignment _alignment)
	{
		mc = _mc;
		alignment = _alignment;
	}
}
