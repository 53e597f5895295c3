/*
 * Lists supported languages with values spaced by 100, and none as 9999.
 */
namespace DalviBex.Joggernauts 
{
	public enum Localization
	{
		english = 100,
		french = 200,
		italian = 300,
		german = 400,
		spanish = 500,

		none = 9999,
	}
}
