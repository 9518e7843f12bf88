/*
 * Replanning signature: it receives a unit, its current destination and its path, and returns a
 * Path.
 */
using UnityEngine;
using Apex.WorldGeometry;

namespace Apex.PathFinding
{
    public delegate Path ReplanCallback(GameObject unit, IPositioned currentDestination, Path path);
}
