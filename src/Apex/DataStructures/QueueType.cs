/*
 * Two queue orderings, Min and Max, with values zero and one.
 */
namespace Apex.DataStructures
{
    public enum QueueType
    {
        Min = 0,
        Max = 1
    }
}
