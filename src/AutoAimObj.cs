/*
 * Supplies auto-aim data: direction and speed come from the serialized fields when they are
 * non-zero, otherwise from transform.forward and the distance moved over the last physics step,
 * and speedDirection is the two multiplied.
 */
using UnityEngine;

public class AutoAimObj : MonoBehaviour, AutoAimable {
	[SerializeField] private Vector3 _autoAimDirection;
	[SerializeField] private float _autoAimSpeed;
	Vector3 _lastPosition;
	float _calculatedSpeed;

	public Vector3 autoAimDirection { get { if (this._autoAimDirection != Vector3.zero) return this._autoAimDirection; return transform.forward;} set {this._autoAimDirection = value; }}
	public float autoAimSpeed { get { if (this._autoAimSpeed != 0) return this._autoAimSpeed; return _calculatedSpeed;} set {this._autoAimSpeed = value; }}
	public Vector3 speedDirection { get { return autoAimDirection * autoAimSpeed; }}
	public PlayerMove playerMove { get { return null; }}
	public bool exists { get {
			return (bool)this && this.isActiveAndEnabled;
		}
	}
	
	public void FixedUpdate(){
		// Measured per fixed step, not per second; the first step counts from the origin, where
		// _lastPosition starts.
		_calculatedSpeed = (transform.position - _lastPosition).magnitude;
		_lastPosition = transform.position;
	}

	GameObject AutoAimable.gameObject { get {
			return gameObject;
		}
	}

	Transform AutoAimable.transform { get {
			return transform;
		}
	}

}
