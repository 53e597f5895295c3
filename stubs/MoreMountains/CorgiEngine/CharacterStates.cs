// Stand-in for the Corgi Engine's CharacterStates (not the real library): the movement and condition states src uses.
namespace MoreMountains.CorgiEngine
{
	public class CharacterStates
	{
		public enum MovementStates { Idle, Walking, Falling, Jumping, Crouching, Crawling, Dangling, Gripping, Jetpacking }

		public enum CharacterConditions { Normal, Frozen, Paused, Dead }
	}
}
