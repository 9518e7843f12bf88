/*
 * Disposable service that queues path requests, with or without an integer priority.
 */
using System;
using Apex.LoadBalancing;
using Apex.PathFinding;
using Apex.DataStructures;

namespace Apex.PathFinding
{
    public interface IPathService : IDisposable
    {
        void QueueRequest(IPathRequest request);
        void QueueRequest(IPathRequest request, int priority);
    }
}
