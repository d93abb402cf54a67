namespace Snippets
{
	/// <summary>
	/// Font settings a menu button keeps for its label.
	/// </summary>
	public class KFontInfo
	{
	}
}
