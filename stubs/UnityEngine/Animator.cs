// Stands in for UnityEngine.Animator: keeps its parameters, layer weights and current state name and
// reads them back. No state machine runs (nothing moves): a state changes only by Play/CrossFade, and
// its time advances with scaled time (and Update) over a blank clip of 1 second.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		// each layer's state: its name, and its time in seconds as it stood at a moment of scaled time
		readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();
		readonly Dictionary<int, float> stateTimes = new Dictionary<int, float>();
		readonly Dictionary<int, double> stateStamps = new Dictionary<int, double>();
		float m_Speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set { foreach (int layer in new List<int>(stateTimes.Keys)) Advance(layer); m_Speed = value; }
		}

		/// <summary>The base layer and every layer that a weight was set for.</summary>
		public int layerCount
		{
			get
			{
				int count = 1;
				foreach (int layer in layerWeights.Keys) count = Mathf.Max(count, layer + 1);
				return count;
			}
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name)
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		/// <summary>A trigger stays set until reset (no transition consumes it here).</summary>
		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }

		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex)
		{
			float w;
			if (layerWeights.TryGetValue(layerIndex, out w)) return w;
			return layerIndex == 0 ? 1f : 0f;
		}

		// The layer's time in its state, brought up to now.
		float Advance(int layer)
		{
			float t;
			double stamp;
			stateTimes.TryGetValue(layer, out t);
			if (stateStamps.TryGetValue(layer, out stamp) && enabled) t += (float)(Time.now - stamp) * m_Speed;
			stateTimes[layer] = t;
			stateStamps[layer] = Time.now;
			return t;
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (layer < 0) layer = 0;
			stateNames[layer] = stateName;
			stateTimes[layer] = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * AnimatorStateInfo.BlankLength;
			stateStamps[layer] = Time.now;
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

		/// <summary>Moves the animation on by deltaTime seconds.</summary>
		public void Update(float deltaTime)
		{
			foreach (int layer in new List<int>(stateTimes.Keys))
				stateTimes[layer] = Advance(layer) + deltaTime * m_Speed;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string name;
			if (!stateNames.TryGetValue(layerIndex, out name)) name = "";
			string layerName = layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
			return new AnimatorStateInfo(name, layerName, Advance(layerIndex), m_Speed);
		}
		/// <summary>No transitions run here, so there is never a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		// Inverse kinematics and target matching move no bones here.
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
		public void SetLookAtWeight(float weight) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }
	}

	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

	public struct MatchTargetWeightMask
	{
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
		public Vector3 positionXYZWeight;
		public float rotationWeight;
	}
}
