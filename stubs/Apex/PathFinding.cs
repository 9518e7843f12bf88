// Stands in for Apex Path's path finding types that the game's Apex interfaces (src/Apex) name:
// path nodes, requests, paths and results. Nothing in the game asks for a path.
namespace Apex.PathFinding
{
	public interface IPathNode
	{
	}

	public interface IPathRequest
	{
	}

	public class Path
	{
	}

	public class PathResult
	{
	}
}
