/*
 * Assigns characters explicit numeric IDs. C_3Eyes is 0, so a default CharacterID is C_3Eyes
 * rather than C_None.
 */
namespace DalviBex.Joggernauts
{
	public enum CharacterID
	{
		C_3Eyes = 00,
		C_Antlers = 10,
		C_Chicken = 20,
		C_Blob = 30,
		C_Fish = 40,
		C_Gas = 50,
		C_Visor = 60,
		C_Midnight = 70,
		C_Star = 80,
		C_EyeKart = 90,
		C_Whale = 100,

		C_WoLBoy = 501,
		C_WoLGirl = 502,

		C_CmdrVideo = 510,

		C_Hue = 520,
		C_Val = 530,

		C_None = 999,
	}
}
