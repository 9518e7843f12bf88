/*
 * Processes a path request either in a single call or step by step as a coroutine enumerator.
 */
using System.Collections.Generic;
using System.Collections;

namespace Apex.PathFinding
{
    public interface IPathingEngine
    {
        void ProcessRequest(IPathRequest request);
        IEnumerator ProcessRequestCoroutine(IPathRequest request);
    }
}
