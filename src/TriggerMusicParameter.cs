/*
 * Sets one FMOD music parameter when the chosen event happens: object start, enable, disable or
 * destroy, or a tagged collider entering or leaving. Every callback goes through HandleGameEvent,
 * which ignores all kinds but triggerEvent.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Trigger FMOD Music Parameter")]
	public class TriggerMusicParameter : MonoBehaviour
	{
	    public TriggerGameEvent triggerEvent;
	    public string parameterName;
	    public float parameterValue;
		public bool triggerOnce = true;
		public string collisionTag = "Player";

	    protected bool _wasTriggered;

	    void Start()
	    {
	        HandleGameEvent(TriggerGameEvent.ObjectStart);
	    }

	    void OnDestroy()
	    {
	        HandleGameEvent(TriggerGameEvent.ObjectDestroy);
	    }

	    /// <summary>
	    /// Unity calls OnEnable before Start, so ObjectEnable fires first on a new object.
	    /// </summary>
	    void OnEnable()
	    {
	        HandleGameEvent(TriggerGameEvent.ObjectEnable);
	    }

	    void OnDisable()
	    {
	        HandleGameEvent(TriggerGameEvent.ObjectDisable);
	    }

	    void OnTriggerEnter2D(Collider2D other)
	    {
			// An empty tag accepts any collider.
			if (string.IsNullOrEmpty (collisionTag) || other.CompareTag (collisionTag))
				HandleGameEvent (TriggerGameEvent.TriggerEnter2D);
	    }

	    void OnTriggerExit2D(Collider2D other)
	    {
			if (string.IsNullOrEmpty (collisionTag) || other.CompareTag (collisionTag))
				HandleGameEvent (TriggerGameEvent.TriggerExit2D);
	    }

	    void HandleGameEvent(TriggerGameEvent gameEvent)
	    {
	        // With triggerOnce, only the first matching event sets the parameter; events of other
	        // kinds never count.
	        if (triggerOnce && _wasTriggered)
	            return;
	            
	        if (gameEvent == triggerEvent)
	        {
	            _wasTriggered = true;
	            MusicManAger.JogInstance.SetMusicParameter(parameterName, parameterValue);
	        }
	    }
	}
}
