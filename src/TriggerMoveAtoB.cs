/*
 * After any collider enters, moves objectA toward objectB's current position every frame with
 * smoothing; the move never stops, so A follows B if B moves.
 */
using UnityEngine;

using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	[RequireComponent (typeof(BoxCollider2D))]
    public class TriggerMoveAtoB : MonoBehaviour
    {
	   public Transform objectA;
	   public Transform objectB;
	   public float duration;

	   protected bool _triggered;
	   protected Vector3 _velocity;

	   public void OnTriggerEnter2D(Collider2D collider)
	   {
	      _triggered = true;
	   }

	   public void Update()
	   {
	      if (_triggered)
	      {
	        objectA.position = Vector3.SmoothDamp(objectA.position, objectB.position, ref _velocity, duration);
	      }
	   }
	}
}
