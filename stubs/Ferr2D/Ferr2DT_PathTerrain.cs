// Stand-in for Ferr2D (not the real library): the path terrain component, found by type only.
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour
{
}
