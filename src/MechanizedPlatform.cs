/*
 * Eases the platform toward a target that starts at its own position; AdjustTarget shifts that
 * target, so repeated shifts add up.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class MechanizedPlatform : MonoBehaviour
	{
	    public float moveTime;
	    protected Vector3 _target;
	    protected Vector3 _velocity;

	    protected virtual void Start()
	    {
	        _target = transform.position;
	    }

	    protected virtual void Update()
	    {
	        transform.position = Vector3.SmoothDamp(transform.position, _target, ref _velocity, moveTime);
	    }

	    public virtual void AdjustTarget(Vector3 adjustment)
	    {
	        _target += adjustment;
	    }
	}
}
