// Stand-in for UnityEngine's Animator (not the real engine): parameters and the played state are kept, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		public int shortNameHash;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		// Every parameter ever set, by name (triggers stay set: nothing consumes them).
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		AnimatorStateInfo _state;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		T Get<T>(string name) => _values.TryGetValue(name, out object v) && v is T t ? t : default;
		public void SetBool(string name, bool value) => _values[name] = value;
		public void SetFloat(string name, float value) => _values[name] = value;
		public void SetInteger(string name, int value) => _values[name] = value;
		public void SetTrigger(string name) => _values[name] = true;
		public void ResetTrigger(string name) => _values[name] = false;
		public bool GetBool(string name) => Get<bool>(name);
		public float GetFloat(string name) => Get<float>(name);
		public int GetInteger(string name) => Get<int>(name);
		// Not Unity: whether a trigger is set, for tests.
		public bool GetTrigger(string name) => Get<bool>(name);

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
			=> _state = new AnimatorStateInfo { shortNameHash = StringToHash(stateName), normalizedTime = normalizedTime };
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
		public bool IsInTransition(int layerIndex) => false;
	}
}
