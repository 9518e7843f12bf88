/*
 * Takes a path request and returns a request resolved as a direct path.
 */
namespace Apex.PathFinding
{
    public interface IDirectPather
    {
        IPathRequest ResolveDirectPath(IPathRequest req);
    }
}
