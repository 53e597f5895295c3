// Stand-in for Rewired (not the real library): the attribute and UI input module that src names.
namespace Rewired.Dev
{
	/// <summary>Marks a constant as a Rewired action id; ReInput reads these to map action names to ids.</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class ActionIdFieldInfo : System.Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}

namespace Rewired.Integration.UnityUI
{
	/// <summary>The UI input module: keeps which players may drive the menus.</summary>
	public class RewiredStandaloneInputModule : UnityEngine.MonoBehaviour
	{
		public bool UseAllRewiredGamePlayers { get; set; }
		public int[] RewiredPlayerIds { get; set; } = { 0 };
	}
}
