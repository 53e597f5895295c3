/*
 * Trophy pickup, one of a pair per scene. Awake compares its x position with every active trophy
 * of the same kind in its scene to decide whether it is trophy B, and passes that to the animator.
 * Start dims it when the level's save data already records it. A linked Bubbleable can lock it.
 * Picking an unlocked trophy reports A or B to the level manager, then plays guest audio or the
 * pickup sound, and a rumble.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Trophy")]
	public class Trophy : JogPickup, IEnbubbleable
	{
		[Header("Rumble")]
		public string trophyPickupRumble = "pickups";
		[Header("FMOD")]
		[FMODUnity.EventRef]
		public string TrophyPickupEvent;

		protected Animator _animator;
		protected SpriteRenderer _unlockedSprite;
		protected SpriteRenderer _shine;
		protected bool _isTrophyB;
		protected Bubbleable _bubbleable;
		protected bool _isSecret;

		// statics to save calls when checking for multiple instances in a frame
		protected static GameObject[] _tempInstances;
		protected static int _lastInstancesFrame;
		protected static JoggernautsLevelSaveData _saveDataThisFrame;
		/// <summary>
		/// Starts at -1 so that the first call never matches a frame count.
		/// </summary>
		protected static int _saveDataForFrame = -1;

		protected override void Awake()
		{
			base.Awake();

			_shine = transform.Find("Shine").GetComponent<SpriteRenderer>();
			_unlockedSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
			_animator = GetComponentInChildren<Animator>();
			
			_shine.gameObject.SetActive(true);
			
			// First gather all instances active in game
			GameObject[] trophies = GetAllInstances();

			// Check each instance to see if this one is the right or left trophy.
			_isTrophyB = false;
			foreach (var trophy in trophies)
			{
				Trophy otherTrophy = trophy.GetComponent<Trophy>();

				// _isSecret must already be set here, which is why TrophyGlowtonium sets it in its
				// constructor.
				if (trophy.scene == gameObject.scene 
				    && otherTrophy._isSecret == _isSecret)
				{
					// Any same-kind trophy further left makes this one B, so in a pair the left
					// one is A and the right one is B. This object is also in the list, but its x
					// is never less than itself.
					if (trophy.transform.position.x < gameObject.transform.position.x)
					{
						_isTrophyB = true;
					}
				}
			}
			_animator.SetBool("UseTrophyB", _isTrophyB);
		}
		
		protected virtual void Start()
		{
			SetupForAlreadyGotten();
		}


		public virtual void LinkToBubbleable(Bubbleable bubbleable) {
			_bubbleable = bubbleable;
		}

		public virtual void SetLocked(bool locked) {
			_animator.SetBool("Locked", locked);
			_shine.gameObject.SetActive(!locked);
		}

        protected virtual void SetupForAlreadyGotten()
        {
	        // Versus and attract modes skip the dimming.
	        if (JoggernautsGameManager.JogInstance.InTeamVersusTeam 
	           || AttractModeManager.HasInstance)
	        {
		        return;
	        }
	        
	        // Save data is fetched once per frame for all trophies. If the fetch returned null,
	        // the next call fetches again even in the same frame.
	        if (_saveDataThisFrame == null || Time.frameCount != _saveDataForFrame)
	        {
		        _saveDataForFrame = Time.frameCount;
		        _saveDataThisFrame = MenuPersistentData.Instance.GetCurrentLevelSaveData();
	        }

	        if (_saveDataThisFrame == null)
	        {
		        return;
	        }
	        
            if (DidAlreadyDoneGot()) {
                Color newColor = _unlockedSprite.color;
                // Alpha 0.4 marks a trophy already earned. The pick itself is not blocked.
                newColor.a = 0.4f;
                _unlockedSprite.color = newColor;

                newColor = _shine.color;
                newColor.a = 0.4f;
                _shine.color = newColor;
            }
        }

        protected virtual bool DidAlreadyDoneGot()
        {
	        if (!_isTrophyB 
	            && _saveDataThisFrame.didCompleteWithGoldTrophy1) {
		        return true;
	        }
	        if (_isTrophyB 
	            && _saveDataThisFrame.didCompleteWithGoldTrophy2)
	        {
		        return true;
	        }

	        return false;
        }

        protected override bool CheckIfPickable()
        {
	        return base.CheckIfPickable() 
	               && !IsLocked();
        }

        protected virtual bool IsLocked()
        {
	        // Without a linked Bubbleable, a regular trophy is never locked.
	        return _bubbleable != null 
	               && _bubbleable.IsLocked();
        }

        protected override void Pick()
		{
			base.Pick();
			
			// The first argument is true for trophy A and false for trophy B.
			_collidingPlayer.LevelManager.GotTrophy(!_isTrophyB, _isSecret);
			
			if(!GuestAudio.PlayGuest(transform, _collidingPlayer, 
				   _isSecret ? GuestAudioType.GlowtoniumTrophy : GuestAudioType.Trophy))
			{
				if (!string.IsNullOrEmpty(TrophyPickupEvent))
				{
					FMODUnity.RuntimeManager.PlayOneShot(TrophyPickupEvent, transform.position);
				}
			}

			_collider.GetComponent<JoggernautsPlayableCharacter>().PlayerRumble.Play(trophyPickupRumble);
		}
		

		public static GameObject[] GetAllInstances()
		{
			if (_tempInstances == null 
			    || Time.frameCount != _lastInstancesFrame)
			{
				_lastInstancesFrame = Time.frameCount;
				// Only active objects tagged Trophy are found, and every call in the same frame
				// reuses this array.
				_tempInstances = GameObject.FindGameObjectsWithTag("Trophy");
			}

			return _tempInstances;
		}


	}
}
