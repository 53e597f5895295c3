/*
 * Empty marker component that Unity also runs in edit mode.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[ExecuteInEditMode]
	public class SceneViewLever : MonoBehaviour { }
}
