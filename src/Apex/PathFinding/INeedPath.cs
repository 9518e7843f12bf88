using Apex.Common;

namespace Apex.PathFinding
{
    /// <summary>
    /// Implementing this interface means you are willing to listen to the results
    /// of pathfinding (PathResult). These can be inspected and then the path-list
    /// consumed.
    /// 
    /// The path list is meer sequential waypoints to follow (or even a direct path
    /// to the target.
    /// </summary>
    public interface INeedPath
    {
        /// <summary>
        /// A radius that is not represented in the graph usually makes the request decay, per
        /// PathingStatus.Decayed.
        /// </summary>
        float radius { get; }

        AttributeMask attributes { get; }

        void ConsumePathResult(PathResult result);
    }
}
