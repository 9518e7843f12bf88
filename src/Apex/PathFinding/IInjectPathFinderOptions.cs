/*
 * Lets an implementer write its path finder options into a given request.
 */
namespace Apex.PathFinding
{
	public interface IInjectPathFinderOptions
	{
		void InjectPathFinderOptions(IPathRequest request);
	}
}
