/*
 * Sets up the SQLite database in Awake, before the Start methods of the scene run.
 */
using UnityEngine;

public class DbStart : MonoBehaviour {

  void Awake() {
    SQLiteStartUp.SetUpDb();
  }

	void Update () {
	
	}
}
