/*
 * Declares an empty public class with only a parameterless constructor.
 */
namespace TordeNo
{	
	public class PlayerControlSaved{
		public PlayerControlSaved()
		{
		}

	}


}
