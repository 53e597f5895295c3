/*
 * Contract for handling a joystick assert failure, registering on enable and deregistering on
 * disable.
 */
namespace DalviBex.Joggernauts
{
	public interface IHandlesJoystickAssertFailure
	{
		void HandleJoystickAssertFailure();
		void RegisterHandlingOnEnable();
		void DeregisterHandlingOnDisable();
	}
}
