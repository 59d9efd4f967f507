// Stand-in of the Unity engine: the animator, holding parameters and the transitions a controller asset would hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}

	public abstract class StateMachineBehaviour
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		public AnimatorCullingMode cullingMode;
		/// <summary>The state the animator is in; it starts in "Idle".</summary>
		public string state = "Idle";
		/// <summary>The controller's transitions: from a state (null: any), parameter, value, state entered.</summary>
		public List<(string from, string parameter, object value, string state)> transitions = new List<(string, string, object, string)>();
		/// <summary>The behaviours attached to each state.</summary>
		public Dictionary<string, StateMachineBehaviour> behaviours = new Dictionary<string, StateMachineBehaviour>();
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		HashSet<string> triggers = new HashSet<string>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool) v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void Update(float deltaTime) { Evaluate(); }

		/// <summary>Takes the first transition whose parameter holds its value; a trigger is used up by it.</summary>
		internal void Evaluate()
		{
			foreach (var t in transitions)
			{
				bool matches = t.value is bool b && b && triggers.Contains(t.parameter)
					|| parameters.TryGetValue(t.parameter, out object v) && v.Equals(t.value);
				if (!matches || t.state == state || t.from != null && t.from != state) continue;
				triggers.Remove(t.parameter);
				if (behaviours.TryGetValue(state, out StateMachineBehaviour exit)) exit.OnStateExit(this, new AnimatorStateInfo { state = state }, 0);
				state = t.state;
				if (behaviours.TryGetValue(state, out StateMachineBehaviour enter)) enter.OnStateEnter(this, new AnimatorStateInfo { state = state }, 0);
				return;
			}
		}
	}
}
