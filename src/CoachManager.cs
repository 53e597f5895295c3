/*
 * Shows coach messages on an overlay canvas in three ways. OverlaySay pauses the game through the
 * game manager's Coach pause reason, and Update closes it when any player presses submit or
 * cancel. OverlaySayManualShow and OverlaySayManualHide leave showing and hiding to the caller.
 * OverlaySayBlocking runs an array of messages that AdvanceBlockingOverlay steps through, with
 * navigation and mouse input held off until half a second after the last one closes. Timing uses
 * unscaled time because pausing sets the time scale to 0.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
	public class CoachManager : PersistentSingleton<CoachManager>
	{
		public Canvas coachCanvas;
		public TextMeshProUGUI coachText;
		public GameObject blockMouse;
		public GameObject continueBtn;
		public Image coachHead;
		public Sprite coachHeadDefault;
		
		[FMODUnity.EventRef]
		public string coachDefaultVO;
		public Sprite coachHeadBSOD;
		[FMODUnity.EventRef]
		public string coachBSODVO;
		
		/// <summary>
		/// True while a message is on screen; Update and AdvanceBlockingOverlay do nothing while it
		/// is false.
		/// </summary>
		protected bool _coaching = false;
		protected bool _manualCoaching = false;
		protected string[] _blockingMessages;
		protected int _blockingIndex;
		
		/// <summary>
		/// Unscaled time when the current message appeared. Input within _ignoreSkipDuration (0.75
		/// s) of that time cannot close or advance it.
		/// </summary>
		protected float _messageStartTime = -1f;
		protected float _ignoreSkipDuration = 0.75f;
		
		public bool BlockingCoaching { get; protected set; }
		
		/// <summary>
		/// -1 means no blocking exit is pending. Otherwise it holds the unscaled time the last
		/// blocking message closed, and Update ends the blocking state once _blockingExitDuration
		/// has passed.
		/// </summary>
		protected float _blockingExitTime = -1f;
		protected float _blockingExitDuration = 0.5f;
		
		public virtual void OverlaySay(string message)
		{
			JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Coach, true);
			coachCanvas.gameObject.SetActive(true);
			coachText.text = message;
			_coaching = true;
			
			_messageStartTime = Time.unscaledTime;
		}
		
		public virtual void OverlaySayManualShow(string message)
		{
			_manualCoaching = true;
			coachCanvas.gameObject.SetActive(true);
			coachText.text = message;
			_coaching = true;
			
			_messageStartTime = Time.unscaledTime;


			string vo = coachDefaultVO;
			
			Sprite head = coachHeadDefault;
			// A message containing this marker gets the alternate head sprite and voice; any other
			// message gets the defaults.
			if (message.Contains("[MemoryCrashERROR]"))
			{
				vo = coachBSODVO;
				head = coachHeadBSOD;
			}
			
			coachHead.sprite = head;
			// An empty voice event path plays no sound.
			if (!string.IsNullOrEmpty(vo))
			{
				FMODUnity.RuntimeManager.PlayOneShot(vo, this.transform.position);				
			}
		}
		
		/// <summary>
		/// Does not touch the pause state or the blocking flags; AdvanceBlockingOverlay and Update
		/// tear those down.
		/// </summary>
		public virtual void OverlaySayManualHide()
		{
			_manualCoaching = false;
			coachCanvas.gameObject.SetActive(false);
			_coaching = false;
		}
		
		/// <summary>
		/// The array must hold at least one message, because messages[0] is read straight away.
		/// </summary>
		public virtual void OverlaySayBlocking(string[] messages)
		{
			BlockingCoaching = true;
			
			EventSystem.current.sendNavigationEvents = false;
			
			blockMouse.SetActive(true);
			continueBtn.SetActive(true);
			
			_blockingMessages = messages;
			_blockingIndex = 0;
			OverlaySayManualShow(messages[0]);
		}
		
		public virtual void AdvanceBlockingOverlay()
		{
			if (!_coaching)
			{
				return;
			}

			// Example with three messages: presses after the grace period move the index to 1 and
			// then 2. The third press makes it 3, which equals Length, so the overlay hides and
			// the exit timer starts. Later presses return early because _coaching is now false.
			if (Time.unscaledTime - _messageStartTime > _ignoreSkipDuration)
			{
				_blockingIndex += 1;
				if (_blockingIndex < _blockingMessages.Length)
				{
					OverlaySayManualShow(_blockingMessages[_blockingIndex]);
				}
				else if (_blockingExitTime == -1f)
				{
					_blockingExitTime = Time.unscaledTime;
					continueBtn.SetActive(false);
					OverlaySayManualHide();
					MenuOvermapManager.refreshModifiersAlert = true;
				}
			}
		}
		
		protected virtual void Update()
		{
			// Input stays blocked for half a second after the last message hides. After that,
			// navigation and the mouse come back and BlockingCoaching clears.
			if (_blockingExitTime > -1f && ((Time.unscaledTime - _blockingExitTime) > _blockingExitDuration))
			{
				_blockingExitTime = -1f;
				
				EventSystem.current.sendNavigationEvents = true;
				
				blockMouse.SetActive(false);
				BlockingCoaching = false;
			}
			
			if (!_coaching)
			{
				return;
			}
			
			// Manual and blocking messages are never closed here; only an OverlaySay message is,
			// and only that path lifts the Coach pause.
			if (!_manualCoaching && Time.unscaledTime - _messageStartTime > _ignoreSkipDuration && SkipPressed())
			{
				coachCanvas.gameObject.SetActive(false);
				JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Coach, false);
				_coaching = false;
			}
		}
		
		protected virtual bool SkipPressed()
		{
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				Player rwPlayer = ReInput.players.GetPlayer(i);
				if (rwPlayer.GetButtonDown(RwAction.UISubmit) || rwPlayer.GetButtonDown(RwAction.UICancel))
				{
					return true;
				}
			}
			return false;
		}
	}
}
