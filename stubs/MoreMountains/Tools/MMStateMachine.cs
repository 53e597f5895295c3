// Stand-in for MoreMountains.Tools MMStateMachine (not the real library): a current and a previous state.
using System;

namespace MoreMountains.Tools
{
	public class MMStateMachine<T> where T : struct, IComparable, IConvertible, IFormattable
	{
		public T CurrentState { get; protected set; }
		public T PreviousState { get; protected set; }

		public virtual void ChangeState(T newState)
		{
			if (newState.Equals(CurrentState))
			{
				return;
			}
			PreviousState = CurrentState;
			CurrentState = newState;
		}

		public virtual void RestorePreviousState()
		{
			CurrentState = PreviousState;
		}
	}
}
