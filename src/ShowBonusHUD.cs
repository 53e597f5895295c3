/*
 * Switches the level into bonus mode when the first playable character enters: it fades out the
 * level-ending GUI, hides the orb and trophy HUDs, and sets lives and max lives to one. It then
 * fades the HUD back in over twice the ending's fade-out time.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class ShowBonusHUD : MonoBehaviour
    {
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

            var jogGUI = player.LevelManager.JogGUIManager;
            var guiLvlEnd = jogGUI.GUILevelEnding;

            guiLvlEnd.FadeOutLevelEndingGUI();
            jogGUI.orbsHUD.SetActive( false );
            jogGUI.trophiesHUD.SetActive( false );

            player.LevelManager.InBonus = true;
            player.LevelManager.maxLives = 1;
            player.LevelManager.Lives = 1;
            jogGUI.FadeInHUD( guiLvlEnd.fadeOutDuration * 2f );
        }
    }
}
