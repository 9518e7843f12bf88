/*
 * Path node that is also a positioned grid cell and is tied to a GridPortal and a partner portal
 * node. It computes heuristics and costs through a supplied IMoveCost. Execute takes a unit
 * Transform, a target and a completion Action, and returns an IGrid.
 */
using Apex.WorldGeometry;
using Apex.PathFinding.MoveCost;
using System;
using UnityEngine;

namespace Apex.PathFinding
{
    public interface IPortalNode : IPathNode, IGridCell, IPositioned
    {
        GridPortal portal { get; }
        IPortalNode partner { get; }

        int GetHeuristic(IPathNode goal, IMoveCost moveCostProvider);
        int GetHeuristic(IPathNode node, IPathNode goal, IMoveCost moveCostProvider);
        int GetCost(IPositioned from, IPositioned to, IMoveCost costProvider);
        IGrid Execute(Transform unit, IPositioned to, Action callWhenComplete);
    }
}
