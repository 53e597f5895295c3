using UnityEngine;
using UnityEngine.SceneManagement;


namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Simply destroys the object on Awake, if there's more than 1 scene active
    /// </summary>
	public class DestroyWhenNotTheOnlyScene : MonoBehaviour {
        private void Awake() {
            if (SceneManager.sceneCount > 1) {
                Destroy (this.gameObject);
            }
		}
	}
}
