/*
 * Records timestamped input events for up to four player slots into a serializable list.
 * StartRecording must run first: it sets the time origin and makes this session the static current
 * recording. RecordInput then filters and appends events. A held-button event is stored only when
 * its state differs from the last state kept for that player and action. A press event is stored
 * whenever its state is true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalviBex.Joggernauts {
    [System.Serializable]
    public class AttractSession
    {
        public LevelID level;
        public int teamSize;

        public List<AttractData> data = new List<AttractData>();

        public Dictionary<int, bool>[] ActionStates { get; set; } 

        public static AttractSession CurrentRecording { get; protected set; }
        
        protected float _recordingStart = -1;

        public AttractSession()
        {
            // set up storage for the below
            ActionStates = new Dictionary<int, bool>[4];
            // rwPlayerId indexes this array directly, so only ids 0 to 3 are valid.
            ActionStates[0] = new Dictionary<int, bool>();
            ActionStates[1] = new Dictionary<int, bool>();
            ActionStates[2] = new Dictionary<int, bool>();
            ActionStates[3] = new Dictionary<int, bool>();
        }

        public void StartRecording()
        {
            CurrentRecording = this;
            _recordingStart = Time.time;
        }

        public void RecordInput(int rwPlayerId, int action, AttractButtonType type, bool state)
        {
            // -1 is the not-started marker that StartRecording replaces with the current time.
            if (_recordingStart == -1)
            {
                Debug.LogError("call StartRecording() before RecordInput()");
                return;
            }

            bool previous = false;
            // An action not seen before leaves previous false, so a first held-button release is
            // not recorded.
            ActionStates[rwPlayerId].TryGetValue(action, out previous);
            if ((type == AttractButtonType.GetButton && previous != state) || (type == AttractButtonType.GetButtonDown && state))
            {
                // we have to store the last button state for state game objects
                if (type == AttractButtonType.GetButton)
                    ActionStates[rwPlayerId][action] = state;

                AttractData ad = new AttractData();
                // Elapsed time is stored in ten-thousandths of a second and truncated, e.g.
                // 1.23456 s becomes 12345.
                ad.t = (int)((Time.time - _recordingStart) * 10000);
                ad.r = rwPlayerId;
                ad.a = action;
                ad.b = type;
                ad.s = state ? 1 : 0;
                data.Add(ad);
            }
        }
    }
}
