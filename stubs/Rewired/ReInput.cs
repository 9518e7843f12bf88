// Stands in for Rewired's ReInput (the input manager): gives access to the players' controllers.
namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		/// <summary>
		/// The players of the input manager, 0-based: the game's controller 1 is player 0.
		/// </summary>
		public sealed class PlayerHelper
		{
			readonly Player[] list;

			internal PlayerHelper()
			{
				list = new Player[8];
				for(int i = 0; i < list.Length; i++)
				{
					list[i] = new Player();
				}
				// A fresh engine (a new test) starts with every controller let go.
				UnityEngine.EngineHost.resetting += delegate
				{
					foreach(Player player in list)
					{
						player.Release();
					}
				};
			}

			public int playerCount { get { return list.Length; } }

			public Player GetPlayer(int playerId)
			{
				return list[playerId];
			}
		}
	}
}
