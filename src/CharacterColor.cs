/*
 * Lists character colors, with None first so a default value means no color.
 */
namespace DalviBex.Joggernauts {
	public enum CharacterColor
	{
		None,

		Red,
		Blue,
		Green,
		Purple,
		White,
		Black,
	}
}
