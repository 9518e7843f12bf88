/*
 * Read-only access to a counted sequence of items by integer index.
 */
namespace Apex.DataStructures
{
    public interface IIndexable<T>
    {
        int count { get; }
        T this[int idx] { get; }
    }
}
