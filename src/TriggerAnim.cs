/*
 * Plays one animation by name on the first Animator under each target, once, when the first
 * collider of any kind enters.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[RequireComponent (typeof(BoxCollider2D))]
	public class TriggerAnim : MonoBehaviour
	{
	    public GameObject ObjectToAnimate;
	    public GameObject[] ObjectsToAnimate;
	    public string AnimationName;

	    protected bool _triggered;

	    private void OnTriggerEnter2D(Collider2D collider)
	    {
	        if (_triggered)
	            return;

	        _triggered = true;

	        if (ObjectToAnimate)
	        {
	            Animator anim = ObjectToAnimate.GetComponentInChildren<Animator>();
	            anim.Play(AnimationName);
	        }

	        // The single target and the array are both used when both are set.
	        if (ObjectsToAnimate != null)
	        {
	            for (int i = 0; i < ObjectsToAnimate.Length; i++)
	            {
	                Animator anim = ObjectsToAnimate[i].GetComponentInChildren<Animator>();
	                anim.Play(AnimationName);
	            }
	        }
	    }
	}
}
