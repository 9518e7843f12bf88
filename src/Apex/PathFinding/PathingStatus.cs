using System.Linq;

namespace Apex.PathFinding
{
    /// <summary>
    /// Provides various information for the status of <see cref="IPathRequest"/> that are
    /// currently queued, or that have ben completed.
    /// </summary>
    public enum PathingStatus
    {
        /// <summary>
        /// The request is queued or running.
        /// </summary>
        Running,

        /// <summary>
        /// The request failed because it is invalid.
        /// </summary>
        Failed,

        /// <summary>
        /// The request decayed and should be taken care of without acting upon the results.
        /// </summary>
        /// <remarks>
        /// Usually answered because the <see cref="INeedPath.radius"/> is not 
        /// represented within the <see cref="IGraph"/>.
        /// </remarks>
        Decayed,

        /// <summary>
        /// The start position of the request was outside the pathing grid.
        /// </summary>
        StartOutsideGrid,

        /// <summary>
        /// The end position of the request was outside the pathing grid.
        /// </summary>
        EndOutsideGrid,

        /// <summary>
        /// No route from start to end exists.
        /// </summary>
        NoRouteExists,

        /// <summary>
        /// The destination is blocked.
        /// </summary>
        DestinationBlocked,

        /// <summary>
        /// The request has been processed and a path should be available for the unit.
        /// </summary>
        Complete
    }
}
