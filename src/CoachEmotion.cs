/*
 * Lists the coach's emotion states, with Default as the zero value.
 */
namespace DalviBex.Joggernauts
{
	public enum CoachEmotion
	{
		Default,
		Annoyed,
		Surpried,
		Mad,
		BSOD,
	}
}
