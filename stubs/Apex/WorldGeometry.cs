// Stands in for Apex Path's world geometry types that the game's Apex interfaces (src/Apex) name:
// grids, their cells, portals between grids and positioned things. Nothing calls into them.
namespace Apex.WorldGeometry
{
	public interface IPositioned
	{
	}

	public interface IGrid
	{
	}

	public interface IGridCell
	{
	}

	public class GridPortal
	{
	}
}
