// Stands in for UnityEngine.Animation (the legacy animation component): keeps its clips' states
// (time, speed, weight, wrap mode) and plays them over scaled time. Nothing moves. A state asked for
// by a name the component lacks is made on demand with a blank clip of 1 second (scene content is missing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		// After Instantiate copied this component its states are still the original's: take copies of them.
		void Own()
		{
			foreach (string key in new List<string>(states.Keys))
				if (states[key].owner != this) states[key] = states[key].CopyFor(this);
		}

		public AnimationState this[string name]
		{
			get
			{
				Own();
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					AnimationClip c = new AnimationClip();
					c.name = name;
					s = new AnimationState(this, c, name);
					states[name] = s;
				}
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				Own();
				foreach (AnimationState s in states.Values) if (s.Playing) return true;
				return false;
			}
		}
		public bool IsPlaying(string name)
		{
			Own();
			AnimationState s;
			return states.TryGetValue(name, out s) && s.Playing;
		}

		string DefaultName { get { return clip != null ? clip.name : "Default"; } }

		public bool Play() { return Play(DefaultName); }
		/// <summary>Plays the clip from its start (or from where it stands, if it plays already) and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			foreach (AnimationState s in states.Values) if (s != target) s.Stop();
			target.Start();
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { Own(); foreach (AnimationState s in states.Values) s.Stop(); }
		public void Stop(string name) { Own(); AnimationState s; if (states.TryGetValue(name, out s)) s.Stop(); }
		public void Rewind() { Own(); foreach (AnimationState s in states.Values) s.time = 0f; }
	}
}
