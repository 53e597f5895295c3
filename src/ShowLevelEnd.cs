using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class ShowLevelEnd : MonoBehaviour
	{
        [Header( "FMOD" )]
        [FMODUnity.EventRef]
        /// <summary>
        /// no score bonus, no bomberling skip
        /// </summary>
        public string normalEndingEvent;

        [FMODUnity.EventRef]
        /// <summary>
        /// all orbs and trophies, no bomberling skip
        /// </summary>
        public string bothGoldEndingEvent;

        [FMODUnity.EventRef]
        /// <summary>
        /// no orbs, all trophies, bomberling skip
        /// </summary>
        public string bothSecretEndingEvent;

        [FMODUnity.EventRef]
        /// <summary>
        /// no orbs, all trophies, no bomberling skip
        /// </summary>
        public string firstTryEndingEvent;

        [FMODUnity.EventRef]
        /// <summary>
        /// all orbs and trophies, no bomberling skip, and no death
        /// </summary>
        public string bothGoldAndFirstTryEndingEvent;

        [FMODUnity.EventRef]
        /// <summary>
        /// no orbs, all trophies, bomberling skip, no death
        /// </summary>
        public string impossibleEndingEvent;

        protected bool _triggered;

        public virtual void OnTriggerEnter2D( Collider2D collider )
        {
            if( _triggered )
            {
                return;
            }

            var player = collider.GetComponent<JoggernautsPlayableCharacter>();

            if( player == null )
            {
                return;
            }

            _triggered = true;

            player.LevelManager.ShowLevelEnding( this );
        }
    }
}
