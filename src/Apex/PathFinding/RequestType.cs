/*
 * Kinds of path request, Normal and IntelOnly, with values zero and one.
 */
using Apex.Common;

namespace Apex.PathFinding
{
    public enum RequestType
    {
        Normal = 0,
        IntelOnly = 1
    }
}
