/*
 * Chooses between the A* and Jump Point Search pathing engines.
 */
namespace Apex.PathFinding
{
    public enum PathingEngineType
    {
        Astar,
        JumpPointSearch
    }
}
