/*
 * The kinds of menu popup; AskRateUs is 0 and GameIsLocked is 1.
 */
namespace TordeNo.Menu {
	enum MenuPopupType
	{
		AskRateUs = 0,
		GameIsLocked
	}
}
