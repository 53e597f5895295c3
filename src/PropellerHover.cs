using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class PropellerHover : MonoBehaviour
	{
		public bool hoverLocal = false;
		public bool hoverInUnscaledTime = false;
		public bool hover = true;
		public float amount = 0.5f;
		public float speed = 3f;

		protected Vector3 _startPos = Vector3.zero;
		protected int _needsStartPosAssignmentIn = -1;

		protected virtual void Start()
		{
			if (hoverInUnscaledTime)
			{
				// if NewCharacterFx is being used to spawn this, 
				// our transform position ends up not being where it 
				// is on the prefab and instead is where set at spawn.
				_needsStartPosAssignmentIn = 2;
			}
			else
			{
				SetStartPos();
			}
		}

		protected virtual void SetStartPos()
		{
			_needsStartPosAssignmentIn = -1;

			if (hoverLocal)
			{
				_startPos = transform.localPosition;
			}
			else
			{
				_startPos = transform.position;
			}
		}

		protected virtual void Update()
		{
			if (_needsStartPosAssignmentIn == 0)
			{
				SetStartPos();
			}
			else if (_needsStartPosAssignmentIn > 0)
			{
				_needsStartPosAssignmentIn--;
			}

			if (hover && _needsStartPosAssignmentIn == -1)
			{
				float time = hoverInUnscaledTime ? Time.unscaledTime : Time.time;
                Vector3 hoverOffset = new Vector3(0, Mathf.Cos(speed * time) * amount, 0);
                if (hoverLocal)
				{
					transform.localPosition = _startPos + hoverOffset;
				}
				else
				{
                    transform.position = _startPos + hoverOffset;
				}
			}
		}
	}
}
