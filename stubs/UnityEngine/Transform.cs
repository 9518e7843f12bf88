// Stands in for UnityEngine.Transform: local and world position, rotation and scale through the parent
// chain, the child list (a stand-in object makes a missing child on demand), and moving and turning.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		// ---- local and world values ----

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
			return (object)parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (object)parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// ---- moving and turning ----

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			Quaternion turn = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
				localRot = localRot * turn;
			else
				rotation = turn * rotation;
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self)
				localRot = localRot * Quaternion.AngleAxis(angle, axis);
			else
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation(direction, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if ((object)newParent == parentTransform)
				return;
			for (Transform t = newParent; (object)t != null; t = t.parentTransform)
				if (t == this)
				{
					Debug.LogError("Can't parent " + name + " under its own child");
					return;
				}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if ((object)parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if ((object)newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 parentScale = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			EngineHost.RefreshTree(gameObject);
		}

		/// <summary>Links a copy under its parent without the lifecycle (Instantiate runs it afterwards).</summary>
		internal void AttachTo(Transform newParent)
		{
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		public Transform root
		{
			get { return (object)parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>The child at index; a stand-in object makes blank children up to index.</summary>
		public Transform GetChild(int index)
		{
			while (index >= children.Count && gameObject.standIn && index >= 0)
				MakeChild("Child" + children.Count);
			return children[index];
		}

		Transform MakeChild(string childName)
		{
			GameObject child = new GameObject(childName);
			child.standIn = true;
			child.transform.SetParent(this, false);
			return child.transform;
		}

		/// <summary>Finds a child by name or by a path of names ("a/b"); a stand-in object makes a missing one.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.name == part)
					{
						next = child;
						break;
					}
				if ((object)next == null)
				{
					if (!t.gameObject.standIn)
						return null;
					next = t.MakeChild(part);
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.parentTransform)
				if (t == parent)
					return true;
			return false;
		}

		public int GetSiblingIndex()
		{
			// A root object always gives 0 here, and SetSiblingIndex below leaves it where it is,
			// unlike Unity, where root objects are ordered among the scene's roots and keep their
			// own indices.
			return (object)parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if ((object)parentTransform == null)
				return;
			List<Transform> siblings = parentTransform.children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray())
				child.SetParent(null, true);
		}

		public IEnumerator GetEnumerator()
		{
			// Walks a copy of the child list taken at the start, so reparenting children inside a
			// foreach skips none of them, unlike Unity, whose enumerator reads the live list by
			// index.
			return children.ToArray().GetEnumerator();
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
