// Stands in for Apex Path's AttributeMask: the attribute flags of a unit (which path layers it
// uses), as the game customised it with the Seeking mask.
namespace Apex.Common
{
	public struct AttributeMask
	{
		public readonly int value;

		public AttributeMask(int value)
		{
			this.value = value;
		}

		/// <summary>
		/// The mask of the single-player AIs that seek their target: flag 2, the game's
		/// AIScript.AIPathLayer.SINGLEPLAYERS.
		/// </summary>
		public static readonly AttributeMask Seeking = new AttributeMask(2);
	}
}
