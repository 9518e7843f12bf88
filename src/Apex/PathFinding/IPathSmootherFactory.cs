/*
 * Factory that produces ISmoothPaths instances, which build a Path from a goal node.
 */
namespace Apex.PathFinding
{
    public interface IPathSmootherFactory
    {
        ISmoothPaths CreateSmoother();
    }
}
