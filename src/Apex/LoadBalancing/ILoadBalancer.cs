/*
 * Schedules ILoadBalanced items; Add overloads can set an interval and delay the first update,
 * either by a flag or by a time.
 */
namespace Apex.LoadBalancing
{
    public interface ILoadBalancer
    {
        float defaultUpdateInterval { get; }

		void Add (ILoadBalanced item);
		void Add (ILoadBalanced item, bool delayFirstUpdate);
		void Add (ILoadBalanced item, float interval);
		void Add (ILoadBalanced item, float interval, bool delayFirstUpdate);

		void Add (ILoadBalanced item, float interval, float delayFirstUpdateBy);

        void Remove(ILoadBalanced item);
    }
}
