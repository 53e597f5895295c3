/*
 * Runs the idle demo. Enter takes the next built-in recording in rotation, parses it, builds a
 * team of the recorded size and loads the recorded level. Before StartPlayback, each replay
 * controller must be registered through SavePlayerInput. StartPlayback then stamps a start time
 * and hooks Rewired's input-source update, and each update applies every recorded event whose time
 * has come to per-player action states, then writes those states into the replay controllers as
 * two buttons. Update watches every real player for exit input. Exit, reached from there or from
 * the end of the data, restores the previous game mode, unhooks playback and returns to the title.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using Rewired;
using System;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Holds one run's state from Enter to Exit. _ClearAttractModeOnTitleLoad destroys the object,
    /// so per-instance fields such as _rwMap and _team do not outlive a run, while the static
    /// rotation index does.
    /// </summary>
    public class AttractModeManager : PersistentSingleton<AttractModeManager>
    {
        /// <summary>
        /// Reads the backing field directly rather than going through the Instance getter, so the
        /// check only reports whether an instance is currently stored. It turns false again after
        /// _ClearAttractModeOnTitleLoad nulls the field.
        /// </summary>
        public static bool HasInstance
        {
            get
            {
                return _instance != null;
            }
        }


        /// <summary>
        /// True only from the end of StartPlayback until Exit. While the level is still loading
        /// after Enter it stays false, so Update ignores exit input during that stretch.
        /// </summary>
        public static bool IsAttracting { get; protected set; }

        /// <summary>
        /// Game mode in effect before Enter switched to Attract; Exit writes it back.
        /// </summary>
        protected GameMode _prevMode;

        protected JoggernautsTeam _team;
        protected AttractSession _attractSession;
        /// <summary>
        /// Index of the next unapplied entry in the session data. Every entry before it has already
        /// been written into the action states.
        /// </summary>
        protected int _playbackIndex;
        /// <summary>
        /// Maps a Rewired player id to that player's replay custom controller. OnInputSourceUpdate
        /// looks entries up by team index 0 to teamSize-1, so those ids must match the team
        /// indices, and every one must be present before the first update after StartPlayback, or
        /// the dictionary indexer throws.
        /// </summary>
        protected Dictionary<int, CustomController> _rwMap = new Dictionary<int, CustomController>();
        /// <summary>
        /// Playback start in units of 1/10000 of a second, the same scale as each entry's t. The -1
        /// is never read, because the update handler is only hooked after StartPlayback overwrites
        /// it.
        /// </summary>
        protected int _playbackStart = -1;

        /// <summary>
        /// Added to the start stamp in the same 1/10000-second units. A positive value delays every
        /// recorded event by that amount; a negative one brings them forward.
        /// </summary>
        public int timeOffset;

        /// <summary>
        /// Static, so the rotation survives destruction of the instance and each new run picks up
        /// where the last left off.
        /// </summary>
        protected static int _sessionIndex = 0;
        /// <summary>
        /// Each entry is JSON parsed into AttractSession. level goes to scene navigation, teamSize
        /// is the member count, and data lists events in which t is the time since start in 1/10000
        /// s, r is a team index below teamSize, a is an action key (1 or 2 are read back), and s
        /// above zero means pressed. Entries must be sorted by t, because the playback loop stops
        /// at the first entry whose time has not yet come.
        /// </summary>
        static string[] recordings = new string[] {
    "{\"level\":302,\"teamSize\":2,\"data\":[{\"t\":21844,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":23926,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":24968,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":27203,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":33683,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":34894,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":37643,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":40563,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":41127,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":44079,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":47243,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":49766,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":49766,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":52694,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":55238,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":56188,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":71728,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":74732,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":75363,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":78571,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":86068,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":89019,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":89735,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":92412,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":119773,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":122942,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":132302,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":136614,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":149133,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":150332,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":156294,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":158253,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":163813,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":165572,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":179973,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":183562,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":183562,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":187512,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":196815,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":200494,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":201580,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":204699,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":226336,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":228182,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":260221,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":263223,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":263223,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":266276,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":269045,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":270989,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":278352,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":279990,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":282225,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":285703,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":285703,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":289383,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":298382,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":300607,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":300607,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":304104,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":311743,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":313424,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":314026,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":316798,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":322224,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":323438,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":339467,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":342311,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":342311,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":345602,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":349071,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":353192,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":381275,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":382321,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":406350,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":407510,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":422579,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":423795,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":441596,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":442913,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":458160,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":459396,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":490042,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":493245,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":493835,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":497127,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":499183,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":502306,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":502801,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":506760,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":508124,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":512010,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":512010,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":515400,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":525516,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":527042,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":539043,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":543641,\"r\":0,\"a\":1,\"b\":0,\"s\":0}]}",
    "{\"level\":271,\"teamSize\":2,\"data\":[{\"t\":35450,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":38480,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":39036,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":42487,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":58573,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":59525,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":87461,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":88926,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":103970,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":104820,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":135081,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":137882,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":138406,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":142123,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":169407,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":170369,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":172166,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":173490,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":177410,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":178337,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":180054,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":181448,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":184213,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":185170,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":186974,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":188298,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":190939,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":191930,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":194183,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":195451,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":197928,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":198898,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":201178,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":202133,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":204572,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":205849,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":207930,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":208939,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":211224,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":212511,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":214974,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":216281,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":218132,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":219436,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":221241,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":222894,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":224550,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":225491,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":231657,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":232215,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":237742,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":241011,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":241011,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":244275,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":245766,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":247132,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":249937,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":252098,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":252651,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":256630,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":272620,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":274101,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":290142,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":291493,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":299097,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":301293,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":301293,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":305742,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":321158,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":322469,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":343323,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":346062,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":346576,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":350507,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":380237,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":383463,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":384545,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":388029,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":418197,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":421555,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":421555,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":426639,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":439111,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":439583,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":440475,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":443996,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":443996,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":447191,\"r\":1,\"a\":1,\"b\":0,\"s\":0}]}",
    "{\"level\":101,\"teamSize\":4,\"data\":[{\"t\":37902,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":38418,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":60624,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":61779,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":77541,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":78616,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":97190,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":97697,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":124823,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":125303,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":136663,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":137582,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":142752,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":144067,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":147184,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":147828,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":170275,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":173345,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":178830,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":183354,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":191588,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":192628,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":202368,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":203390,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":215109,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":216111,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":235099,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":236392,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":255313,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":257909,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":267715,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":268195,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":277399,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":278202,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":279555,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":280952,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":284558,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":286396,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":305440,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":309491,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":375323,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":376407,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":381022,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":382484,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":386004,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":387041,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":392206,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":393326,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":396202,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":396727,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":404025,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":405174,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":408370,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":409492,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":425249,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":426287,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":428532,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":429570,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":430086,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":431647,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":442335,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":443445,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":450770,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":451690,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":453215,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":454250,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":456369,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":457937,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":473692,\"r\":3,\"a\":2,\"b\":0,\"s\":1},{\"t\":474210,\"r\":3,\"a\":2,\"b\":0,\"s\":0},{\"t\":478176,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":478728,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":481212,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":482249,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":493616,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":496772,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":509946,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":510940,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":513896,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":514934,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":517133,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":518251,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":521587,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":522129,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":522656,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":523256,\"r\":2,\"a\":2,\"b\":0,\"s\":0},{\"t\":527704,\"r\":2,\"a\":2,\"b\":0,\"s\":1},{\"t\":528851,\"r\":2,\"a\":2,\"b\":0,\"s\":0}]}",
    "{\"level\":102,\"teamSize\":2,\"data\":[{\"t\":29227,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":33069,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":33586,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":37465,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":45433,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":47469,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":48470,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":50355,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":55246,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":56463,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":63713,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":66466,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":66991,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":70309,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":79992,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":79992,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":81955,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":81955,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":85234,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":86956,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":90511,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":91520,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":97591,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":99560,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":100555,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":104433,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":115912,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":117949,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":117949,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":120514,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":127275,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":131559,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":131559,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":135796,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":137233,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":138641,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":140555,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":141437,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":143757,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":145119,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":147552,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":148513,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":151155,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":152396,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":154563,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":155398,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":158195,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":160395,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":171475,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":172399,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":174762,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":175877,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":180437,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":184081,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":184483,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":188235,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":189727,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":190997,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":202727,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":204441,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":204838,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":208881,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":215121,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":217283,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":228200,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":230683,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":231680,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":233603,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":234923,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":236084,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":245643,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":246921,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":250809,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":252725,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":261082,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":263003,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":263931,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":266403,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":276643,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":278926,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":286404,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":288926,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":289448,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":291444,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":292532,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":293571,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":298489,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":300780,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":333016,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":336927,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":336927,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":340774,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":352967,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":355453,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":355939,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":358454,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":375014,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":375531,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":384492,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":386256,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":389375,\"r\":0,\"a\":2,\"b\":0,\"s\":1},{\"t\":389892,\"r\":0,\"a\":2,\"b\":0,\"s\":0},{\"t\":412015,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":414735,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":415265,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":419027,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":427016,\"r\":0,\"a\":1,\"b\":0,\"s\":1},{\"t\":430497,\"r\":0,\"a\":1,\"b\":0,\"s\":0},{\"t\":430977,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":435232,\"r\":1,\"a\":1,\"b\":0,\"s\":0},{\"t\":442419,\"r\":1,\"a\":2,\"b\":0,\"s\":1},{\"t\":443780,\"r\":1,\"a\":2,\"b\":0,\"s\":0},{\"t\":449985,\"r\":1,\"a\":1,\"b\":0,\"s\":1},{\"t\":453180,\"r\":1,\"a\":1,\"b\":0,\"s\":0}]}",
};

        protected override void Awake()
        {
            // The base class decides which instance is kept as the singleton. Only the kept one,
            // the object held in _instance, is renamed below.
            base.Awake();
            if (this == _instance)
            {
                gameObject.name = "AttractModeManager";
            }
        }

        public void Enter()
        {
            // Saved before the overwrite so Exit can put the earlier mode back.
            _prevMode = MenuPersistentData.Instance.currentMode;
            MenuPersistentData.Instance.currentMode = GameMode.Attract;

            // Post-increment, then wrap by the array length. With four recordings, successive
            // calls use 0, 1, 2, 3, then 0 again, because the fifth call reads 4 % 4 = 0.
            string recording = recordings[_sessionIndex++ % recordings.Length];
            // Parses a fresh session on every call, so the action states filled in by a previous
            // run do not carry over.
            _attractSession = JsonUtility.FromJson<AttractSession>(recording);

            _team = new JoggernautsTeam();
            // One member per recorded player, on joystick slots 0 to teamSize-1 and named Player1,
            // Player2 and so on. This matches the team indices that recorded events carry in r.
            for (int i = 0; i < _attractSession.teamSize; i++)
            {
                _team.AddMemberForJoystick(i, JoystickType.ProOrPC, "Player" + (i + 1));
            }
            // Runs only after every member has been added, so assignments are finalized for the
            // whole team at once.
            _team.FinalizeJoystickMemberAssignments(false);


            // Starts loading the recorded level. Playback itself waits for a later StartPlayback
            // call.
            JoggernautsSceneManager.NavigateToLevelWithIdentifier(_attractSession.level);
        }

        public void Exit()
        {
            // Reads the saved mode through the singleton accessor; on the live instance this is
            // the same _prevMode that Enter stored.
            MenuPersistentData.Instance.currentMode = AttractModeManager.Instance._prevMode;
            // Cleared first so Update stops checking exit input from the next frame on.
            IsAttracting = false;
            // Unhooking stops further playback callbacks, so reaching the end of the data leads to
            // a single Exit. Removing a handler that was never added leaves the event unchanged.
            ReInput.InputSourceUpdateEvent -= OnInputSourceUpdate;
            PersistentOverlayCanvasManager.Instance.Hide(PersistentOverlayCanvasManager.Instance.attractMode);
            // Leaves for the title scene. The instance itself remains until
            // _ClearAttractModeOnTitleLoad destroys it.
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu015_title);
        }

        // Called for cleanup purposes after the level has loaded
        public void _ClearAttractModeOnTitleLoad()
        {
            // Destroying the whole object drops _team, _rwMap and the session. Nulling the field
            // makes HasInstance report false; _sessionIndex, being static, keeps its value.
            Destroy(_instance.gameObject);
            _instance = null;
        }

        public void StartPlayback()
        {
            // Example: if Time.time is 5.0 and timeOffset is 0, the stamp is 50000. An entry with
            // t 21844 then fires on the first update where Time.time*10000 reaches 71844, that is
            // once Time.time is at least 7.1844.
            _playbackStart = (int)(Time.time * 10000) + timeOffset;
            // Restarts from the first entry, against the action states parsed in Enter.
            _playbackIndex = 0;

            // From here on every Rewired input-source update advances playback, so _rwMap must
            // already hold all team indices.
            ReInput.InputSourceUpdateEvent += OnInputSourceUpdate;
            PersistentOverlayCanvasManager.Instance.Show(PersistentOverlayCanvasManager.Instance.attractMode);

            // Set last, after the overlay is shown, so exit checks in Update begin only once
            // playback is live.
            IsAttracting = true;
        }

        public JoggernautsTeam GetTeam()
        {
            // Returns the team built by the latest Enter, or null if Enter has not yet run on this
            // instance.
            return _team;
        }

        public void SavePlayerInput(PlayerInput playerInput)
        {
            // Stores the first custom controller of the player's replay input, keyed by Rewired
            // id. A second call for the same id replaces the earlier entry.
            _rwMap[playerInput.Rewired.id] = playerInput.Replay.controllers.CustomControllers[0];
        }

        protected void OnInputSourceUpdate()
        {
            // switch back to title screen on done
            if (_playbackIndex >= _attractSession.data.Count)
            {
                Exit();
                return;
            }

            // Applies every entry whose time has arrived, which can be several per update.
            // Example: with _playbackStart 50000 and Time.time 8.0, elapsed is 30000, so entries
            // at 21844, 23926, 24968 and 27203 are all applied in one pass, and the loop stops at
            // 33683. Entries sharing a t are applied in array order in the same pass.
            while(_playbackIndex < _attractSession.data.Count && (Time.time * 10000) - _playbackStart - _attractSession.data[_playbackIndex].t >= 0)
            {
                AttractData d = _attractSession.data[_playbackIndex];
                // Records a press or release for player r and action a. The state persists until a
                // later entry for the same pair changes it, so the button stays held between its
                // press and release entries.
                _attractSession.ActionStates[d.r][d.a] = d.s > 0;
                ++_playbackIndex;
            }

            // Pushes the current state of every team member on each update, not only those that
            // changed, so each replay controller shows the held state continuously.
            for (int i = 0; i < _attractSession.teamSize; ++i)
            {
                bool buttonState = false;
                // An action with no entry yet for this player counts as released.
                _attractSession.ActionStates[i].TryGetValue(1, out buttonState);
                // Action key 1 drives the replay button named ReplayJump, and key 2 below drives
                // ReplaySwitch. No other key is read back.
                _rwMap[i].SetButtonValue("ReplayJump", buttonState);

                buttonState = false;
                _attractSession.ActionStates[i].TryGetValue(2, out buttonState);
                _rwMap[i].SetButtonValue("ReplaySwitch", buttonState);
            }
        }

        protected void Update()
        {
            // Skipped while loading and after Exit, so exit input is checked only during live
            // playback.
            if (!IsAttracting)
                return;

            // Checks every Rewired player, not just the team members, so any connected player can
            // end the demo.
            for(int i = 0; i < ReInput.players.allPlayerCount; ++i)
            {
                Player p = ReInput.players.AllPlayers[i];
                // Leaves on a fresh press of any of three actions, or while two other actions are
                // held together.
                if (p.GetButtonDown(RwAction.UICancel)
                    || p.GetButtonDown(RwAction.Jump)
                    || p.GetButtonDown(RwAction.Start)
                    || (p.GetButton(RwAction.LeftBumper) && p.GetButton(RwAction.RightBumper)))
                {
                    Exit();
                    // Stops after the first match so Exit runs only once per frame.
                    break;
                }
            }
        }
    }
}
