/*
 * Work item for a load balancer, run through ExecuteUpdate, with a repeat flag.
 */
namespace Apex.LoadBalancing
{
    public interface ILoadBalanced
    {
        bool repeat { get; }

        float? ExecuteUpdate(float deltaTime, float nextInterval);
    }
}
