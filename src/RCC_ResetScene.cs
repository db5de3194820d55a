using UnityEngine;

using UnityEngine.SceneManagement;

public class RCC_ResetScene : MonoBehaviour {



	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.R))
        {
            // Reloads the active scene by build index when R is released. The scene must be in the
            // build list, and all of its state resets.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
	}
}
