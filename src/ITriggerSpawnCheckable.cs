/*
 * Lets a collider entering a trigger veto a spawn when TriggerEnterShouldPreventSpawn returns
 * true.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public interface ITriggerSpawnCheckable
	{
		bool TriggerEnterShouldPreventSpawn(Collider2D collider);
	}
}
