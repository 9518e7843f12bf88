// Stands in for Apex Path's GridManager as the game customised it (IsBlokked): tells whether a
// spot on the ground is blocked for walking units.
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridManager : MonoBehaviour
	{
		static GridManager _instance;

		/// <summary>
		/// The scene's grid manager; one is made when the scene has none.
		/// </summary>
		public static GridManager instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new GameObject("GridManager").AddComponent<GridManager>();
				}
				return _instance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		/// <summary>
		/// A spot is blocked where a static obstacle stands on it: a solid collider with no
		/// rigidbody (walls, props; not players or balls) reaching one unit above the ground there.
		/// </summary>
		public bool IsBlokked(Vector3 position)
		{
			foreach(Collider collider in Physics.OverlapSphere(position + Vector3.up, 0.5f))
			{
				if(!collider.isTrigger && collider.attachedRigidbody == null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
