namespace TordeNo
{
	/// <summary>
	/// Steps of the in-level shop; g.shopStatus++ moves EnteringMain to Main.
	/// </summary>
	enum StatusShop
	{
		Starting,
		EnteringMain,
		Main,
		ShuttingDown,
		FinishSelection
	}
}
