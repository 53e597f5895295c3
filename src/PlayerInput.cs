using UnityEngine;
using Rewired;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Checks for button and axis values given a Rewired Player.
    /// Due to the way Joggernauts works, this can be a little complicated.
    /// </summary>
    public class PlayerInput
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
        /// Gets or sets whether or not the player can press buttons.
        /// </summary>
        public bool AcceptInput { get; set; }

        /// <summary>
        /// Gets or sets the Rewired player used for replays.
        /// </summary>
        public Rewired.Player Replay { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DalviBex.Joggernauts.PlayerInput"/> class.
        /// </summary>
        /// <param name="playerChar">The player character that the player is supposed to control.</param>
        /// <param name="rewired">The Rewired player.</param>
        public PlayerInput( JoggernautsPlayableCharacter playerChar, Rewired.Player rewired )
        {
            _playerCharacter = playerChar;
            _gameManager = JoggernautsGameManager.JogInstance;

            Rewired = rewired;
            AcceptInput = true;

            _team = _playerCharacter.Team;
            _rightHandPnum = (uint)_team.FirstPlayerColorForSinglePlayer();

            Replay = ReInput.players.GetPlayer( 7 + (int)_playerCharacter.pnum );
        }

        /// <summary>
        /// Checks if the jump button in being pressed.
        /// </summary>
        public bool GetJump()
        {
            return GetAction( "Jump", "LeftJump"
                , "RightJump", "ReplayJump", true );
        }

        /// <summary>
        /// Checks if the jump button was just pressed.
        /// </summary>
        public bool GetJumpDown()
        {
            return GetActionDown( "Jump", "LeftJump"
                , "RightJump", "ReplayJump", true );
        }

        /// <summary>
        /// Checks if the switch button was just pressed.
        /// </summary>
        public bool GetSwitchDown()
        {
            return GetActionDown( "Switch", "LeftSwitch"
                , "RightSwitch", "ReplaySwitch", false, true );
        }

        /// <summary>
        /// Gets the down axis as a float between -1 and 1.
        /// </summary>
        public float GetDuckAxis()
        {
            return GetActionAxis( "Duck", "LeftDuck"
                , "RightDuck", "ReplayDuck" );
        }

        public bool GetPauseDown() => Rewired.GetButtonDown( "Pause" );

        /// <summary>
        /// Checks if the action button is being pressed, handling single player knanigands.
        /// Use this for dealing with buttons that can be used by either player.
        /// One player might only want to use the right handed button though, like the jump button.
        /// In that case, use the version of this that accepts a boolean to ignore single player nonsense.
        /// </summary>
        public bool GetAction( string action, string leftAction, string rightAction
            , string replayAction, bool jumpButtonBehavior = false )
        {
            // can override AcceptInput stuff for replays
            var retButton = Replay.GetButton( replayAction );

            if( retButton )
            {
                return retButton;
            }

            if( AcceptInput )
            {
                // multiplayer uses the regular action, otherwise fall back to single player mode
                // where one player controls right (dominant) hand sprite
                return ( IsMultiplayer() && Rewired.GetButton( action ) )
                    || SinglePlayerButton( leftAction, rightAction, jumpButtonBehavior );
            }

            return false;
        }

        protected bool SinglePlayerButton( string leftAction, string rightAction
            , bool jumpButtonBehavior = false )
        {
            if( CanSinglePlayer() )
            {
                if( _team.rightHandIsFront )
                {
                    if( jumpButtonBehavior && _playerCharacter.IsOnlyPlayerAlive() )
                    {
                        // if the character is the only alive player left, they can use the left jump button
                        // so that you can still play if you're going left
                        return Rewired.GetButton( rightAction ) || Rewired.GetButton( leftAction );
                    }

                    if( _playerCharacter.order == 0 )
                    {
                        return Rewired.GetButton( rightAction );
                    }
                    else
                    {
                        return Rewired.GetButton( leftAction );
                    }
                }
                else
                {
                    if( _playerCharacter.pnum == _rightHandPnum )
                    {
                        return Rewired.GetButton( rightAction );
                    }
                    else
                    {
                        return Rewired.GetButton( leftAction );
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Checks if the given action was just pressed down.
        /// This handles all the single player stuff you need to handle regarding that.
        /// Use this for getting inputs that either player should be able to use.
        /// For actions that only one player should be able to use, do the stuff in this method yourself.
        /// </summary>
        public bool GetActionDown( string action, string leftAction, string rightAction
            , string replayAction, bool jumpButtonBehavior = false, bool switchButtonBehavior = false )
        {
            var retButton = Replay.GetButtonDown( replayAction );

            if( retButton )
            {
                return retButton;
            }

            if( AcceptInput )
            {
                // multiplayer uses the regular action, otherwise fall back to single player mode
                return ( IsMultiplayer() && Rewired.GetButtonDown( action ) )
                    || SinglePlayerButtonDown( leftAction, rightAction, jumpButtonBehavior
                    , switchButtonBehavior );
            }

            return false;
        }

        protected bool SinglePlayerButtonDown( string leftAction, string rightAction
            , bool jumpButtonBehavior = false, bool switchButtonBehavior = false )
        {
            // single player mode
            // handle nasty shit
            if( CanSinglePlayer() )
            {
                if( _team.rightHandIsFront )
                {
                    if( switchButtonBehavior )
                    {
                        // leader can't go back to antes
                        if( _playerCharacter.order == 0 )
                        {
                            return false;
                        }
                        else
                        {
                            // get right non-leader sprites
                            return Rewired.GetButtonDown( rightAction );
                        }
                    }

                    if( jumpButtonBehavior && _playerCharacter.IsOnlyPlayerAlive() )
                    {
                        // if the character is the only alive player left, they can use the left jump button
                        // so that you can still play if you're going left
                        return Rewired.GetButtonDown( rightAction ) || Rewired.GetButtonDown( leftAction );
                    }

                    // get right-handed (i.e. leader) sprites
                    if( _playerCharacter.order == 0 )
                    {
                        return Rewired.GetButtonDown( rightAction );
                    }
                    else
                    {
                        return Rewired.GetButtonDown( leftAction );
                    }
                }
                else
                {
                    // is it the right player?
                    if( _playerCharacter.pnum == _rightHandPnum )
                    {
                        // get right-handed (i.e. leader) sprites
                        return Rewired.GetButtonDown( rightAction );
                    }
                    else
                    {
                        // get left-handed (i.e. non-leader) sprites
                        return Rewired.GetButtonDown( leftAction );
                    }
                }

            }

            return false;
        }

        public float GetActionAxis( string action, string leftAction, string rightAction, string replayAction )
        {
            // can override AcceptInput stuff for replays
            var ret = Replay.GetAxis( replayAction );

            if( ret != 0f )
            {
                return ret;
            }

            if( AcceptInput )
            {
                if( IsMultiplayer() )
                {
                    // multiplayer, just use regular action
                    // Multiplayer should also just work if we're in single player mode for one player
                    return Rewired.GetAxis( action );
                }

                // single player mode
                // handle nasty shit
                return SinglePlayerGetAxis( leftAction, rightAction );
            }

            return 0f;
        }

        protected float SinglePlayerGetAxis( string leftAction, string rightAction )
        {
            // single player mode
            // handle nasty shit
            if( CanSinglePlayer() )
            {
                if( _team.rightHandIsFront )
                {
                    if( _playerCharacter.order == 0 )
                    {
                        return Rewired.GetAxis( rightAction );
                    }
                    else
                    {
                        return Rewired.GetAxis( leftAction );
                    }
                }
                else
                {
                    // is it the right player?
                    if( _playerCharacter.pnum == _rightHandPnum )
                    {
                        return Rewired.GetAxis( rightAction );
                    }
                    else
                    {
                        return Rewired.GetAxis( leftAction );
                    }
                }
            }

            return 0f;
        }

        protected bool CanSinglePlayer()
        {
            return _team.IsSinglePlayer;
        }

        protected bool IsMultiplayer()
        {
            return _team.IsMultiplayer;
        }
    }
}
