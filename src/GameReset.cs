/*
 * Reloads the currently active scene by name when Reset is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameReset : MonoBehaviour {

	public void Reset()
	{
		SceneManager.LoadScene ( SceneManager.GetActiveScene().name );
	}
}
