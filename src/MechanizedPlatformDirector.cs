/*
 * Lever target that, 0.1 s after a flip, shifts every connected platform's target by moveBy; each
 * flip adds another full shift.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class MechanizedPlatformDirector : Leverable
	{
	    public Vector3 moveBy;
	    public List<MechanizedPlatform> connectedTo;

	    public override void OnLever(Lever lever)
	    {
	        base.OnLever(lever);
	        StartCoroutine(DelayMove(0.1f));
	    }

	    protected virtual IEnumerator DelayMove (float delay)
	    {
	        yield return new WaitForSeconds(delay);

	        for (int i = 0; i < connectedTo.Count; i++)
			    connectedTo[i].AdjustTarget(moveBy);
		}
	}
}
