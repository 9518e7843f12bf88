// Stands in for Apex Path's UnitComponent: a unit's pathing properties, here its attributes.
using Apex.Common;
using UnityEngine;

namespace Apex.Units
{
	public class UnitComponent : MonoBehaviour
	{
		public AttributeMask attributes;
	}
}
