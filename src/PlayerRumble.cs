/*
 * Sends named rumble effects to a player's controller through Rewired. Play looks up the effect in
 * RumbleDataStore, which loads each name once and caches it. In single-player mode Play routes the
 * effect to one motor, so each character the one person controls gets its own side; otherwise both
 * motors run. Every request is dropped when the current save has rumble turned off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DalviBex.Joggernauts
{
	public class PlayerRumble
	{
        protected JoggernautsPlayableCharacter _playerCharacter;
        protected JoggernautsGameManager _gameManager;
        protected uint _rightHandPnum;
        protected JoggernautsTeam _team;

        /// <summary>
        /// Gets or sets the Rewired player.
        /// </summary>
        public Rewired.Player Rewired { get; set; }

        /// <summary>
        /// Gets the player rumble.
        /// Just in case I do something wacky when PlayerRumble is the only rumble class.
        /// </summary>
        /// <returns>The player rumble.</returns>
        /// <param name="playerChar">Player char.</param>
        /// <param name="rewired">Rewired.</param>
        public static PlayerRumble GetPlayerRumble( JoggernautsPlayableCharacter playerChar, Rewired.Player rewired )
        {
            // This factory is the only way to build one from outside, because the constructor is
            // protected.
            return new PlayerRumble( playerChar, rewired );
        }

        protected PlayerRumble( JoggernautsPlayableCharacter playerChar, Rewired.Player rewired )
        {
            _playerCharacter = playerChar;
            _gameManager = JoggernautsGameManager.JogInstance;

            Rewired = rewired;

            // A null character is allowed. The team then stays null, so CanSinglePlayer is false
            // and Play drives both motors.
            if( _playerCharacter != null )
            {
                _team = _playerCharacter.Team;
                // Player number whose character gets the right motor when the team does not use
                // front ordering.
                _rightHandPnum = (uint)_team.FirstPlayerColorForSinglePlayer();
            }
        }

        /// <summary>
        /// Gets the RumbleFile with the given name and rumbles the controller.
        /// </summary>
        /// <param name="name">RumbleFile name, with no extension.</param>
        public virtual void Play( string name )
        {
            // This check also protects RumbleDataStore, whose dictionary lookup throws on a null
            // key.
            if( string.IsNullOrEmpty( name ) )
            {
                return;
            }

            if( !MenuPersistentData.Instance.CurrentSaveWantsRumble() )
            {
                return;
            }

            var rumbleFile = RumbleDataStore.Get( name );

            if( CanSinglePlayer() )
            {
                if( _playerCharacter == null ) // _playerCharacter never becomes null after you die
                {
                    PlayAllMotors( rumbleFile );
                }
                else if( _team.rightHandIsFront )
                {
                    // get right motor
                    if( _playerCharacter.order == 0 )
                    {
                        PlayRightMotor( rumbleFile );
                    }
                    else
                    {
                        // With rightHandIsFront, only the front character (order 0) gets the right
                        // motor; every character behind it gets the left one.
                        PlayLeftMotor( rumbleFile );
                    }
                }
                else
                {
                    // is it the right player?
                    if( _playerCharacter.pnum == _rightHandPnum )
                    {
                        // get right motor
                        PlayRightMotor( rumbleFile );
                    }
                    else
                    {
                        // get left motor
                        PlayLeftMotor( rumbleFile );
                    }
                }
            }
            else
            {
                // Not single player, which includes a null team, so both motors run.
                PlayAllMotors( rumbleFile );
            }
        }

        protected virtual void PlayLeftMotor( RumbleFile rumbleFile )
        {
            // Motor 0 is used as the left motor and 1 as the right; level and duration come
            // straight from the file.
            Rewired.SetVibration( 0, rumbleFile.level, rumbleFile.duration );
        }

        protected virtual void PlayRightMotor( RumbleFile rumbleFile )
        {
            Rewired.SetVibration( 1, rumbleFile.level, rumbleFile.duration );
        }

        protected virtual void PlayAllMotors( RumbleFile rumbleFile )
        {
            Rewired.SetVibration( 0, rumbleFile.level, rumbleFile.duration );
            Rewired.SetVibration( 1, rumbleFile.level, rumbleFile.duration );
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Ignores single-player routing and drives both motors, but still respects the rumble
        /// setting.
        /// </summary>
        public virtual void Shake( float intensity, float duration )
        {
            if( !MenuPersistentData.Instance.CurrentSaveWantsRumble() )
            {
                return;
            }

            Rewired.SetVibration( 0, intensity, duration );
            Rewired.SetVibration( 1, intensity, duration );
        }

        protected bool CanSinglePlayer()
        {
            // A null team counts as not single player.
            return _team != null && _team.IsSinglePlayer;
        }

        protected bool IsMultiplayer()
        {
            // A null team counts as multiplayer.
            return _team == null || _team.IsMultiplayer;
        }
	}

    public static class RumbleDataStore
    {
        public static Dictionary<string,RumbleFile> store = new Dictionary<string, RumbleFile>();

        /// <summary>
        /// Loads a name on first request and caches it. Later calls return the same RumbleFile
        /// instance, so a change to it is seen by every caller. The store is static and shared by
        /// all players.
        /// </summary>
        public static RumbleFile Get( string name )
        {
            RumbleFile rumbleFile;

            if( !store.TryGetValue( name, out rumbleFile ) )
            {
                rumbleFile = Load( name );
                store.Add( name, rumbleFile );
            }

            return rumbleFile;
        }

        /// <summary>
        /// Ignores the name: every effect gets level 0.2 for 0.2 seconds, and bytes stays null.
        /// </summary>
        public static RumbleFile Load( string name )
        {
            return new RumbleFile()
            {
                level = 0.2f,
                duration = 0.2f
            };
        }
    }

    public class RumbleFile
    {
        public float level = 1f;
        public float duration;
        public byte[] bytes;
    }
}
