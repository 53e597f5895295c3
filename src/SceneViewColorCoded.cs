/*
 * Marked to run in edit mode; it only stores a previous pnum value.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
    [ExecuteInEditMode]
    public class SceneViewColorCoded : MonoBehaviour {
        uint prevPnum;
    }

}
