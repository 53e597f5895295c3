/*
 * Names the kinds of guest audio cues, Orb through Lever.
 */
namespace DalviBex.Joggernauts
{
	public enum GuestAudioType
	{
		Orb,
		Heart,
		Trophy,
		GlowtoniumTrophy,
		DyingWorm,
		DyingWaggler, 
		SolidifyPlatform,
		FrogBounce,
		Lever,
	}
}
