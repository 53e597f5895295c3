/*
 * Reacts to the switch button in one of two ways. If the character's order is above zero, it
 * claims the level's single Switcher slot and plays a player-colored particle burst, per-player
 * sound, voice and rumble. If the order is zero, it shows a no-swap indicator with the
 * cannot-switch sound and rumble instead. The particle systems are created in Awake, but they are
 * colored and their burst ranges captured only on the first effect, once the player number is
 * known. Every ability cycle then pulls the live trail particles toward the character and scales
 * their lifetime with distance.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;
using MoreMountains.Tools;
using Rewired;

namespace DalviBex.Joggernauts {
	/// <summary>
	/// Add this component to a character and it'll be able to switch its place in the line, with particle, sound and rumble effects
	/// </summary>
	[AddComponentMenu("Joggernauts/Character Ability Switch")]
	public class CharacterAbilitySwitch : CharacterAbility {
		public ParticleSystem switchTrailEffect;
		public ParticleSystem switchStaticEffect;
		/// <summary>
		/// Indexed by pnum - 1, so it needs at least as many entries as the highest player number.
		/// </summary>
		public Color32[] particleColors;

		[Header("FMOD")]
		[FMODUnity.EventRef]
		public string[] PlayerSwitchEvents;
		[FMODUnity.EventRef]
		public string PlayerCannotSwitchEvent;
		[FMODUnity.EventRef]
		public string[] PlayerSwitchVoiceEvents;
		[FMODUnity.EventRef]
		public string PlayerCannotSwitchVoiceEvent;

		/// <summary>
		/// Reused buffer sized in Awake to the trail's maxParticles, so one GetParticles call can
		/// read every live particle.
		/// </summary>
		protected ParticleSystem.Particle[] _particles;
		protected JoggernautsPlayableCharacter _joggernautsCharacter;
		protected ParticleSystem _trailEffectParticleSystem;
		protected ParticleSystem[] _staticEffectParticleSystems;
		/// <summary>
		/// One entry per static system, copied from that system's first burst before its emission
		/// is disabled.
		/// </summary>
		protected MinMax[] _staticEffectBurstMinMaxes;
		protected bool _particleSystemsConfigured = false;
		protected int _screenshotCountdown = 0;
		
		/// Rumble
		[Header("Rumble")]
		public string switchToFrontRumble = "switch-forwards";
		public string switchedBackwardsRumble = "switched-backwards";
		public string cannotSwitchRumble = "cannot-switch";

		/// <summary>
		/// On Awake(), we instantiate our particle effects and grab the character.
		/// </summary>
		public virtual void Awake() {
			_trailEffectParticleSystem = Object.Instantiate(switchTrailEffect, transform);
			GameObject staticEffectGameObject = Object.Instantiate(switchStaticEffect, transform).gameObject;
			_staticEffectParticleSystems = staticEffectGameObject.GetComponentsInChildren<ParticleSystem>();
			_particles = new ParticleSystem.Particle[_trailEffectParticleSystem.main.maxParticles];
			_joggernautsCharacter = GetComponent<JoggernautsPlayableCharacter>();
		}

		/// <summary>
		/// Runs once, from the first SwitchEffect call, and sets the flag that prevents reruns.
		/// </summary>
		protected virtual void ConfigureParticleSystems() {
			if (_trailEffectParticleSystem) {
				ParticleSystem.MainModule mainModule = _trailEffectParticleSystem.main;
				mainModule.startColor = (Color) particleColors[_joggernautsCharacter.pnum - 1];
			}

			if (_staticEffectParticleSystems != null && _staticEffectParticleSystems.Length > 0) {
				_staticEffectBurstMinMaxes = new MinMax[_staticEffectParticleSystems.Length];
				int index = 0;

				foreach (ParticleSystem effect in _staticEffectParticleSystems) {
					ParticleSystem.MainModule mainModule = effect.main;
					mainModule.startColor = (Color) particleColors[_joggernautsCharacter.pnum - 1];

					ParticleSystem.EmissionModule emissionModule = effect.emission;

					ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[emissionModule.burstCount];
					emissionModule.GetBursts(bursts);
					// Each static system must have at least one burst defined, since only
					// bursts[0] is read.
					_staticEffectBurstMinMaxes[index] = new MinMax(bursts[0].minCount, bursts[0].maxCount);

					// Disabling emission stops the automatic bursts, so these systems only emit
					// through the manual Emit calls in SwitchEffect.
					emissionModule.enabled = false;
					index++;
				}
			}

			_particleSystemsConfigured = true;
		}

		protected override void PlayAbilityStartSfx() {
			// The Length check guards the pnum - 1 index; for example, player 3 needs at least
			// three entries.
			if (PlayerSwitchEvents.Length >= _joggernautsCharacter.pnum && !string.IsNullOrEmpty(PlayerSwitchEvents[_joggernautsCharacter.pnum - 1])) {
				FMODUnity.RuntimeManager.PlayOneShot(PlayerSwitchEvents[_joggernautsCharacter.pnum - 1], transform.position);
			}

			if (PlayerSwitchVoiceEvents.Length >= _joggernautsCharacter.pnum && !string.IsNullOrEmpty(PlayerSwitchVoiceEvents[_joggernautsCharacter.pnum - 1])) {
				FMODUnity.RuntimeManager.PlayOneShot(PlayerSwitchVoiceEvents[_joggernautsCharacter.pnum - 1], transform.position);
			}
		}

		/// <summary>
		/// Every frame, we check if we've pressed the switch button
		/// </summary>
		protected override void InternalHandleInput() {
			HandleInput();
		}

		protected override void HandleInput()	{
			PlayerInput player = _joggernautsCharacter.PlayerInput;
			if (player == null) {
				return;
			}

			if (player.GetSwitchDown()) {
				SwitchStart();
			}
		}

		/// <summary>
		/// Causes the character to switch, or signals that it cannot
		/// </summary>
		public virtual void SwitchStart() {
			if (EvaluateSwitchConditions()) {
				// Claiming Switcher makes EvaluateSwitchConditions reject every later switch for
				// as long as it stays set.
				if (_joggernautsCharacter.order > 0) {
					_joggernautsCharacter.LevelManager.Switcher = _joggernautsCharacter;
					SwitchEffect();
				} else {
					_joggernautsCharacter.Pindicate(PindicatorType.NoSwap, 2f, 5f);

					if (!string.IsNullOrEmpty(PlayerCannotSwitchEvent)) {
						FMODUnity.RuntimeManager.PlayOneShot(PlayerCannotSwitchEvent, transform.position);
					}
					
					if (!string.IsNullOrEmpty(PlayerCannotSwitchVoiceEvent)) {
						FMODUnity.RuntimeManager.PlayOneShot(PlayerCannotSwitchVoiceEvent, transform.position);
					}

					_joggernautsCharacter.PlayerRumble.Play(cannotSwitchRumble);
				}
			}
		}

		/// <summary>
		/// Checks all switch conditions for validity
		/// </summary>
		protected virtual bool EvaluateSwitchConditions()
		{
			if (_condition.CurrentState != CharacterStates.CharacterConditions.Normal) {
				return false;
			}

			// Switcher lives on the shared LevelManager, so only one character at a time can be
			// switching.
			if (_joggernautsCharacter.LevelManager.Switcher) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// At the end of the ability's cycle, we update the switch effect particles
		/// </summary>
		public override void ProcessAbility() {
			// we call the parent's process ability
			base.ProcessAbility();

			UpdateSwitchEffectParticles();
		}

		protected virtual void UpdateSwitchEffectParticles() {
			if (_trailEffectParticleSystem == null) {
				return;
			}

			int particlesAlive = _trailEffectParticleSystem.GetParticles(_particles);
			JoggernautsPlayableCharacter character = _joggernautsCharacter;
			float baseSpeed = 5;

			for (int i = 0; i < particlesAlive; i++) {
				// Skips particles born this frame (full lifetime), so they first appear at their
				// emission point.
				if (_particles[i].remainingLifetime == _particles[i].startLifetime) {
					continue;
				}

				Vector3 position = character.transform.position;
				Vector3 direction = position - _particles[i].position;
				
				Vector3 particlePosition = _particles[i].position;
				// Later particles move faster; at i = 10 the offset is scaled by 5 + 1.5 = 6.5 per
				// second.
				particlePosition += direction * (baseSpeed + i * 0.03f * baseSpeed) * Time.deltaTime;
				// Adding the character's horizontal speed keeps the trail moving with the running
				// character.
				particlePosition.x += character.Controller.Speed.x * Time.deltaTime;

				_particles[i].position = particlePosition;

				float distance = Vector3.Distance(character.transform.position, _particles[i].position);

				// Lifetime becomes the squared distance, so a particle 1 unit away gets 1 second
				// and one 0.5 away gets 0.25; within 0.2 its lifetime is left to run out.
				if (distance > 0.2f) {
					_particles[i].remainingLifetime = distance * distance;
				}
			}

			// Only the first particlesAlive entries are written back.
			_trailEffectParticleSystem.SetParticles(_particles, particlesAlive);
		}

		public virtual void SwitchEffect(bool backwards = false, bool withSound = true, bool withRumble = true) {
			if (!_particleSystemsConfigured) {
				ConfigureParticleSystems();
			}

			if (_trailEffectParticleSystem) {
				// A backwards switch emits 60 trail particles instead of 20.
				_trailEffectParticleSystem.Emit(backwards ? 60 : 20);
			}

			if (_staticEffectParticleSystems != null && _staticEffectBurstMinMaxes != null) {
				int index = _staticEffectParticleSystems.Length;

				while (index-- > 0) {
					// The integer Random.Range excludes max, so a burst of min 3 and max 6 emits 3
					// to 5 particles.
					_staticEffectParticleSystems[index].Emit(Random.Range(_staticEffectBurstMinMaxes[index].min, _staticEffectBurstMinMaxes[index].max));
				}
			}

			if (withSound) {
				PlayAbilityStartSfx();
			}

			if (withRumble) {
				if (backwards) {
					_joggernautsCharacter.PlayerRumble.Play(switchedBackwardsRumble);
				} else {
					_joggernautsCharacter.PlayerRumble.Play(switchToFrontRumble);
				}
			}
		}
	}
}
