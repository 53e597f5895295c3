/*
 * When a playable character enters this 2D trigger, it starts the assigned particle system if
 * stopped and emits a random burst of particles under the character, moving with half its vertical
 * speed.
 */
using UnityEngine;


namespace DalviBex.Joggernauts
{
	public class EmitParticlesFromCollision : MonoBehaviour {
		public ParticleSystem particleSystem;

		private void OnTriggerEnter2D(Collider2D collider) {
			var character = collider.GetComponent<JoggernautsPlayableCharacter>();
			if (character == null) { return; }

			if (particleSystem.isPlaying == false) {
				particleSystem.Play();
			}

			var particleEmitParams = new ParticleSystem.EmitParams();
			// Random.value lies in 0..1, so Ceil gives 0..8 and the burst holds 2 to 10 particles;
			// e.g. 0.3 gives ceil(2.4) = 3, so 5 particles.
			var numberOfParticles = 2 + (int)(Mathf.Ceil(Random.value * 8f));

			for (var i = 0; i < numberOfParticles; i++) {
				// Each particle gets its own x jitter of ±0.25 around the character, while y is
				// fixed at this object's height minus 0.25.
				particleEmitParams.position = new Vector3(
						character.transform.position.x + (-0.25f + (0.5f * Random.value)),
							transform.position.y - 0.25f,
							0f
					);

				particleEmitParams.velocity = new Vector3(
					0f,
					(Random.value * -0.25f) + (character.Controller.Speed.y * 0.5f),
					0f
					);

				particleSystem.Emit(particleEmitParams, 1);
			}

		}
	}
}
