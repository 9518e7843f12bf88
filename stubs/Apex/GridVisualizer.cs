// Stands in for Apex Path's GridVisualizer, the debug drawing of the path grid: there is no
// renderer, so it only keeps its setting.
using UnityEngine;

namespace Apex.Debugging
{
	public class GridVisualizer : MonoBehaviour
	{
		public bool drawAlways;
	}
}
