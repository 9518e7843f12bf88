/*
 * Factory that produces IMoveCost providers for pricing moves and estimating heuristics.
 */
using Apex.PathFinding.MoveCost;

namespace Apex.PathFinding
{
    public interface IMoveCostFactory
    {
        IMoveCost CreateMoveCostProvider();
    }
}
