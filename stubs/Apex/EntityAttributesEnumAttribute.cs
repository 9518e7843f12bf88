// Stands in for Apex Path's EntityAttributesEnumAttribute: marks the enum whose flags name the
// entity attributes an AttributeMask holds.
using System;

namespace Apex.Common
{
	[AttributeUsage(AttributeTargets.Enum)]
	public sealed class EntityAttributesEnumAttribute : Attribute
	{
	}
}
